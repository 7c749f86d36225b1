// Stand-in for the Unity engine: Object, Component, Behaviour, MonoBehaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        // A component's name is its object's name.
        public string name
        {
            get { return this is Component c && c._gameObject != null ? c._gameObject._name : _name; }
            set
            {
                if (this is Component c && c._gameObject != null) c._gameObject._name = value;
                else _name = value;
            }
        }

        // A destroyed object, or a component made with new (on no GameObject), counts as null.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed && !(o is Component c && c._gameObject == null);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return o is Object other ? this == other : (o == null && !this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns only the name, unlike Unity, whose ToString also appends the type in
        /// parentheses.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            Engine.DontDestroyOnLoad(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, null, position, rotation, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, position, rotation, true);
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original, null);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjectOfType(type);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)Engine.FindObjectOfType(typeof(T));
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle state kept by the engine (never copied by Instantiate).
        internal bool _awoken, _started, _enabledSent;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public bool CompareTag(string t)
        {
            return _gameObject.tag == t;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            // Goes through Debug.Log, so nothing is printed unless Debug.Verbose is set, unlike
            // Unity, which always logs.
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, null, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutine(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutine(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            AddComponent(typeof(Transform));
            Engine.Register(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when a tag is not defined in the tag
        /// list.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public Transform transform
        {
            get { return (Transform)_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf) return false;
                }
                return !_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            Engine.SetActive(this, value, () => _activeSelf = value);
        }

        public Component AddComponent(Type type)
        {
            return Engine.AddComponent(this, type);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            // Only activeSelf of the start object and its descendants is checked, not of ancestors
            // above the start, so objects under an inactive parent still yield components here;
            // Unity leaves out objects not active in the hierarchy.
            if (!includeInactive && !t.gameObject._activeSelf) return;
            foreach (var c in t.gameObject._components)
            {
                if (c is T x && !c._destroyed) result.Add(x);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                // No activity check is made, so components on inactive objects are returned,
                // unlike Unity, which by default skips inactive GameObjects.
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string path)
        {
            return Engine.Find(path);
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.FindWithTag(tag);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator _routine;
        internal string _methodName;
        internal MonoBehaviour _owner;
        internal bool _done, _nested;
        internal int _lastFrame;
        internal double _waitUntil = -1;
        internal Coroutine _waitFor;
        internal YieldInstruction _waitObj;
    }

    public class YieldInstruction
    {
        // A yielded instruction holds its coroutine while this is true (DOTween's WaitForCompletion).
        internal virtual bool keepWaiting
        {
            get { return false; }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public class CustomYieldInstruction : IEnumerator
    {
        /// <summary>
        /// Virtual with a false default here; in Unity this property is abstract and must be
        /// overridden.
        /// </summary>
        public virtual bool keepWaiting
        {
            get { return false; }
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
