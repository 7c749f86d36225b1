using UnityEngine;
using UnityEngine.UI;

using Scripts.Utils;
using Scripts.Core.Message;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/Block_Collider")]
	public class Block_Collider : MonoBehaviour
	{
		// Fix block flaw
		public static Vector3 fxOffset = new Vector3(0f,0f,0.5f);
		

		public Block block;
		
		private int hitCount = 0;
		private Vector3 normal;
		/// <summary>
		/// Both enter and stay route here, so a ball resting against a block can hit it on several
		/// frames; CanHit is what limits this.
		/// </summary>
		void OnCollisionEnter(Collision collision) {
			UpdateCollision(collision);
		}

		void Awake()
		{
		}
		void Start()
		{

		}

		void OnCollisionStay(Collision collision) {
			UpdateCollision(collision);
		}

		float MyABS(float n)
		{
			return (n > 0) ? n : -n;
		}

		/// <summary>
		/// The first contact normal decides everything. A hit counts only when the normal points
		/// along +z and its z part outweighs x; side contacts are ignored.
		/// </summary>
		void UpdateCollision(Collision collision)
		{
			normal = collision.contacts[0].normal;

			// make sure that the collision occurs from above
			if ((normal.z <= 0) || (MyABS(normal.x) >= MyABS(normal.z)))
			{
				return;
			}

			var ball = BallSnake.Instance.MainBall;

			// check if we can hit the block (avoids multiple hits from same ball)
			if (!ball.CanHit)
			{
				return;
			}

			BallMovementManager.Instance.NotifyBallHitBlock(block);

			var destroy = BrokenCube();
			
			if (destroy)
			{
				ball.Hit(block, false);
			}
		}

		/// <summary>
		/// Same as the collision overload, except that in direct mode a block that was not
		/// decremented hits the ball once per remaining count.
		/// </summary>
		public void UpdateCollision(Vector3 collisionNormal)
		{
			normal = collisionNormal;

			// make sure that the collision occurs from above
			if ((normal.z <= 0) || (MyABS(normal.x) >= MyABS(normal.z)))
			{
				return;
			}

			var ball = BallSnake.Instance.MainBall;

			// check if we can hit the block (avoids multiple hits from same ball)
			if (!ball.CanHit)
			{
				return;
			}

			BallMovementManager.Instance.NotifyBallHitBlock(block);

			var destroy = BrokenCube();

			if (destroy)
			{
				ball.Hit(block, false);
			}
			else if (BallMovementManager.Instance.directMode) // Direct mode
			{
				TextMesh text = block.blockValue;

				// This reads the text after BrokenCube, which has already killed the block and
				// returned it to the pool.
				int count = int.Parse(text.text);

				for (int i = 0; i < count; i++)
				{
					ball.Hit(block, true);
				}
			}
		}

		/// <summary>
		/// Returns true when the block took a single-point hit, and false when invincible or direct
		/// mode destroyed it outright for its full count.
		/// </summary>
		public bool BrokenCube()
		{
			block.PlayAnim();

			TextMesh text = block.blockValue;

			// Throws if the text is not an integer, which is the case after a special type leaves
			// it as "1" and the number hidden.
			int count = int.Parse(text.text);

			if (BallMovementManager.Instance.Invincible) // Invincibility
			{
				CubeBroken();
				// Instant kill scores the whole remaining count. For example, a block showing 12
				// adds 12.
				GameManager.score += count;
				MessageHandler.Instance.notify<int>(Messages.SCORE_CHANGED, count);
				block.Kill();
				return false;
			}
			else if (BallMovementManager.Instance.directMode) // Direct mode
			{
				CubeBroken();
				GameManager.score += count;
				MessageHandler.Instance.notify<int>(Messages.SCORE_CHANGED, count);
				block.Kill();
				return false;
			}

			count --;
			//Adapet cube's material while the number of cube was modified
			if (!block.furyBlock) 
				block.SetBlockColor(count, false, block._blockType);

			//调整Cube的显示
			text.text = count.ToString();

			GameManager.score++;

			MessageHandler.Instance.notify<int>(Messages.SCORE_CHANGED, 1);

			if (count <= 0)
			{
				CubeBroken();
				block.Kill();
			}
			else
			{
				// The hit effect plays on every third hit: 0, 3, 6 and so on.
				if (hitCount % 3 == 0)
				{
					//play collision effect while the cube happen collision
					if (block.furyBlock)
					{
						var blockFx = BlockFxFactory1.Instance.CreateBlockFx();
			            blockFx.DestroySelf();
			            blockFx.transform.position = block.transform.position;
						blockFx.PlayEffect();
					}
					else
					{
						var blockFx = BlockFxFactory.Instance.CreateBlockFx();
			            blockFx.DestroySelf();
			            blockFx.transform.position = block.transform.position;
						blockFx.PlayEffect();
					}
				}

				SoundManager.GetInstance().PlayBrokenAudio();

				// The hit sound pitch index rises with consecutive hits and is capped at 10.
				SoundManager.GetInstance().PlayhitAudio((hitCount < 10) ? hitCount : 10);

				hitCount++;
			}

			return true;
		}

		/// <summary>
		/// Sends the break message, plays the break effect at this collider's position and resets
		/// the hit counter for the next use of the pooled block.
		/// </summary>
		private void CubeBroken()
		{
			//Communication with view
			MessageHandler.Instance.notify(Messages.BREAKING_CUBE, block);

			//Communication with Util
			Utils.Vibrate();

			//show a special effect when the block is broken

			if (block.furyBlock)
            {
                var blockFx = BlockFxFactory3.Instance.CreateBlockFx();
                blockFx.transform.position = transform.position;
                blockFx.DestroySelf();
                blockFx.PlayEffect();
            }
            else
            {
                var blockFx = BlockFxFactory2.Instance.CreateBlockFx();
                blockFx.transform.position = transform.position;
                blockFx.DestroySelf();
                blockFx.PlayEffect();
            }

			//Communication with Audio
			SoundManager.GetInstance().PlayhitAudio((hitCount < 10) ? hitCount : 10);

			hitCount = 0;

			// reset the block, for pooling
			block.DestroyPoolInstance();

			SoundManager.GetInstance().PlayBrokenAudio();
		}
	}
}
