// Stand-in for the Unity engine's GameObject: components, activation, tags, lookup by name and
// path, and messages, as a phone's Unity player would provide them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_InScene;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_InScene = inScene;
            if (inScene) Scene.roots.Add(this);
        }

        // A loaded asset: outside the scene until instantiated or parented into it.
        internal static GameObject CreateAsset(string name) { return new GameObject(name, false); }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is stored as the layer in this stub, whereas Unity only takes layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            List<GameObject> before = Scene.ActiveSubtree(this);
            m_Active = value;
            Scene.ActivationChanged(before, Scene.ActiveSubtree(this));
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && m_InScene && activeInHierarchy) mb.Activate();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t && c) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public T[] GetComponents<T>() { return m_Components.Where(c => c).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        // The object searched from is always included; below it, inactive objects only on request.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_Transform.m_Children)
                if (includeInactive || child.gameObject.m_Active) Collect(child.gameObject, includeInactive, result);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Scene.Deliver(this, methodName, value, false) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finds an active scene object by name, or by a path such as "A/B/C".
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Scene.AllObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.m_Transform.m_Parent != null) continue;
                Transform t = parts.Length == 1 ? go.m_Transform : go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
