/*
 * Keeps a pool of Block objects behind a scene-wide singleton. Awake keeps the first instance and
 * destroys any later one, CreateBlock takes a block from the pool and parents it under blocksRoot
 * without moving it, and OnDestroy clears the static reference.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BlockFactory")]
	public class BlockFactory : UniPool.Pool<Block>
	{
		public Transform blocksRoot;
		
		private static BlockFactory instance;
		public static BlockFactory Instance
		{
			get { return instance; }
		}

		public Block CreateBlock()
		{
			Block block = CreatePoolInstance();
			block.transform.SetParent(blocksRoot, false);
			return block;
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
