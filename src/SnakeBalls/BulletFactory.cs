/*
 * Keeps a pool of BulletItem objects behind a scene-wide singleton. Awake keeps the first instance
 * and destroys any later one, CreateBullet parents each bullet under ballsRoot without moving it,
 * and OnDestroy clears the static reference.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BulletFactory")]
	public class BulletFactory : UniPool.Pool<BulletItem>
	{
		public Transform ballsRoot;

		private static BulletFactory instance;
		public static BulletFactory Instance
		{
			get { return instance; }
		}

		public BulletItem CreateBullet()
		{
			BulletItem bullet = CreatePoolInstance();
			bullet.transform.SetParent(ballsRoot, false);
			return bullet;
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
