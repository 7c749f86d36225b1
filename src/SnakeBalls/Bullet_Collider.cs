/*
 * Trigger on a bullet: any contact sends the bullet back to the pool, and if the other collider
 * belongs to a block, that block first takes one hit through BrokenCube.
 */
using UnityEngine;

using Scripts.Utils;
using Scripts.Core.Message;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/Bullet_Collider")]
	public class Bullet_Collider : MonoBehaviour
	{
		public BulletItem ballItem;
		void OnTriggerEnter(Collider other)
		{

			if (other.GetComponentInParent<Block_Collider>() != null)
			{
				other.GetComponentInParent<Block_Collider>().BrokenCube();
			}
			ballItem.isAlive = false;
			ballItem.DestroyPoolInstance();
		}
	}
}
