/*
 * Pools BlockFxBroken break effects behind a scene-wide singleton; Block and Block_Collider take
 * one from here when a fury block breaks. Awake keeps the first instance and destroys any
 * duplicate, and CreateBlockFx parents each effect under blockFxsRoot.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BlockFxFactory3")]
	public class BlockFxFactory3 : UniPool.Pool<BlockFxBroken>
	{
		public BlockFxBroken blockFxModel;
		public Transform blockFxsRoot;

		private static BlockFxFactory3 instance;
		public static BlockFxFactory3 Instance
		{
			get { return instance; }
		}

		public BlockFxBroken CreateBlockFx()
		{
			BlockFxBroken blockFx = CreatePoolInstance();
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
