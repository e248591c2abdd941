// Stand-in for the Unity engine (UnityEngine): the world and its frame loop, driven by the host and the
// tests through UnityEngine.Engine (messages by reflection, activation, coroutines, Invoke, Destroy,
// scene loads, pointer events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Raised by Reset (DOTween clears its tweens).</summary>
        public static event Action Resetting;

        /// <summary>Exceptions thrown by scripts in messages, coroutines, Invokes and pointer handlers
        /// (logged and swallowed, as Unity does). Cleared by Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Component> _components = new List<Component>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float due)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> _destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static string _pendingScene;
        internal static string _activeScene = "";

        // ---------------------------------------------------------------- registry

        internal static void Register(GameObject go) => _objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => _objects.Where(g => !g._destroyed);
        internal static IEnumerable<Component> LiveComponents() => _components.Where(c => !c._destroyed);

        internal static Component AddComponent(GameObject go, Type type, bool runMessages)
        {
            if (go._destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go._transform)) return go._transform;
                // Unity's AddComponent with RectTransform replaces the object's Transform with a
                // RectTransform; this stub throws instead, so the RectTransform has to be named in
                // the GameObject constructor.
                throw new InvalidOperationException("A RectTransform comes from new GameObject(name, typeof(RectTransform))");
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            _components.Add(c);
            if (runMessages && c is MonoBehaviour mb && go.activeInHierarchy)
                Wake(mb);
            return c;
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name and parameter count, private or inherited, nearest declaration first.</summary>
        static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            _methods[key] = m;
            return m;
        }

        /// <summary>Calls the message if the behaviour has it; exceptions are logged, not thrown.</summary>
        internal static object Send(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null && args.Length > 0)
            {
                // OnCollisionEnter2D() and the like may leave out their parameter.
                m = FindMethod(b.GetType(), name, 0);
                args = Array.Empty<object>();
            }
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        // ---------------------------------------------------------------- activation

        static void Wake(MonoBehaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            if (!b._live && b.enabled && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                b._live = true;
                Send(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (!b._live) return;
            b._live = false;
            Send(b, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through the subtree whose activeInHierarchy changed.</summary>
        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before != after) Walk(go, after);
        }

        static void Walk(GameObject go, bool active)
        {
            if (go.activeInHierarchy != active) return;
            foreach (var c in go._components.ToArray())
            {
                if (c._destroyed || !(c is MonoBehaviour mb)) continue;
                if (go.activeInHierarchy != active) return;
                if (active) Wake(mb);
                else { Sleep(mb); StopCoroutines(mb); }
            }
            foreach (var child in go._transform._children.ToArray())
                if (child.gameObject._activeSelf) Walk(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b._destroyed || !b.gameObject.activeInHierarchy || !mb._awoken) return;
            if (b.enabled) Wake(mb);
            else Sleep(mb);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner._destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co._waitFor = null;
            co._resumeTime = float.NegativeInfinity;
            co._lastStepFrame = Time.frameCount;
            bool more;
            try { more = co._routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { co._done = true; return; }
            switch (co._routine.Current)
            {
                case WaitForSeconds w: co._resumeTime = Time.time + w._seconds; break;
                case Coroutine c: co._waitFor = c; break;
                case IEnumerator e: co._waitFor = StartCoroutine(co._owner, e); break;
            }
        }

        /// <summary>Resumes every ready coroutine once; passes repeat so a coroutine waiting on one that
        /// just finished resumes in the same frame.</summary>
        static void RunCoroutines()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (var co in _coroutines.ToArray())
                {
                    if (co._done) continue;
                    if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) { co._done = true; continue; }
                    if (co._lastStepFrame >= Time.frameCount) continue;
                    if (Time.time + 1e-5f < co._resumeTime) continue;
                    if (co._waitFor != null && !co._waitFor._done) continue;
                    Step(co);
                    progress = true;
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
                if (co._owner == (object)owner) co._done = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time) =>
            _invokes.Add((target, method, Time.time + time));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            _invokes.Any(i => i.target == (object)target && i.method == method);

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            _invokes.RemoveAll(i => i.target == (object)target && i.method == method);

        static void RunInvokes()
        {
            _invokes.RemoveAll(i => i.target._destroyed);
            foreach (var inv in _invokes.ToArray())
            {
                if (Time.time + 1e-5f < inv.due || !_invokes.Remove(inv)) continue;
                // A method name the behaviour lacks is dropped without a word here, because Send
                // returns null when no method matches; Unity logs an error that the method
                // couldn't be called.
                if (!inv.target._destroyed) Send(inv.target, inv.method);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj._destroyed) return;
            _destroys.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var d in _destroys.ToArray())
            {
                if (Time.time + 1e-5f < d.due) continue;
                _destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                Physics2D.EndContacts(go);
                if (go.activeInHierarchy) SleepTree(go);
                MarkDestroyed(go);
                go._transform.SetParentRaw(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) { Sleep(mb); StopCoroutines(mb); }
                c._destroyed = true;
                if (c is MonoBehaviour mb2 && mb2._awoken) Send(mb2, "OnDestroy");
                c.gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void SleepTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) { Sleep(mb); StopCoroutines(mb); }
            foreach (var child in go._transform._children.ToArray())
                SleepTree(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go._transform._children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Send(mb, "OnDestroy");
                c._destroyed = true;
            }
            go._destroyed = true;
        }

        static void Sweep()
        {
            _objects.RemoveAll(g => g._destroyed);
            _components.RemoveAll(c => c._destroyed);
            _invokes.RemoveAll(i => i.target._destroyed);
            _coroutines.RemoveAll(c => c._done || c._owner._destroyed);
        }

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        internal static void RequestScene(string name) => _pendingScene = name;

        /// <summary>Now: destroys every object not kept by DontDestroyOnLoad, runs the scene's builder and
        /// makes it the active scene.</summary>
        public static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out var build))
                throw new InvalidOperationException("Scene '" + name + "' is not registered");
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go.transform.parent == null && !go._keptOnLoad)
                    DestroyNow(go);
            _destroys.RemoveAll(d => d.obj._destroyed);
            Sweep();
            _activeScene = name;
            build();
        }

        // ---------------------------------------------------------------- the frame

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>One frame: time, Start, physics 2D, Update, LateUpdate, coroutines, Invokes, Destroy, scene load.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();

            foreach (var mb in Behaviours())
            {
                if (mb._started || !mb.isActiveAndEnabled) continue;
                mb._started = true;
                if (Send(mb, "Start") is IEnumerator routine)
                    Guard(() => StartCoroutine(mb, routine));
            }

            // Physics 2D steps exactly once per Frame here, before Update; Unity steps it on its
            // fixed timestep, which may run zero, one or several times in a frame.
            Physics2D.Step(_components.ToArray());

            // Behaviours added from here on have not started, so one list serves Update and LateUpdate.
            var started = Behaviours();
            foreach (var mb in started)
                if (mb._started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var mb in started)
                if (mb._started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");

            // In Unity, coroutines waiting on null or WaitForSeconds resume after Update and
            // before LateUpdate. Here they resume after LateUpdate, so code in LateUpdate sees
            // their state one step earlier than it would in Unity.
            RunCoroutines();
            RunInvokes();
            RunDestroys();
            Sweep();

            if (_pendingScene != null)
            {
                var name = _pendingScene;
                _pendingScene = null;
                LoadScene(name);
            }
        }

        static MonoBehaviour[] Behaviours() => _components.OfType<MonoBehaviour>().ToArray();

        /// <summary>Destroys everything (kept objects too) without messages, and starts time and input afresh.</summary>
        public static void Reset()
        {
            foreach (var go in _objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            _objects.Clear();
            _components.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _pendingScene = null;
            _activeScene = "";
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DropCache();
            Physics2D.Reset();
            Resetting?.Invoke();
        }

        // ---------------------------------------------------------------- input

        public static void SetKey(KeyCode key, bool held) => Input.Set(key, held);

        public static void PointerDown(GameObject go, Vector2 screenPos) =>
            Dispatch<IPointerDownHandler>(go, screenPos, (h, e) => h.OnPointerDown(e));

        public static void Drag(GameObject go, Vector2 screenPos) =>
            Dispatch<IDragHandler>(go, screenPos, (h, e) => h.OnDrag(e));

        public static void PointerUp(GameObject go, Vector2 screenPos) =>
            Dispatch<IPointerUpHandler>(go, screenPos, (h, e) => h.OnPointerUp(e));

        /// <summary>Pointer down and up at the object's position, then the click (a Button invokes onClick).</summary>
        public static void Click(GameObject go)
        {
            Vector2 pos = go.transform.position;
            PointerDown(go, pos);
            PointerUp(go, pos);
            Dispatch<IPointerClickHandler>(go, pos, (h, e) => h.OnPointerClick(e));
        }

        /// <summary>To the first object from go up through its parents with an active handler; all its handlers get it.</summary>
        static void Dispatch<T>(GameObject go, Vector2 pos, Action<T, PointerEventData> call) where T : class
        {
            var data = new PointerEventData { position = pos };
            for (var t = go?.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject._components
                    .Where(c => c is T && (c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy))
                    .ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) Guard(() => call((T)(object)h, data));
                return;
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(object)Clone(go, parent, out _);
            if (original is Component comp)
            {
                Clone(comp.gameObject, parent, out var map);
                return (T)map[comp];
            }
            return (T)original.CloneAsset();
        }

        /// <summary>Copies the hierarchy and its components; references into it point at the copy's own parts.</summary>
        static GameObject Clone(GameObject src, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneTree(src, map, pairs);
            foreach (var (from, to) in pairs)
                Serialization.CopyFields(from, to, map);

            if (parent != null)
            {
                clone._transform.SetParentRaw(parent);
            }
            else
            {
                clone._transform.position = src._transform.position;
                clone._transform.rotation = src._transform.rotation;
            }
            clone.name = src.name + "(Clone)";
            if (clone.activeInHierarchy) Walk(clone, true);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(src.name, src._transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy._activeSelf = src._activeSelf;
            copy.layer = src.layer;
            copy.tag = src.tag;
            copy._transform.CopyLocalFrom(src._transform);
            if (src._transform is RectTransform srt) ((RectTransform)copy._transform).sizeDelta = srt.sizeDelta;
            map[src] = copy;
            map[src._transform] = copy._transform;
            foreach (var c in src._components.ToArray())
            {
                if (c is Transform || c._destroyed) continue;
                var cc = AddComponent(copy, c.GetType(), false);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in src._transform._children.ToArray())
            {
                if (child._destroyed) continue;
                CloneTree(child.gameObject, map, pairs)._transform.SetParentRaw(copy._transform);
            }
            return copy;
        }
    }

    /// <summary>Which fields Instantiate copies: those Unity would serialize.</summary>
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type; base classes too.</summary>
        static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && IsSerializable(f.FieldType, true))
                        list.Add(f);
            return _fields[type] = list.ToArray();
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            return IsCustom(t);
        }

        // A [Serializable] class or struct of the game or the engine (not a System collection or delegate).
        static bool IsCustom(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
            && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Convert(f.GetValue(from), f.FieldType, map, depth));
        }

        static object Convert(object value, Type type, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the copy. Unity does not
            // store null for such classes, so there the copy gets a fresh instance instead.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
            if (value is Array arr)
            {
                var elem = type.GetElementType();
                var copy = Array.CreateInstance(elem, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Convert(arr.GetValue(i), elem, map, depth), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var elem = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Convert(item, elem, map, depth));
                return copy;
            }
            if (depth >= 10) return null;
            var vt = value.GetType();
            // The copy keeps the value's runtime type. Unity's serializer copies a plain field by
            // its declared type, so a derived instance held in a base-typed field comes back as
            // the base type there.
            object inst = vt.IsValueType ? Activator.CreateInstance(vt) : CreateInstance(vt);
            CopyFields(value, inst, map, depth + 1);
            return inst;
        }

        static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
