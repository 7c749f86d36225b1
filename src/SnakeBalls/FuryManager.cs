/*
 * Runs a timed fury state. StartFury counts the start, resets the timer, raises onFuryStart and
 * shows the snake's fury particles. Update then shrinks the particle lifetimes in a straight line
 * over furyDuration and calls StopFury when time is up. StopFury raises onFuryStop only if fury
 * was running, but it always hides the particles. Start caches three particle modules under
 * BallSnake's fury object, so StartFury needs Start to have run first.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// This class controls the global "fury state" of the game.
    /// </summary>
	[AddComponentMenu("SnakeBalls/FuryManager")]
    public class FuryManager : MonoBehaviour
    {
		public static Action onFuryStart;
		public static Action onFuryStop;

        public UnityEngine.Color furyColor;

        public float startFuryValueMin = 25f;
        public float startFuryValueMax = 50f;
        public float startFuryValueIncreaseStep = 5f;
        /// <summary>
        /// Seconds of fury before Update stops it, and the span over which particle lifetimes
        /// shrink to zero.
        /// </summary>
        public float furyDuration = 8f;
        public float furySpeedMultiplicator = 1.5f;
        public float furyOptionPeriod = 20f;
        public int vibrationBlockMinValue = 11;
		public bool useVibrationWhenInFury;

        /// <summary>
        /// Backing field for both InstanceFuryAvailable and the static FuryAvailable.
        /// </summary>
        public bool furyAvailable = true;

        private float elapsedFuryTime;
		
		private static FuryManager instance;
        private bool furyInProgress = false;

        private int furyCount = 0;

        public static FuryManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Grows one step per fury started and stays between min and max. With 25, 5 and 50, a
        /// furyCount of 0 gives 25, 3 gives 40, and 6 or more gives 50.
        /// </summary>
        public float StartFuryValue
        {
            get
            {
                return Mathf.Clamp(startFuryValueMin + furyCount * startFuryValueIncreaseStep, startFuryValueMin, startFuryValueMax);
            }
        }

        public bool FuryInProgress
        {
            get
            {
                return furyInProgress;
            }
        }

        public bool InstanceFuryAvailable
        {
            get
            {
                return furyAvailable;
            }
            set
            {
                furyAvailable = value;
            }
        }

        /// <summary>
        /// The getter reads false when no FuryManager exists; the setter writes straight through to
        /// the current instance.
        /// </summary>
        public static bool FuryAvailable
        {
            get 
            {
                if (instance == null)
                {
                    return false;
                }

                return instance.InstanceFuryAvailable; 
            }
            set 
            { 
                instance.InstanceFuryAvailable = value; 
            }
        }

        public void StartFury()
        {
            // Raising the count makes StartFuryValue larger for later checks.
            furyCount++;
			furyInProgress = true;
			// Calling this while fury runs restarts a full duration instead of stacking time.
			elapsedFuryTime = 0f;
			
			if (onFuryStart != null)
			{
				onFuryStart();
			}

            // Restores full lifetimes, since an earlier fury's Update may have shrunk them.
            ResetFuryParticle();

            BallSnake.Instance.furySnakeParticle.SetActive(true);
        }

        /// <summary>
        /// These values match the full-scale constants used in Update, where scale is 1.
        /// </summary>
        public void ResetFuryParticle()
        {
            partic0.startLifetime = new ParticleSystem.MinMaxCurve(0.45f, 1.35f);
            partic1.startLifetime = new ParticleSystem.MinMaxCurve(0.45f, 0.9f);
            partic2.startLifetime = 0.75f;
        }

        public void StopFury()
        {
            if (furyInProgress)
			{
				furyInProgress = false;
				if (onFuryStop != null)
				{
					onFuryStop();
				}
			}

            // Hidden whether or not fury was running, so Start can use this to hide the particles.
            BallSnake.Instance.furySnakeParticle.SetActive(false);
		}
		
		protected void Awake()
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
		
		protected void Start()
		{
			furyCount = 0;
			elapsedFuryTime = 0f;
			furyInProgress = false;

            // Expects the fury object's first child to hold at least three children, each with a
            // ParticleSystem, in the order 0, 1, 2.
            var p0 = BallSnake.Instance.furySnakeParticle.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>();
            var p1 = BallSnake.Instance.furySnakeParticle.transform.GetChild(0).GetChild(1).GetComponent<ParticleSystem>();
            var p2 = BallSnake.Instance.furySnakeParticle.transform.GetChild(0).GetChild(2).GetComponent<ParticleSystem>();
            
            // A MainModule writes through to its particle system, so storing it here lets later
            // assignments change the live particles.
            partic0 = p0.main;
            partic1 = p1.main;
            partic2 = p2.main;

            ResetFuryParticle();

            // furyInProgress is false here, so this only hides the particles and raises no
            // onFuryStop.
            StopFury();
        }

		private void Update()
		{
			if (furyInProgress)
			{
				elapsedFuryTime += Time.deltaTime;

                // Fraction of fury left: with a duration of 8 and 2 seconds gone, scale is 0.75,
                // so partic0's lifetimes become 0.3375 to 1.0125.
                var scale = (furyDuration - elapsedFuryTime) / furyDuration;

                const float minC0 = 0.45f;
                const float maxC0 = 1.35f;
                const float minC1 = 0.45f;
                const float maxC1 = 0.9f;
                const float C2 = 0.75f;

                partic0.startLifetime = new ParticleSystem.MinMaxCurve(minC0 * scale, maxC0 * scale);
                partic1.startLifetime = new ParticleSystem.MinMaxCurve(minC1 * scale, maxC1 * scale);
                partic2.startLifetime = C2 * scale;

                if (elapsedFuryTime >= furyDuration)
				{
					StopFury();
				}
			}
		}

        /// <summary>
        /// Cached in Start and written by ResetFuryParticle and Update.
        /// </summary>
        private ParticleSystem.MainModule partic0;
        private ParticleSystem.MainModule partic1;
        private ParticleSystem.MainModule partic2;
    }
}
