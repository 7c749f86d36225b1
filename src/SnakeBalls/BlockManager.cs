/*
 * Holds a scene-wide list of registered blocks and passes block hits on to the static onBlockHit
 * callback. Register appends without checking, so a block registered twice is listed twice, and
 * Unregister removes only the first match. NotifyBlockHit calls a callback that takes no argument,
 * so listeners are not told which block was hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Scripts.Core.Message;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BlockManager")]
	public class BlockManager : MonoBehaviour
	{
		public static Action onBlockHit;
		
		private static BlockManager instance;
		private List<Block> blocks = new List<Block>();

		public static BlockManager Instance
		{
			get { return instance; }
		}
		
		public List<Block> Blocks
		{
			get { return blocks; }
		}

		public void Register(Block block)
		{
			blocks.Add(block);
		}

		public void Unregister(Block block)
		{
			blocks.Remove(block);
		}

		public void NotifyBlockHit(Block block)
		{
			if (onBlockHit != null)
			{
				onBlockHit();
			}
		}

		private void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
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
