// Stand-in of the Unity engine: objects, components, transforms and behaviours, only the members that
// src/ calls (and the few that the tests read). The frame loop that drives them is in Runner.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // every component made since boot, in the order made; the frame loop and the screen read it
        internal static readonly List<Component> all = new List<Component>();

        public string name;
        internal bool destroyed;

        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Marks the object gone at once, so == null is true straight away. Unity delays the actual
        /// destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go) go.Kill();
            else if (o is not null) o.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            all.OfType<T>().Where(c => c.OnStage).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        readonly List<Component> parts = new List<Component>();

        // every object gets a RectTransform, so a UI object's own transform is one
        public GameObject(string name = "New Game Object") { this.name = name; transform = new RectTransform(); Attach(transform); }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type.IsInstanceOfType(transform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }

        public T GetComponent<T>() => parts.OfType<T>().FirstOrDefault();
        Component GetComponent(Type type) => parts.FirstOrDefault(type.IsInstanceOfType);

        void Attach(Component c) { c.gameObject = this; parts.Add(c); all.Add(c); }

        internal void Kill()
        {
            destroyed = true;
            foreach (var c in parts) c.destroyed = true;
            foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal bool Live => !destroyed && !gameObject.destroyed;
        internal bool OnStage => Live && gameObject.activeInHierarchy;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> found = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        // Awake, Start, FixedUpdate, Update and LateUpdate are found by name, as the engine does
        internal void Call(string method)
        {
            var key = (GetType(), method);
            if (!found.TryGetValue(key, out var m))
                found[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Adds offsets only. Unlike Unity, the parent's rotation and scale have no effect on
            // world position here.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta, offsetMin, offsetMax;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
