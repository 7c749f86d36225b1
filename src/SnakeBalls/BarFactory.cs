/*
 * Keeps a pool of Bar objects behind a scene-wide singleton. Awake registers the first instance
 * and destroys any later duplicate, CreateBar takes a bar from the pool and parents it under
 * barsRoot, and OnDestroy clears the static reference.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BarFactory")]
	public class BarFactory : UniPool.Pool<Bar>
	{
		public Transform barsRoot;
		
		private static BarFactory instance;
		public static BarFactory Instance
		{
			get { return instance; }
		}

		public Bar CreateBar()
		{
			Bar bar = CreatePoolInstance();
			bar.transform.SetParent(barsRoot, false);
			return bar;
		}

		protected override void Awake()
		{
			if (instance == null)
			{
				instance = this;
				base.Awake();
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Object.Destroy(gameObject);
			}
		}
		
		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
