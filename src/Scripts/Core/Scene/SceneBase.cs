/*
 * Abstract base for a scene that holds a UI root, a shared canvas, a world root object and two
 * cameras, plus a name-keyed table of dialog objects. OnAwake must run before the child and dialog
 * methods, because it fills the fields those methods use: it finds the canvases by name, creates
 * the world root, and reads the cameras from ScenesManager.Instance. Subclasses supply the name,
 * resource loading and stop/resume handling, and may override the empty lifecycle hooks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.Scene
{
    public abstract class SceneBase
    {
        private GameObject _uiRoot;
        private GameObject _shareCanvas;
        private GameObject _worldRoot;

        private Camera _uiCamera;
        private Camera _worldCamera;

        /// <summary>
        /// Maps a dialog name to the object last added under it, so each name holds at most one
        /// dialog, whether it sits under the UI root or the shared canvas.
        /// </summary>
        private Dictionary<string, GameObject> _dialogs;

        public virtual void OnEnter()
        {

        }
        public virtual void OnExit()
        {

        }
        public virtual void OnEnterTransitionDidFinish()
        {

        }
        public virtual void Intialize()
        {

        }
        public virtual void OnAwake()
        {
            _dialogs = new Dictionary<string, GameObject>();
            // GameObject.Find returns null when no active object has that name, which would leave
            // UIRoot or ShareCanvas null.
            _uiRoot = GameObject.Find("UI_Canvas");
            _shareCanvas = GameObject.Find("ShareCanvas");
            // A new object is created on every call, so calling OnAwake twice leaves the earlier
            // WorldRoot in the scene.
            _worldRoot = new GameObject("WorldRoot");
            _uiCamera = ScenesManager.Instance.uiCamera;
            _worldCamera = ScenesManager.Instance.worldCamera;
        }

        #region Scene相关的子层级
        public GameObject UIRoot
        {
            get { return _uiRoot; }
            set { _uiRoot = value;}
        }


        public GameObject ShareCanvas
        {
            get { return _shareCanvas; }
        }


        public GameObject GetUIRoot()
        {
            return _uiRoot;
        }

        public GameObject WorldRoot
        {
            get { return _worldRoot; }
        }

        public Camera UICamera
        {
            get { return _uiCamera; }
        }

        public Camera WorldCamera
        {
            get { return _worldCamera; }
        }

        public virtual void AddWorldChild(GameObject gameObject)
        {
            gameObject.transform.SetParent(_worldRoot.transform);
        }

        public virtual void AddUIChild(GameObject uiObject)
        {
            // Passing false keeps the object's local position, rotation and scale relative to the
            // new parent rather than preserving its world placement; AddWorldChild keeps world
            // placement instead.
            uiObject.transform.SetParent(_uiRoot.transform, false);
        }
        #endregion

        #region Scene对话框

        public virtual void AddDialog(GameObject dialog, string name = "default")
        {
            GameObject go;
            // Any dialog already stored under this name is destroyed at once and its entry
            // removed, so the Add below cannot throw on a duplicate key.
            if (_dialogs.TryGetValue(name, out go))
            {
                GameObject.DestroyImmediate(go);
            }
            _dialogs.Remove(name);

            GameObject root = UIRoot;
            dialog.transform.SetParent(root.transform, false);
            dialog.name = name;
            _dialogs.Add(name, dialog);
        }
        /// <summary>
        /// Follows the same replacement rule as AddDialog but parents to ShareCanvas, and shares
        /// the same table, so a shared dialog and a UI dialog with the same name replace each
        /// other.
        /// </summary>
        public virtual void AddShareDialog(GameObject dialog, string name = "default")
        {
            GameObject go;
            if (_dialogs.TryGetValue(name, out go))
            {
                GameObject.DestroyImmediate(go);
            }
            _dialogs.Remove(name);

            GameObject root = ShareCanvas;
            dialog.transform.SetParent(root.transform, false);
            dialog.name = name;
            _dialogs.Add(name, dialog);
        }
        public virtual GameObject GetDialog(string name = "default")
        {
            if (_dialogs.TryGetValue(name, out var dialog))
            {
                return dialog;
            }
            return null;
        }
        public virtual void RemoveDialog(string name = "default")
        {
            if (_dialogs.TryGetValue(name, out var dialog) && 
                dialog != null)
            {
                // Only dialogs under UIRoot are destroyed; a dialog under ShareCanvas is dropped
                // from the table but stays in the hierarchy.
                if (dialog.transform.IsChildOf(UIRoot.transform))
                {
                    GameObject.DestroyImmediate(dialog);
                }
            }
            _dialogs.Remove(name);
        }

        public virtual void RemoveDialogs()
        {
            foreach (var key in _dialogs.Keys)
            {
                var dialog = _dialogs[key];
                if (dialog != null && dialog.transform.IsChildOf(UIRoot.transform))
                {
                    GameObject.DestroyImmediate(dialog);
                }
            }
            // The table is cleared after the loop because changing it during enumeration of Keys
            // would throw.
            _dialogs.Clear();
        }


        #endregion

        public bool isScene(string name)
        {
            return name == Name();
        }

        public abstract string Name();

        public abstract void OnResourceLoad(Dictionary<string, int> resList);

        public virtual void Update(float deltaTime)
        {

        }

        public abstract void OnStop();

        public abstract void OnResume();

        public virtual void Dispose()
        {

        }

    }
}
