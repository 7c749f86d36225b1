/*
 * Pools BlockFxHitting hit effects behind a scene-wide singleton; Block_Collider takes one from
 * here on every third hit of a fury block. Awake keeps the first instance and destroys any
 * duplicate, and CreateBlockFx parents each effect under blockFxsRoot.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BlockFxFactory1")]
	public class BlockFxFactory1 : UniPool.Pool<BlockFxHitting>
	{
		public BlockFxHitting blockFxModel;
		public Transform blockFxsRoot;

		private static BlockFxFactory1 instance;
		public static BlockFxFactory1 Instance
		{
			get { return instance; }
		}

		public BlockFxHitting CreateBlockFx()
		{
			BlockFxHitting blockFx = CreatePoolInstance();
			blockFx.transform.SetParent(blockFxsRoot, false);
			return blockFx;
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
