/*
 * A pooled bullet. While isAlive it flies along +z each frame, and it returns to the pool once it
 * is more than 40 units ahead of the main ball. Hit and Bullet_Collider can also release it
 * earlier.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Scripts.Core.Message;

namespace SnakeBalls
{
	[SelectionBase, ExecuteInEditMode]
	[AddComponentMenu("SnakeBalls/BulletItem")]
	public class BulletItem : SpawnItem
	{

		[SerializeField]
		private int value;

		public SphereCollider sphereCollider;
		public int Code;
		public bool isAlive;

		public int Value
		{
			get { return value; }
			set
			{
				if (this.value != value)
				{
					this.value = value;
				}
			}
		}

		public virtual void Hit()
		{
			DestroyPoolInstance();
		}

		private void OnDestroy()
		{
			
		}

		private void Update()
		{
			if (isAlive)
			{
				// Three times the snake's speed per second: 0.05 a frame at the 60 frames a second
				// GameManager sets.
				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + BallMovementManager.Instance.VerticalSpeed * 3f * Time.deltaTime); 
			}
			// Checked even when isAlive is false: with the ball at z 10, a bullet at z 50.5 is
			// released on this frame.
			if (transform.position.z - BallSnake.Instance.MainBall.transform.position.z > 40)
			{
				isAlive = false;
				DestroyPoolInstance();
			}
		}
	}
}
