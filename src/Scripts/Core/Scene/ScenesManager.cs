/*
 * A lazily created singleton that keeps SceneBase objects, created by reflection from a class name
 * under GameSceneRoot, in an optional cache and on a stack whose top is the current scene.
 * ChangeScene replaces the top, PushScene stacks a new scene and stops the previous one, and the
 * pop methods exit scenes and resume the one revealed. Intialize must run before the other calls,
 * because it creates the cache and the stack and takes the cameras from GameManager. Update
 * forwards only to the top scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace Scripts.Core.Scene
{
    public class ScenesManager
    {
        private static ScenesManager _instance;

        private GameObject _uiCamera;

        private GameObject _worldCamera;

        private string _gameSceneRoot;

        private string _currentSceneName;

		/// <summary>
		/// all scene cached
		/// </summary>
        private Dictionary<string, SceneBase> _sceneCache;

		/// <summary>
		/// current scnes's game logic chain
		/// </summary>
        private Stack<SceneBase> _sceneStack;

        /// <summary>
        /// Frame number of the last PopAllScenes call; -1 never equals Time.frameCount, so the
        /// first call always runs.
        /// </summary>
        private int _popAllScenesFrame = -1;

        #region SINGLETON
        private ScenesManager()
        {
        }

        public static ScenesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ScenesManager();
                    // The setter appends a dot, so the root becomes "Scripts.Scenes." and
                    // GameHallScene resolves to Scripts.Scenes.GameHallScene.
                    _instance.GameSceneRoot = "Scripts.Scenes";
                }
                return _instance;
            }
        }
        #endregion

        public string GameSceneRoot
        {
            get { return _gameSceneRoot; }
            set
            {
                // Every assignment appends a dot, so a value that already ends in one gets two.
                _gameSceneRoot = value + ".";
            }
        }


        public Camera uiCamera
        {
            get
            {
                // Both camera properties call GetComponent on each access and need Intialize to
                // have set the GameObjects.
                return _uiCamera.GetComponent<Camera>();
            }
        }

        public Camera worldCamera
        {
            get
            {
                return _worldCamera.GetComponent<Camera>();
            }
        }

        public void Intialize()
        {
            _sceneCache = new Dictionary<string, SceneBase>();
            _sceneStack = new Stack<SceneBase>();
            _uiCamera = GameManager.GetInstance().CanvasCamera.gameObject;
            _worldCamera = GameManager.GetInstance().mainCamera;
        }

        /// <summary>
        /// Preloads the scene.
        /// </summary>
        /// <param name='name'>
        /// GameScene Name E.g. : "GameHallScene".
        /// </param>
        public void CacheScene (string name)
        {
            if (_sceneCache.ContainsKey(name))
            {
                // A second cache of the same name throws instead of replacing, so GetScene keeps
                // returning the instance already cached.
                throw new Exception("game scene:" + name + " is already exsit");
            }
            SceneBase _scene = CreateScene(name);
            _sceneCache[name] = _scene;
        }

        private SceneBase CreateScene(string name)
        {
            string scene = GameSceneRoot + name;
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Only the executing assembly is searched, and the true argument makes the type-name
            // lookup case-insensitive.
            SceneBase _scene = assembly.CreateInstance(scene, true) as SceneBase;
            if (_scene == null)
            {
                throw new Exception("Unknown game Scene Type: " + scene);
            }


            // Intialize and OnAwake run once per created instance, before it is cached or pushed.
            _scene.Intialize();
            _scene.OnAwake();

            return _scene;
        }
        /// <summary>
        /// Uns the cache scene.
        /// </summary>
        /// <param name='name'>
        /// Name.
        /// </param>
        public void unCacheScene(string name)
        {
            // This removes the scene only from the cache; if it is still on the stack it stays
            // there and is not disposed.
            _sceneCache.Remove(name);
        }

        /// <summary>
        /// Currents the scene.
        /// </summary>
        /// <returns>
        /// The scene.
        /// </returns>
        public SceneBase CurrentScene()
        {
            return _sceneStack.Count == 0 ? null : _sceneStack.Peek();
        }

        public string CurrentSceneName
        {
            get
            {
                SceneBase baseScene = CurrentScene();
                return baseScene == null ? string.Empty : baseScene.Name();
            }
        }
        

        public bool ContainScene(string name)
        {
            // The whole stack is checked, not only the top.
            foreach (SceneBase item in _sceneStack)
            {
                if (item.isScene(name))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// get the specified game scene
        /// </summary>
        /// <param name="name">Name.</param>
        public SceneBase GetScene(string name)
        {
            if (_sceneCache.ContainsKey(name))
            {
                return _sceneCache[name];
            }
            // An uncached name gives a new instance on every call, so two ChangeScene calls to it
            // build two different objects.
            return CreateScene(name);
            
        }


        public void ChangeScene(string name, Dictionary<string, int> preloadResList = null, int loadingType = 0, bool isFreeRes=true)
        {
            SceneBase _lastScene = CurrentScene();
            // The new scene is created before the old one exits, so a bad name throws with the
            // stack unchanged.
            SceneBase _newScene = GetScene(name);

            if (_lastScene != null)
            {
                // Dialogs are removed first, then OnExit runs, then the pop, so the previous scene
                // is replaced rather than kept under the new one.
                _lastScene.RemoveDialogs();
                _lastScene.OnExit();
                _sceneStack.Pop();
            }
            _sceneStack.Push(_newScene);
            _currentSceneName = name;

            _newScene.OnEnter();
        }

        /// <summary>
        /// Changes the scene With effect.
        /// </summary>
        public void ChangeSceneWithEffect(string name, int effectType)
        {

        }

        /// <summary>
        /// Waits the scene res load.
        /// </summary>
        /// <param name='objs'>
        /// Objectss.
        /// </param>
        public void WaitSceneResLoad(params object[] objs)
        {
            // The name is read from objs[0], and a second argument is required but not read; with
            // fewer than two arguments the method does nothing.
            if (objs.Length < 2)
            {
                return;
            }
            //declear arguments
            string name = (string)objs[0];

            //go to the next Scene
            SceneBase _newScene = GetScene(name);

            // Unlike ChangeScene, this enters the scene without touching the stack, and an OnEnter
            // error is logged rather than thrown.
            try
            {
                _newScene.OnEnter();
            }
            catch (Exception ex)
            {
                Debug.Log("Change game scene error onEnter" + ex.Message);
            }
        }



        /// <summary>
        /// Pushs the scene to stack.
        /// </summary>
        /// <param name='name'>
        /// Name.
        /// </param>
        public void PushScene(string name)
        {
            SceneBase _lastScene = CurrentScene();
            SceneBase _newScene = GetScene(name);

            if (_lastScene != null)
            {
                // Only a cached scene can match here, since GetScene gives an uncached name a
                // fresh instance each time.
                if (_lastScene == _newScene)
                {
                    throw new Exception("push to a same game scene: " + name);
                }
                // The old scene gets OnStop rather than OnExit, and PopScene later gives it
                // OnResume.
                _lastScene.OnStop();
            }
            _sceneStack.Push(_newScene);
            _currentSceneName = name;
            // The push is already done when OnEnter runs, so a failure is logged and the new scene
            // stays on top.
            try
            {
                _newScene.OnEnter();
            }
            catch (Exception ex)
            {
                Debug.LogError("Push game scene error." + ex.Message);
            }
        }

        public void PopScene()
        {
            SceneBase _lastScene = CurrentScene();
            if (_lastScene == null)
            {
                throw new Exception("pop a empty stack");
            }

            // OnExit runs while the scene is still on the stack, so CurrentScene inside it still
            // returns the leaving scene.
            _lastScene.OnExit();

            _sceneStack.Pop();

            _lastScene = CurrentScene();
            if (_lastScene != null)
                _lastScene.OnResume();
        }

        public void PopToScene (string name)
        {
            PopToScene(name, true);
        }

        /// <summary>
        /// Exits and pops scenes above the first match; for stack A, B, C with C on top, name A
        /// exits C and B and then resumes A. OnResume runs only if something was popped and resume
        /// is set, and a name not on the stack empties it.
        /// </summary>
        private void PopToScene(string name, bool resume)
        {
            int level = _sceneStack.Count;

            while (_sceneStack.Count > 0)
            {
                SceneBase _curScene = _sceneStack.Peek();
                if (_curScene.isScene(name))
                {
                    if (level != _sceneStack.Count && resume)
                    {
                        _curScene.OnResume();
                    }
                    break;
                }
                else
                {
                    _curScene.OnExit();
                    _sceneStack.Pop();
                }
            }
        }

        public void PopAllScenes()
        {
            // Calls after the first within the same frame are ignored.
            if (_popAllScenesFrame == Time.frameCount)
            {
                return;
            }
            _popAllScenesFrame = Time.frameCount;
 
            // The null check lets this run before Intialize without throwing.
            while (_sceneStack != null && _sceneStack.Count > 0)
            {
                SceneBase _popScene = _sceneStack.Peek();
                _popScene.OnExit();
                _sceneStack.Pop();
            }
        }

        public void Update(float deltaTime)
        {
            SceneBase _curScene = CurrentScene();
            if (_curScene != null)
            {
                _curScene.Update(deltaTime);
            }
        }

        public void Dispose()
        {
            // Only scenes on the stack are disposed; cached scenes not on the stack are dropped
            // without Dispose, and none get OnExit.
            foreach (SceneBase item in _sceneStack)
            {
                item.Dispose();
            }
            _sceneCache.Clear();
            _sceneStack.Clear();
        }
    }
}
