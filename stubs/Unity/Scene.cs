// Stand-in for the Unity engine: scene building, prefabs, Instantiate, placeholders and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private const int PlaceholderDepth = 3;
        private static bool _building;
        private static List<GameObject> _built;
        private static int _prefabDepth;

        // Builds the scene as a scene file would load: no Awake while building; then placeholders,
        // Awake for all, then OnEnable for all (active objects, creation order). Start runs on the first frame.
        public static void BuildScene(Action build)
        {
            _building = true;
            _built = new List<GameObject>();
            try
            {
                build();
                foreach (var go in _built.ToArray())
                {
                    foreach (var c in go._components.ToArray()) FillPlaceholders(c, 0);
                }
            }
            finally
            {
                _building = false;
            }
            var objs = _built;
            _built = null;
            foreach (var go in objs)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray()) Wake(c);
            }
            foreach (var go in objs)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray()) Enable(c);
            }
        }

        // Builds a template (prefab): its objects are not live and get no messages.
        internal static GameObject BuildPrefab(Func<GameObject> build)
        {
            _prefabDepth++;
            try
            {
                var root = build();
                if (root == null) return null;
                foreach (var go in Tree(root, false))
                {
                    go._prefab = true;
                    foreach (var c in go._components.ToArray()) FillPlaceholders(c, 0);
                }
                return root;
            }
            finally
            {
                _prefabDepth--;
            }
        }

        // Gives each serialized engine-object field that nothing set a blank placeholder.
        private static void FillPlaceholders(Component c, int depth)
        {
            // In Unity, a serialized object reference left unassigned reads as null, but here such
            // fields get placeholders. Only MonoBehaviour fields declared outside the engine
            // assembly are filled, and nested placeholders stop at three levels. A null array or
            // list field becomes an empty one, so it gets no elements.
            if (!(c is MonoBehaviour) || depth >= PlaceholderDepth) return;
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    var ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if (f.GetValue(c) == null) f.SetValue(c, Placeholder(c, ft, f.Name, depth));
                    }
                    else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var arr = (Array)f.GetValue(c) ?? Array.CreateInstance(ft.GetElementType(), 0);
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (arr.GetValue(i) == null) arr.SetValue(Placeholder(c, ft.GetElementType(), f.Name + i, depth), i);
                        }
                        f.SetValue(c, arr);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                    {
                        var list = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(ft);
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null) list[i] = Placeholder(c, ft.GetGenericArguments()[0], f.Name + i, depth);
                        }
                        f.SetValue(c, list);
                    }
                }
            }
        }

        // A blank object of the type: a child object named after the field for objects and components
        // (physics components go on the owner itself), a blank instance for assets.
        private static Object Placeholder(Component owner, Type type, string name, int depth)
        {
            if (type.IsAbstract || type.IsInterface) return null;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (typeof(Collider).IsAssignableFrom(type) || type == typeof(Rigidbody))
            {
                return owner.GetComponent(type) ?? owner.gameObject.AddComponent(type);
            }
            var go = new GameObject(name);
            if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            var comp = go.AddComponent(type);
            FillPlaceholders(comp, depth + 1);
            return comp;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate(original, parent, Vector3.zero, Quaternion.identity, false);
        }

        // Clones a whole tree with its components' fields; references inside the tree point at the clones.
        internal static Object Instantiate(Object original, Transform parent, Vector3 position, Quaternion rotation, bool placed)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, new Dictionary<Object, Object>());
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            _quiet++;
            try
            {
                root = CloneObject(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }
                if (parent != null) root.transform.SetParent(parent, false);
                if (placed)
                {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
            }
            finally
            {
                _quiet--;
            }
            if (!Silent(root) && root.activeInHierarchy) WakeTree(root);
            return map[original];
        }

        private static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            foreach (var c in src._components)
            {
                if (!c._destroyed) map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in src.transform)
            {
                CloneObject(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Copies instance fields below Object/Component; tree references are remapped, arrays and lists copied.
        private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (t == typeof(Transform) && (f.Name == "_parent" || f.Name == "_children"))) continue;
                    var v = f.GetValue(src);
                    if (v is Delegate || v is Events.UnityEventBase) continue;
                    if (v is Array arr)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object o) copy.SetValue(Remap(o, map), i);
                        }
                        v = copy;
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object o ? Remap(o, map) : e);
                        v = copy;
                    }
                    else if (v is Object o)
                    {
                        v = Remap(o, map);
                    }
                    f.SetValue(dst, v);
                }
            }
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            return map.TryGetValue(o, out var clone) ? clone : o;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> _recipes = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Stand-in only: a prefab named after the last path part, carrying these components.
        public static void Register(string path, params Type[] components)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            Register(path, () => new GameObject(name, components));
        }

        // Stand-in only: the host builds the template tree; the engine marks it a prefab and fills placeholders.
        public static void Register(string path, Func<GameObject> build)
        {
            _recipes[path] = build;
            _loaded.Remove(path);
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (_recipes.TryGetValue(path, out var build))
            {
                if (!_loaded.TryGetValue(path, out var prefab)) _loaded[path] = prefab = Engine.BuildPrefab(build);
                var go = (GameObject)prefab;
                if (go == null || type == typeof(GameObject) || type == typeof(Object)) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogWarning("Resources.Load: no recipe for " + path);
                return null;
            }
            // Unity returns null for a path with no asset, but here other asset types get a blank
            // instance named after the path. It is cached per path and type name, so repeated
            // loads return the same object.
            var key = path + "|" + type.Name;
            if (!_loaded.TryGetValue(key, out var asset))
            {
                _loaded[key] = asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path;
            }
            return asset;
        }
    }
}
