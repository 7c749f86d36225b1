// Stand-in for the Unity engine: the runtime behind objects (lifecycle, messages, frames, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float FixedStep = 0.02f;

        private static readonly List<GameObject> _live = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string name, double due)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(Object obj, double due)> _destroys = new List<(Object, double)>();
        private static readonly Queue<Action> _posted = new Queue<Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static double _fixedAccum;
        private static int _quiet;

        // Called once a frame after Update/LateUpdate and coroutines (DOTween updates here).
        public static event Action<float> OnFrame;

        // Queues an action for the main thread; it runs in a later frame, after that frame's Starts (thread-safe).
        public static void Post(Action action)
        {
            lock (_posted)
            {
                _posted.Enqueue(action);
            }
        }

        // Runs one frame of the given length (seconds): the host and the tests drive the game through it.
        public static void Step(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            RunStarts();
            while (true)
            {
                Action a;
                lock (_posted)
                {
                    if (_posted.Count == 0) break;
                    a = _posted.Dequeue();
                }
                Guard(a);
            }
            _fixedAccum += deltaTime;
            // At most ten fixed steps (0.2 s) run per frame, and any leftover of a full step is
            // then dropped: a 0.5 s frame runs 10 FixedUpdates, leaves 0.3, and resets it to 0.
            // Unity instead bounds catch-up by its Maximum Allowed Timestep setting.
            for (int n = 0; _fixedAccum >= FixedStep - 1e-6 && n < 10; n++)
            {
                _fixedAccum -= FixedStep;
                Time.deltaTime = FixedStep;
                Broadcast("FixedUpdate");
                Time.deltaTime = deltaTime;
            }
            if (_fixedAccum >= FixedStep) _fixedAccum = 0;
            Broadcast("Update");
            // Physics steps once per frame here, after Update, while in Unity the simulation runs
            // inside the fixed-step loop right after each FixedUpdate.
            Physics.Simulate();
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            if (OnFrame != null) Guard(() => OnFrame(deltaTime));
            RunDestroys();
        }

        // Sends OnApplicationPause(paused) to every live behaviour.
        public static void SendPause(bool paused)
        {
            foreach (var c in AllComponents()) Send(c, "OnApplicationPause", paused);
        }

        // Sends OnApplicationQuit to every live behaviour.
        public static void SendQuit()
        {
            foreach (var c in AllComponents()) Send(c, "OnApplicationQuit");
        }

        // All live scene objects, in creation order (a copy).
        public static GameObject[] SceneObjects()
        {
            return _live.ToArray();
        }

        private static IEnumerable<Component> AllComponents()
        {
            foreach (var go in _live.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                {
                    if (!c._destroyed && c._awoken) yield return c;
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var c in AllComponents())
            {
                if (c._started && c is MonoBehaviour mb && mb.enabled && mb.gameObject.activeInHierarchy) Send(c, message);
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var c in AllComponents())
                {
                    if (c._started || !(c is MonoBehaviour mb) || !mb.enabled || !c._gameObject.activeInHierarchy) continue;
                    c._started = any = true;
                    if (Send(c, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var lines = Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_"));
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", lines, 0, Math.Min(4, lines.Length)).TrimEnd());
        }

        // Finds a message method by name and parameter count, private ones and base classes too.
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (_methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        // Calls a message on a MonoBehaviour if it has it; exceptions are logged, as Unity does.
        internal static object Send(Component c, string message)
        {
            var m = c is MonoBehaviour ? FindMethod(c.GetType(), message, 0) : null;
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        internal static void Send(Component c, string message, object arg)
        {
            var m = c is MonoBehaviour ? FindMethod(c.GetType(), message, 1) : null;
            if (m == null) return;
            try
            {
                m.Invoke(c, new[] { arg });
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        // Sends a message with one argument to every component of an object (physics messages).
        internal static void SendAll(GameObject go, string message, object arg)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!c._destroyed && c._awoken) Send(c, message, arg);
            }
        }

        private static bool Silent(GameObject go)
        {
            return go._prefab || _quiet > 0 || _building;
        }

        internal static void Register(GameObject go)
        {
            if (_prefabDepth > 0)
            {
                go._prefab = true;
                return;
            }
            _live.Add(go);
            _built?.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c;
            if (go._components.Count > 0 && typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform)) return go.transform;
                c = (Component)Activator.CreateInstance(type, true);
                go.transform.MoveTo((Transform)c);
                c._gameObject = go;
                go._components[0] = c;
                return c;
            }
            c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (!Silent(go) && go.activeInHierarchy)
            {
                Wake(c);
                Enable(c);
            }
            return c;
        }

        private static void Wake(Component c)
        {
            if (c._awoken || c._destroyed) return;
            c._awoken = true;
            Send(c, "Awake");
        }

        private static void Enable(Component c)
        {
            if (c._enabledSent || !c._awoken || c._destroyed || !(c is Behaviour b) || !b.enabled) return;
            c._enabledSent = true;
            Send(c, "OnEnable");
        }

        private static void Disable(Component c)
        {
            if (!c._enabledSent) return;
            c._enabledSent = false;
            Send(c, "OnDisable");
        }

        // Awake then OnEnable for each component of the active objects of a tree (an activation).
        private static void WakeTree(GameObject go)
        {
            foreach (var o in Tree(go, true))
            {
                foreach (var c in o._components.ToArray())
                {
                    Wake(c);
                    if (o.activeInHierarchy) Enable(c);
                }
            }
        }

        // The object and its descendants, depth first; activeOnly skips inactive branches.
        internal static List<GameObject> Tree(GameObject go, bool activeOnly)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(go.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (activeOnly && !t.gameObject._activeSelf) continue;
                list.Add(t.gameObject);
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
            return list;
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            var go = b._gameObject;
            if (go == null || Silent(go) || !go.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Disable(b);
        }

        internal static void SetActive(GameObject go, bool value, Action apply)
        {
            if (Silent(go) || go._destroyed)
            {
                apply();
                return;
            }
            var wasActive = go.activeInHierarchy ? Tree(go, true) : new List<GameObject>();
            apply();
            if (value)
            {
                if (go.activeInHierarchy) WakeTree(go);
                return;
            }
            foreach (var o in wasActive) DisableObject(o);
        }

        private static void DisableObject(GameObject o)
        {
            foreach (var c in o._components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
        }

        // Moving under an inactive (or active) parent disables (or enables) the tree, as SetActive does.
        internal static void OnParentChanged(Transform t, bool wasActive)
        {
            var go = t.gameObject;
            if (Silent(go) || go._destroyed || wasActive == go.activeInHierarchy) return;
            if (!wasActive)
            {
                WakeTree(go);
                return;
            }
            foreach (var o in Tree(go, true)) DisableObject(o);
        }

        /// <summary>
        /// This does nothing in this stub, while in Unity it moves the object's root to a scene
        /// that survives scene loads.
        /// </summary>
        internal static void DontDestroyOnLoad(Object obj)
        {
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            _destroys.Add((obj, Time._time + t));
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 5 && _destroys.Count > 0; pass++)
            {
                var due = _destroys.FindAll(d => d.due <= Time._time + 1e-9);
                _destroys.RemoveAll(d => d.due <= Time._time + 1e-9);
                foreach (var d in due) DestroyImmediate(d.obj);
            }
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = Tree(go, false);
                if (go.activeInHierarchy)
                {
                    foreach (var o in all)
                    {
                        foreach (var c in o._components.ToArray()) Disable(c);
                    }
                }
                foreach (var o in all)
                {
                    foreach (var c in o._components.ToArray()) Kill(c);
                    o._destroyed = true;
                    _live.Remove(o);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, while Unity logs an error
                // saying to destroy the game object instead.
                if (c is Transform) return;
                Disable(c);
                Kill(c);
                c._gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void Kill(Component c)
        {
            if (c._awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            c._destroyed = true;
        }

        internal static GameObject Find(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var go in _live)
            {
                if (go.name != parts[0] || go._destroyed) continue;
                if (parts.Length > 1 && go.transform.parent != null) continue;
                if (path.StartsWith("/") && go.transform.parent != null) continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, while Unity throws a UnityException.
        /// </summary>
        internal static GameObject FindWithTag(string tag)
        {
            foreach (var go in _live)
            {
                if (go.tag == tag && !go._destroyed && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in _live)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner._gameObject == null || !owner._gameObject.activeInHierarchy || owner._destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            if (methodName != null)
            {
                var m = FindMethod(owner.GetType(), methodName, 0);
                var m1 = m == null ? FindMethod(owner.GetType(), methodName, 1) : null;
                try
                {
                    routine = (m ?? m1)?.Invoke(owner, m1 == null ? null : new object[] { null }) as IEnumerator;
                }
                catch (Exception e)
                {
                    LogException(e);
                    return null;
                }
                if (routine == null)
                {
                    Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                    return null;
                }
            }
            var co = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs one step of a coroutine and records what it waits for.
        private static void Advance(Coroutine co)
        {
            co._lastFrame = Time.frameCount;
            co._waitUntil = -1;
            co._waitFor = null;
            co._waitObj = null;
            bool more;
            try
            {
                more = co._routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (co._done) return;
            if (!more)
            {
                Finish(co);
                return;
            }
            switch (co._routine.Current)
            {
                case WaitForSeconds w:
                    co._waitUntil = Time._time + w._seconds;
                    break;
                case Coroutine c:
                    if (!c._done) co._waitFor = c;
                    break;
                case YieldInstruction y:
                    co._waitObj = y;
                    break;
                case IEnumerator e:
                    var child = new Coroutine { _owner = co._owner, _routine = e, _nested = true };
                    _coroutines.Add(child);
                    co._waitFor = child;
                    Advance(child);
                    break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            _coroutines.Remove(co);
            foreach (var p in _coroutines.ToArray())
            {
                if (p._waitFor == co && !p._done) Advance(p);
            }
        }

        private static void RunCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || co._lastFrame == Time.frameCount) continue;
                if (co._waitFor != null && !co._waitFor._done) continue;
                if (co._waitUntil >= 0 && Time._time < co._waitUntil - 1e-9) continue;
                if (co._waitObj != null && co._waitObj.keepWaiting) continue;
                Advance(co);
            }
        }

        private static void Stop(Coroutine co)
        {
            for (var c = co; c != null && !c._done; c = c._waitFor != null && c._waitFor._nested ? c._waitFor : null)
            {
                c._done = true;
                _coroutines.Remove(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routineOrName)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._owner != owner || co._nested) continue;
                if (co == routineOrName || co._routine == routineOrName || (routineOrName is string s && co._methodName == s)) Stop(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (ReferenceEquals(co._owner, owner)) Stop(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            _invokes.Add((owner, methodName, Time._time + time));
        }

        private static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.due > Time._time + 1e-9) continue;
                _invokes.Remove(i);
                if (i.owner) Send(i.owner, i.name);
            }
        }
    }
}
