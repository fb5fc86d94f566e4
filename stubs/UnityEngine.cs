// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): game objects with components, messages
// sent by name, destruction, transforms, value types, the frame clock and UI types that hold their
// values. Nothing is rendered, and there are no scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine {
    public class Object {
        private protected static readonly List<GameObject> live = new List<GameObject>();
        /// <summary>
        /// Destroys at once: OnDisable (when active) then OnDestroy, children of a game object first.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject go) go.DestroyNow(); else if (obj is Component c && c.gameObject != null) c.gameObject.Remove(c); }
        public static void DontDestroyOnLoad(Object target) { }
        /// <summary>
        /// Components of type T on every live game object that is active in the hierarchy.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => live.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();
        /// <summary>
        /// Calls the target's own parameterless method of that name, private ones included.
        /// </summary>
        private protected static void Call(object target, string method) {
            for (Type t = target.GetType(); t != null; t = t.BaseType) {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(target, null); return; }
            }
        }
    }
    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public sealed class GameObject : Object {
        private readonly List<Component> components = new List<Component>();
        internal IEnumerable<Component> Components => components;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }
        /// <summary>
        /// A Transform type in the list (such as RectTransform) takes the place of the plain one.
        /// </summary>
        public GameObject(string name, params Type[] components) {
            Type transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            transform = (Transform)Attach(transformType);
            foreach (Type type in components) if (type != transformType) Attach(type);
            live.Add(this);
        }
        private Component Attach(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this; components.Add(c);
            if (c is MonoBehaviour) Call(c, "Awake");
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)Attach(typeof(T));
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;
        public void SendMessage(string methodName) { foreach (Component c in components.ToArray()) Call(c, methodName); }
        internal void Remove(Component c) {
            if (!components.Remove(c)) return;
            if (c is MonoBehaviour) { if (activeInHierarchy) Call(c, "OnDisable"); Call(c, "OnDestroy"); }
        }
        internal void DestroyNow() {
            if (!live.Remove(this)) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) Remove(c);
            transform.SetParent(null, true);
        }
    }
    public class Transform : Component {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => parentTransform;
        /// <summary>
        /// Positions are kept as given, so worldPositionStays makes no difference here.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) { parentTransform?.children.Remove(this); parentTransform = parent; parent?.children.Add(this); }
    }
    public sealed class RectTransform : Transform { public Vector2 anchorMin { get; set; } public Vector2 anchorMax { get; set; } public Vector2 offsetMin { get; set; } public Vector2 offsetMax { get; set; } }
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
    }
    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }
    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Hue wraps into [0, 1); the six sectors of the colour wheel give the usual HSV to RGB mapping.
        /// </summary>
        public static Color HSVToRGB(float H, float S, float V) {
            float h = (H - (float)Math.Floor(H)) * 6f, f = h - (float)Math.Floor(h), p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            switch ((int)Math.Floor(h) % 6) { case 0: return new Color(V, t, p, 1); case 1: return new Color(q, V, p, 1); case 2: return new Color(p, V, t, 1); case 3: return new Color(p, q, V, 1); case 4: return new Color(t, p, V, 1); default: return new Color(V, p, q, 1); }
        }
    }
    public static class Mathf {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
        public static float Max(float a, float b) => Math.Max(a, b);
    }
    /// <summary>
    /// The host sets both values before each frame.
    /// </summary>
    public static class Time { public static float unscaledTime { get; set; } public static float unscaledDeltaTime { get; set; } }
    public enum RenderMode { ScreenSpaceOverlay }
    public sealed class Canvas : Behaviour { public RenderMode renderMode { get; set; } public int sortingOrder { get; set; } }
}
namespace UnityEngine.UI {
    public sealed class Image : Behaviour { public Color color { get; set; } public bool raycastTarget { get; set; } = true; }
}
