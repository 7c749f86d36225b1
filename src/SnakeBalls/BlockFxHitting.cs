using System.Collections;
using UniPool;
using UnityEngine;

namespace SnakeBalls
{
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/BlockFxHitting")]
	public class BlockFxHitting : PoolInstance
	{
		private ParticleSystemRenderer particleSystemRenderer;
		private string sortingLayerName_save;
		private int layer_save;

		public float LightIntensityMult = -0.5f; 
		public string skinColorName = "BlockFx"; 	// you have to use a different skin for each color, otherwise it would not work
		public float ParticleDelayTime = 1f; 			// this time is needed because of the way the sorting is script controlled

		private float curTime;

		private void OnEnable()
		{
			curTime = 0;
		}

		// better delayed destroy rather than destroying inside curves while playing, easier implementation
		public void DestroySelf()
		{
			StartCoroutine(DelayDestroy());
		}

		public void PlayEffect()
		{
		}

		/// <summary>
		/// Callers set the position after DestroySelf; this works because the wait means the
		/// release never happens in the same frame.
		/// </summary>
		IEnumerator DelayDestroy()
		{
			yield return new WaitForSeconds(1);
			DestroyPoolInstance();
			this.gameObject.SetActive (false);
		}
		
		private void OnDestroy()
		{
		}
		

		private void Update()
		{
		}
	}
}
