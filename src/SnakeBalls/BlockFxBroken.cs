using System.Collections;
using UniPool;
using UnityEngine;

namespace SnakeBalls
{
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/BlockFx")]
	public class BlockFxBroken : PoolInstance
	{
		private ParticleSystemRenderer particleSystemRenderer;
		private string sortingLayerName_save;
		private int layer_save;

		public float LightIntensityMult = -0.5f; 
		public string skinColorName = "BlockFx"; 	// you have to use a different skin for each color, otherwise it would not work
		public float ParticleDelayTime = 1f; 			// this time is needed because of the way the sorting is script controlled

		private float curTime;
		private float intensity_save;

		private void Awake()
		{
			// The light's own intensity, given back each time the pooled effect is reused.
			if (GetComponent<Light>())
			{
				intensity_save = GetComponent<Light>().intensity;
			}
		}

		private void OnEnable()
		{
			curTime = 0;
			if (GetComponent<Light>())
			{
				GetComponent<Light>().intensity = intensity_save;
			}
		}

		public void PlayEffect()
		{
		}

		// better delayed destroy rather than destroying inside curves while playing, easier implementation
		public void DestroySelf()
		{
			StartCoroutine(DelayDestroy());
		}

		/// <summary>
		/// The coroutine runs only while the object is active. The object is deactivated after
		/// being returned to its pool.
		/// </summary>
		IEnumerator DelayDestroy()
		{
			yield return new WaitForSeconds(1);
			DestroyPoolInstance();
			this.gameObject.SetActive (false);
		}
		
		private void Update()
		{
			// The light fades by LightIntensityMult per second; with -0.5 a light of 1 is dark
			// after 2 seconds.
			if (gameObject.GetComponent<Light>())
			{
				GetComponent<Light>().intensity += LightIntensityMult * Time.deltaTime;
			}
		}
	}
}
