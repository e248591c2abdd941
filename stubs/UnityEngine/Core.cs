// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines, Invoke, attributes and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;

        int _id = ++_nextId;
        string _name = "";
        internal bool _destroyed;

        public virtual string name { get => _name; set => _name = value ?? ""; }

        public int GetInstanceID() => _id;

        static bool IsNull(Object o) => o is null || o._destroyed;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);

        /// <summary>Components of type T on active objects (behaviours also enabled).</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.LiveComponents().Where(c => c is T && c.IsActiveForFind()).Cast<T>().ToArray();

        internal Object CloneAsset()
        {
            // Unlike Unity, which copies an asset through its serializer, this is a shallow copy
            // of every field: non-serialized fields keep their values, and lists, arrays and class
            // fields are shared with the original.
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            copy._name = _name + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _keptOnLoad;

        /// <summary>
        /// Any string is accepted here, unlike Unity, where setting a tag that is not defined in
        /// the project throws.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        /// <summary>typeof(RectTransform) among the components makes the transform a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => t == typeof(RectTransform));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        /// <summary>The first active object with that name.</summary>
        public static GameObject Find(string name) =>
            Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        internal virtual bool IsActiveForFind() => _gameObject.activeInHierarchy;
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;

        internal override bool IsActiveForFind() => isActiveAndEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _live;     // OnEnable ran and OnDisable has not yet
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal int _lastStepFrame;
        internal float _resumeTime = float.NegativeInfinity;
        internal Coroutine _waitFor;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    /// <summary>Log lines go to standard error, so they do not mix with the host's screen output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }
}
