// Stand-in for UnityEngine's object model: Object, Component, Behaviour, MonoBehaviour, ScriptableObject and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = ++nextId;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Tuple.Create(position, rotation));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Tuple.Create(position, rotation));
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.DestroyLater(obj, Time.time + t); else Engine.DestroyAtEndOfFrame(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.scene = SceneManagement.Scene.DontDestroyOnLoad;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        /// <summary>
        /// Only active GameObjects and their components are searched. Asking for typeof(Object)
        /// matches components but never the GameObjects themselves. Unity's FindObjectsOfType also
        /// returns loaded ScriptableObject instances, and returns the GameObjects as well for
        /// typeof(Object).
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => type == typeof(GameObject) ? new Object[] { go } : go.components.Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).Cast<Object>())
                .ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string t) { return owner.CompareTag(t); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy && mb.awoken)
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Run();
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    // Instantiate: deep-clones a GameObject tree (or a ScriptableObject); references inside the clone are remapped.
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            var t = root.transform;
            if (pose != null)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = pose.Item1; t.rotation = pose.Item2;
            }
            else if (parent != null)
            {
                var wp = srcGo.transform.position; var wr = srcGo.transform.rotation;
                t.SetParent(parent, false);
                if (worldPositionStays) { t.position = wp; t.rotation = wr; }
            }
            else { t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation; }
            foreach (var go in map.Values.OfType<GameObject>()) Engine.Register(go);
            if (root.activeInHierarchy) Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
            go.activeSelfValue = src.activeSelf;
            map[src] = go;
            var st = src.transform; var dt = st is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
            map[st] = dt;
            CopyFields(st, dt, map);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st)
            {
                var cgo = CloneTree(child.gameObject, map);
                cgo.transform.SetParentRaw(dt);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        // Engine and library types keep all their state; the game's scripts keep what Unity serializes.
        static bool Serialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && f.DeclaringType.Assembly != typeof(Object).Assembly) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return !typeof(Delegate).IsAssignableFrom(f.FieldType);
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return (t.IsValueType || t.IsClass) && !t.IsAbstract && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            // Below depth 7 a nested class instance is returned uncopied, so the original and the
            // clone share it. Unity's Instantiate gives the clone its own copies of serialized
            // class instances.
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 7) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(Copy(e, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly && !Fields(t).Any(f => !f.FieldType.IsValueType)) return value;
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = Copy(e.Value, map, depth + 1);
                return copy;
            }
            if (!SerializableType(t)) return value;
            var clone = t.IsValueType ? value : Activator.CreateInstance(t, true);
            foreach (var f in Fields(t)) f.SetValue(clone, Copy(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
