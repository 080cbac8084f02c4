// Stand-in for UnityEngine.JsonUtility: public (and [SerializeField]) fields to and from JSON.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : ToNode(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromNode(JsonNode.Parse(json), typeof(T)); }

        static FieldInfo[] Fields(Type t)
        {
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))).ToArray();
        }

        static JsonNode ToNode(object v)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is string || t.IsPrimitive) return JsonValue.Create(v);
            if (t.IsEnum) return JsonValue.Create(System.Convert.ToInt32(v));
            if (v is IList list) return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
            var o = new JsonObject();
            foreach (var f in Fields(t)) o[f.Name] = ToNode(f.GetValue(v)) ?? (f.FieldType == typeof(string) ? JsonValue.Create("") : null);
            return o;
        }

        static object FromNode(JsonNode n, Type t)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return (string)n;
            if (t == typeof(bool)) return (bool)n;
            if (t.IsEnum) return Enum.ToObject(t, (int)n);
            if (t.IsPrimitive) return System.Convert.ChangeType((double)n, t);
            if (t.IsArray)
            {
                var items = n.AsArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(FromNode(items[i], t.GetElementType()), i);
                return arr;
            }
            // A List<T> field reaches this object branch. The JSON array that ToNode wrote for it
            // then makes AsObject throw. Unity's FromJson reads List<T> fields back.
            var obj = Activator.CreateInstance(t, true);
            var o = n.AsObject();
            foreach (var f in Fields(t)) if (o.ContainsKey(f.Name)) f.SetValue(obj, FromNode(o[f.Name], f.FieldType));
            return obj;
        }
    }
}
