/*
 * Game scene known to the scene base by the name "SceneGame". Entering it shows the playing UI
 * through WindowManager and then runs InitGame.
 */
using UnityEngine;
using System.Collections.Generic;

using Scripts.Core.Scene;
using DG.Tweening;

namespace Scripts.Scenes
{
	public class SceneGame : SceneBase
	{
		public override string Name ()
		{
			return "SceneGame";
		}

		public override void OnEnter ()
		{
            // Showing the playing UI comes before InitGame, so game setup runs with that UI
            // already requested.
            WindowManager.Instance.ShowPlayingUI();
            InitGame();
		}

        void InitGame()
        {
            
        }

		public override void OnExit ()
		{
		}

		public override void OnStop ()
		{
		}

		public override void OnResume ()
		{
		}

        Camera _camera;

        public virtual void OnEnterTransitionDidFinish()
        {
        }

        public virtual void Intialize()
        {
        }

        public virtual void OnAwake()
        {
        }

        public override void OnResourceLoad(Dictionary<string, int> resList)
        {
        }
    }
}
