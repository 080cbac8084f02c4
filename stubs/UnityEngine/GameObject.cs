// Stand-in for UnityEngine.GameObject: components, activity, layer, tag and the GetComponent family.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false)
        {
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool detached)
        {
            this.name = name;
            trans = new Transform { owner = this };
            components.Add(trans);
            scene = SceneManagement.SceneManager.activeScene;
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept as the layer in this stub, unlike Unity, which accepts only 0 to 31 and
        /// logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }
        public SceneManagement.Scene scene { get; internal set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeSelfValue && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (!(trans is RectTransform) && type == typeof(RectTransform))
                {
                    var rt = new RectTransform { owner = this };
                    components[components.IndexOf(trans)] = rt;
                    var old = trans; trans = rt;
                    old.MoveTo(rt);
                }
                return trans;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.requiredType != null && GetComponent(req.requiredType) == null) AddComponent(req.requiredType);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Awaken(mb);
            return c;
        }

        IEnumerable<Component> Live { get { return components.Where(c => !c.destroyed); } }
        public T GetComponent<T>() { return Live.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return SelfAndDescendants().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.Live.OfType<T>()).ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = trans; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && found != null) return found;
            return default(T);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in trans)
                foreach (var go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in Live.OfType<MonoBehaviour>().ToArray())
            {
                var m = Engine.FindMethod(mb.GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(mb.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                Engine.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Only whole names are matched in this stub, unlike Unity, which treats a name
            // containing '/' as a path through the hierarchy.
            return Engine.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
    }
}
