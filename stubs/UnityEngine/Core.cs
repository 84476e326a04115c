// Stand-in for Unity's UnityEngine (the host, not rebuilt): objects, components and transforms with only
// the members the client calls. Unity's rule holds: a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return this == other as Object; }

        public override int GetHashCode() { return base.GetHashCode(); }

        internal virtual Object Copy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject;
            // A component comes back as a shallow copy that still points at the original
            // GameObject and is not in its component list; Unity clones the component's whole
            // GameObject instead.
            if (go == null) return original.Copy();
            // Names are kept as they are, where Unity adds (Clone) to the copied root's name.
            var copy = go.Clone();
            if (copy.activeInHierarchy) copy.AwakeTree();
            return copy;
        }

        /// <summary>Unlike Unity, which waits for the end of the frame, this destroys at once.</summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        /// <summary>
        /// OnDestroy is never called on the removed behaviours, as it is in Unity.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.transform.SetParent(null);
                go.DestroyTree();
            }
            var component = obj as Component;
            if (component != null) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        /// <summary>There is one scene and it is never unloaded.</summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool inScene;

        GameObject(string name, bool inScene)
        {
            this.name = name;
            activeSelf = true;
            this.inScene = inScene;
            if (inScene) scene.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name, true) { Build(components); }

        /// <summary>A prefab's object: outside the scene, so it never wakes or updates.</summary>
        internal static GameObject Prefab(string name, Type[] components)
        {
            var go = new GameObject(name, false);
            go.Build(components);
            return go;
        }

        void Build(Type[] types)
        {
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        internal GameObject Clone()
        {
            var copy = new GameObject(name, true) { activeSelf = activeSelf };
            foreach (var component in components)
            {
                var c = (Component)component.Copy();
                c.gameObject = copy;
                c.awoken = c.started = false;
                copy.components.Add(c);
                var t = c as Transform;
                if (t == null) continue;
                t.parent = null;
                t.children = new List<Transform>();
                copy.transform = t;
            }
            foreach (var child in transform.children) child.gameObject.Clone().transform.SetParent(copy.transform);
            return copy;
        }

        internal void DestroyTree()
        {
            destroyed = true;
            scene.Remove(this);
            foreach (var c in components) c.destroyed = true;
            foreach (var child in transform.children) child.gameObject.DestroyTree();
        }

        internal void AwakeTree()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Wake();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.AwakeTree();
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy) AwakeTree();
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's Find also takes a slash-separated path.
            return scene.Find(go => go.name == name && go.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            var c = Attach(componentType);
            var b = c as MonoBehaviour;
            if (b != null && activeInHierarchy) b.Wake();
            return c;
        }

        Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return components.Find(c => c is T) as T; }

        public Component GetComponent(string type) { return components.Find(c => c.GetType().Name == type); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (var child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        /// <summary>
        /// Setting it raises no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal void Wake()
        {
            if (awoken || !gameObject.inScene) return;
            awoken = true;
            Host.Call(this, "Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get; set; }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Local position, scale and angles stay unchanged, as with Unity's SetParent(p, false);
        /// Unity's one-argument form keeps the world position instead.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this);
            parent = p;
            if (p != null) p.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Always sets sizeDelta to size; in Unity that holds only when the anchors on that
            // axis coincide, since sizeDelta is the size minus the anchored span.
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>No renderer: a camera only holds its settings.</summary>
    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public float farClipPlane { get; set; }
        public float nearClipPlane { get; set; }
        public float depth { get; set; }
    }
}
