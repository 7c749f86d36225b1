// Stand-in for the Unity engine: the runtime behind objects (lifecycle, messages, frames).
// SKELETON: the engine helper replaces these bodies.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal static void Register(GameObject go) { }
        internal static void Destroy(Object obj, float t) { throw new NotImplementedException(); }
        internal static void DestroyImmediate(Object obj) { throw new NotImplementedException(); }
        internal static void DontDestroyOnLoad(Object obj) { }
        internal static Object Instantiate(Object original, Transform parent) { throw new NotImplementedException(); }
        internal static Transform TransformOf(Object obj) { return obj is GameObject g ? g.transform : ((Component)obj).transform; }
        internal static Object FindObjectOfType(Type type) { throw new NotImplementedException(); }
        internal static void OnEnabledChanged(Behaviour b) { }
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { throw new NotImplementedException(); }
        internal static void StopCoroutine(MonoBehaviour owner, object routineOrName) { }
        internal static void StopAllCoroutines(MonoBehaviour owner) { }
        internal static void Invoke(MonoBehaviour owner, string methodName, float time) { }
        internal static void SetActive(GameObject go, bool value, Action apply) { apply(); }
        internal static void OnParentChanged(Transform t) { }
        internal static GameObject Find(string path) { throw new NotImplementedException(); }
        internal static GameObject FindWithTag(string tag) { throw new NotImplementedException(); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            c.name = go.name;
            go._components.Add(c);
            return c;
        }

        // Runs one frame of the given length (seconds): the host and the tests drive the game through it.
        public static void Step(float deltaTime) { throw new NotImplementedException(); }

        // Called once a frame after Update/LateUpdate and coroutines (DOTween updates here).
        public static event Action<float> OnFrame;
    }
}
