// Stand-in for the Unity engine's object model: Object, Component, Behaviour, ScriptableObject,
// serialization attributes and small enums, as a phone's Unity player would provide them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !this); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }

        internal virtual void OnDestroyInternal() { }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return Scene.InstantiateTree(go);
            if (original is Component c)
            {
                GameObject copy = Scene.InstantiateTree(c.gameObject);
                return copy.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
            }
            var receiver = original as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            // MemberwiseClone copies every field, non-serialized ones included, and leaves nested
            // objects shared. Unity instead builds the copy from the serialized data of the
            // original.
            Object clone = original.CloneObject();
            if (clone is ScriptableObject) CopyCollections(clone);
            clone.name = original.name + "(Clone)";
            if (clone is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            // The delay t is ignored here: the object only joins the pending list. Unity destroys
            // it after t seconds.
            if (obj) Scene.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { Scene.DestroyNow(obj); }

        // A copied ScriptableObject gets collections of its own, as a serialized copy would; a
        // dictionary is not serialized, so the copy's starts empty.
        static void CopyCollections(object clone)
        {
            for (Type t = clone.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(clone);
                    if (v is Array a) f.SetValue(clone, a.Clone());
                    else if (v is IDictionary) f.SetValue(clone, Activator.CreateInstance(v.GetType()));
                    else if (v is IEnumerable && v.GetType().IsGenericType && !(v is string))
                        f.SetValue(clone, Activator.CreateInstance(v.GetType(), v));
                }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_Awoken && gameObject.activeInHierarchy && gameObject.m_InScene)
                    mb.CallMessage(value ? "OnEnable" : "OnDisable");
            }
        }

        // Per-frame engine work of a built-in component, run after Update and before LateUpdate.
        internal virtual void EngineTick(float deltaTime) { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // This stub only runs the constructor. Unity also calls Awake and OnEnable on a new
            // ScriptableObject.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum Space { World, Self }
}
