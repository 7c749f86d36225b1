using System;
using UnityEngine;

namespace SnakeBalls
{
	/*!
	* \file BallMovementManager.cs
	* \brief Définit la classe BallMovementManager
	* \date 17 février 2015
	* 
	* Ce fichier contient la classe BallMovementManager
	*/

	/*!
	* \class BallMovementManager
	* \brief Définit le singleton managérant le mouvement des boules
	* \date 17 février 2015
	* 
	* Cette classe est un singleton qui manage le mouvement des boules
	*/
	[AddComponentMenu("SnakeBalls/BallMovementManager")]
	public class BallMovementManager : MonoBehaviour
	{

		[Serializable]
		public class SpeedByBallCountInfos
		{
			public int minSpeedBallCount;
			public int maxSpeedBallCount = 100;
		}

		[Serializable]
		public class SpeedByBallDistanceInfos
		{
			public float minSpeedDistance;
			public float maxSpeedDistance = 1000.0f;
		}
		[SerializeField]
		private bool invincible;
		public bool directMode;

		//Mode
		public EBallSpeedMode ballSpeedMode;

		//Par score/niveau
		public int verticalSpeedAccelerationStepValue = 50;	//!< Incrément en score pour accéder à un pallier de vitesse
		public int verticalSpeedAccelerationStepCount = 10;	//!< Nombre de paliers jusqu'à la vitesse maximale

		//Par distance
		public SpeedByBallCountInfos speedByBallCountInfos;
		public SpeedByBallDistanceInfos speedByBallDistanceInfos;

		//Paramètre commun
		public float verticalSpeedMax = 15;                     //!< Vitesse adance max
		public float verticalSpeed = 5;                     //!< Vitesse de déplacement de la boule dans la direction des bandes
		public float verticalSmoothTime = 0.15f;               //!< Temps (en seconde) permettant d'atteindre la vitesse voulu en avançant
		public float horizontalCentimeterToWorldUnit = 5;   //!< Le nombre d'unités correspondant à un centimètre a parcourir
		public bool normalStickControl = false;
		public bool useSwipe = false;

		public bool limitHorizontalSpeed = true;          //!< Détermine si la vitesse de déplacement latéral est limité
		public float horizontalSpeedMax = 5;               //!< Vitesse maximale de déplacement lattéral
		public float horizontalSmoothTime = 0.15f;          //!< Temps (en seconde) permettant d'atteindre la vitesse voulu en bougeant

		public float horizontalAmplitudeMax = 5.275f;                                           //!< Amplitude latérale maximale
		public float horizontalRightAmplitudeMax = 2.5f;                                           //!< Amplitude latérale maximale
		public float horizontalLeftAmplitudeMax = 2.5f;                           //!< Amplitude latérale maximale
		public float verticalToHorizontalTreshold = 20;            //!< Différentielle de vitesse à laquelle la restitution de la vitesse latérale s'effectue
		public float verticalToHorizontalWeight = 1;                                     //!< Poids de la méthode ToHorizontalSpeed
		public bool maxSpeedRectification = true;                         //!< Booléen définissant s'il faut ralenir en fonction d'une trop grande vitesse
		public float normalStickHorizontalSpeed = 5;                       //!< Vitesse relative latérale
		public float normalStickHorizontalAmplitudeInCentimeter = 3;                    //!< Maximum de l'amplitude autorisé en normalstick en centimètres

		private bool wasHittingLastFrame = true;
		private bool isHitting = true;

		public float swipeVelocityMax = 5;                            //!< Valeur maximale pour le facteur de vitesse entrainé par un swipe

		public AnimationCurve delayBetweenHitByHitCountCurve = AnimationCurve.Linear(0, 0, 1, 1);
		private float currentDelayBetweenHits;
		public float minBlockHitAnimationSpeed = 1.0f;
		private float currentBlockAnimationSpeed;
		private float remainingTimeBeforeCanHitAgain;

		private Block currentHitBlock;
		private int currentBlockHitCount;
		public bool disableGameOverAtDeath;

		private float currentMinSpeedForHit = 0.0f;

		private static BallMovementManager instance;        //!< Instance du singleton

		private int scoreWithoutFury = 0;

		/*!
		* \fn Instance
		* \brief Retourne l'instance du singleton
		* \return La référence de l'instance
		*/
		public static BallMovementManager Instance
		{
			get { return instance; }
		}

		public bool Invincible
		{
			get { return invincible || FuryManager.Instance.FuryInProgress; }
			set { invincible = value; }
		}

		public float VerticalSpeed
		{
			get
			{
				float baseSpeed = ComputeCurrentBaseSpeed();

				if (FuryManager.Instance.FuryInProgress)
				{
					baseSpeed *= FuryManager.Instance.furySpeedMultiplicator;
				}

				Ball ball = BallManager.Instance.MainBall;
				Block block = CurrentHitBlock;

				if (wasHittingLastFrame && currentDelayBetweenHits > 0.0f && ball != null && block != null)
				{
					Vector3 pos = block.transform.position;
					float blockY = pos.y;
					float snakeHeight = ball.transform.position.y + ball.Radius;

					float distanceToBlock = blockY - snakeHeight;
					if (distanceToBlock > 0.0f)
					{
						currentMinSpeedForHit = distanceToBlock / currentDelayBetweenHits;
					}

					baseSpeed = Mathf.Max(currentMinSpeedForHit, baseSpeed);
				}
				return baseSpeed;
			}
		}

		public float BlockHitAnimationSpeed
		{
			get { return delayBetweenHitByHitCountCurve.keys[0].value / currentDelayBetweenHits; }
		}

		public float VerticalSmoothTime
		{
			get { return verticalSmoothTime; }
		}
		public float HorizontalCentimeterToWorldUnit
		{
			get { return horizontalCentimeterToWorldUnit; }
		}

		public float HorizontalSpeedMax
		{
			get { return horizontalSpeedMax; }
		}
		public float HorizontalSmoothTime
		{
			get { return horizontalSmoothTime; }
		}

		public float HorizontalAmplitudeMax
		{
			get { return horizontalAmplitudeMax; }
		}

		/*!
		* \fn CanHit
		* \brief Retourne s'il est possible de toucher un block actuellement
		* \return Retourne s'il est possible de toucher un block actuellement
		*/
		public bool CanHit
		{
			get { return !isHitting; }
		}

		private Block CurrentHitBlock
		{
			get
			{
				// When the current hit block has just been destroyed, we immediatelly ban any access to it
				if (currentHitBlock != null && currentHitBlock.PoolInstanceIsDestroyed)
				{
					return null;
				}
				return currentHitBlock;
			}

			set
			{
				if (currentHitBlock != value)
				{
					if (currentHitBlock != null)
					{
						currentHitBlock.onDestroyPoolInstance -= OnDestroyCurrentHitBlock;
					}

					currentHitBlock = value;

					if (currentHitBlock != null)
					{
						currentHitBlock.onDestroyPoolInstance += OnDestroyCurrentHitBlock;
					}
				}
			}
		}

		public void NotifyBallHitBlock(Block block)
		{
			isHitting = true;
			if (CurrentHitBlock != block)
			{
				CurrentHitBlock = block;
				currentBlockHitCount = 0;
			}

			++currentBlockHitCount;

			UpdateDelayBetweenHits();

			remainingTimeBeforeCanHitAgain = currentDelayBetweenHits;
		}

		private void UpdateDelayBetweenHits()
		{
			currentDelayBetweenHits = delayBetweenHitByHitCountCurve.Evaluate(currentBlockHitCount);
		}

		#region Debug

		/*!
		* \fn GetInitialSpeed()
		* \brief Retourne la vitesse initiale
		* \return Retourne la vitesse initiale
		*/
		public float GetInitialSpeed()
		{
			return verticalSpeed;
		}

		/*!
		* \fn SetInitialSpeed(float speed)
		* \brief Défini la vitesse initiale
		*/
		public void SetInitialSpeed(float speed)
		{
			verticalSpeed = speed;
		}

		/*!
		* \fn SetMaxSpeed(float speed)
		* \brief Défini la vitesse maximale
		* \return Vitesse maximale
		*/
		public void SetMaxSpeed(float speed)
		{
			verticalSpeedMax = speed;
		}
		/*!
		* \fn GetAccelerationStepValue()
		* \brief Retourne la valeur du palier d'accélération d ela vitesse
		* \return Retourne la valeur du palier d'accélération d ela vitesse
		*/
		public int GetAccelerationStepValue()
		{
			return verticalSpeedAccelerationStepValue;
		}

		/*!
		* \fn SetAccelerationStepValue(int stepValue)
		* \brief Défini la valeur du palier d'accélération d ela vitesse
		*/
		public void SetAccelerationStepValue(int stepValue)
		{
			verticalSpeedAccelerationStepValue = stepValue;
		}

		/*!
		* \fn GetAccelerationStepCount()
		* \brief Retourne le nombre de palier à atteindre pour arriver à la vitesse maximale
		* \return Retourne le nombre de palier à atteindre pour arriver à la vitesse maximale
		*/
		public int GetAccelerationStepCount()
		{
			return verticalSpeedAccelerationStepCount;
		}

		/*!
		* \fn SetAccelerationStepCount()
		* \brief Défini le nombre de palier à atteindre pour arriver à la vitesse maximale
		*/
		public void SetAccelerationStepCount(int stepCount)
		{
			Debug.Log("BallMovementManager : SetAccelerationStepCount : stepCount = " + stepCount);
			verticalSpeedAccelerationStepCount = stepCount;
		}

		public float GetSnakeControlSpeed()
		{
			return horizontalCentimeterToWorldUnit;
		}
		public void SetSnakeControlSpeed(float speed)
		{
			Debug.Log("BallMovementManager : SetSnakeControlSpeed : speed = " + speed);
			horizontalCentimeterToWorldUnit = speed;
		}
		#endregion
		/*!
		* \fn Awake()
		* \brief Méthode Unity de construction
		*/
		void Awake()
		{
			if (instance == null)
			{
				instance = this;

				#if UNITY_ANDROID
													if(Application.platform == RuntimePlatform.Android)
													{
														Debug.Log("Android Platform");
														horizontalCentimeterToWorldUnit = 1.7f;
														horizontalSmoothTime = 0.075f;
													}
				#endif
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}
		}

		/*!
		* \fn Start()
		* \brief Méthode Unity d'initialisation, est appelée avant le premier Update
		*/
		void Start()
		{
			scoreWithoutFury = 0;
			UpdateDelayBetweenHits();
		}

		void FixedUpdate()
		{
			if (!GameManager.isGameStart)
			{
				return;
			}

			if (isHitting)
			{
				wasHittingLastFrame = true;
				remainingTimeBeforeCanHitAgain -= Time.deltaTime;
				if (remainingTimeBeforeCanHitAgain <= 0.0f)
				{
					remainingTimeBeforeCanHitAgain = 0.0f;
					isHitting = false;
				}
			}
			else
			{
				wasHittingLastFrame = false;
			}
		}

		private void OnAddScore(int value)
		{
			if (!FuryManager.Instance.FuryInProgress)
			{
				scoreWithoutFury += value;
			}
		}

		void OnDestroyCurrentHitBlock()
		{
			if (currentHitBlock != null)
			{
				currentHitBlock.onDestroyPoolInstance -= OnDestroyCurrentHitBlock;
				currentHitBlock = null;
			}
		}

		float ComputeCurrentBaseSpeed()
		{
			switch (ballSpeedMode)
			{
				case EBallSpeedMode.ByBallCount:
					{
						return ComputeSpeed_ByBallCount();
					}
				case EBallSpeedMode.ByDistance:
					{
						return ComputeSpeed_ByDistance();
					}
				default:
					{
						return ComputeSpeed_ByScore();
					}
			}
		}

		float ComputeSpeed_ByScore()
		{
			int score = scoreWithoutFury;
			int verticalSpeedAccelerationStep = verticalSpeedAccelerationStepValue;

			//On calcule le step atteint pour cette hauteur
			int countStep = score / verticalSpeedAccelerationStep;

			//On calcule le pourcentage de vitesse atteint pour cet arrondi
			float speedLerp = (float)countStep / (float)verticalSpeedAccelerationStepCount;

			//Détermine la valeur de la vitesse finale à appliquer pour cet arrondi
			return Mathf.Lerp(verticalSpeed, verticalSpeedMax, speedLerp);
		}

		float ComputeSpeed_ByDistance()
		{
			float distance = BallSnake.Instance.DistanceTraveled;
			float speedCoeff = Mathf.Clamp01(Mathf.InverseLerp(speedByBallDistanceInfos.minSpeedDistance, speedByBallDistanceInfos.maxSpeedDistance, distance));
			return Mathf.Lerp(verticalSpeed, verticalSpeedMax, speedCoeff);
		}

		float ComputeSpeed_ByBallCount()
		{
			int ballCount = BallSnake.Instance.BallCount;
			float speedCoeff = Mathf.Clamp01(Mathf.InverseLerp(speedByBallCountInfos.minSpeedBallCount, speedByBallCountInfos.maxSpeedBallCount, ballCount));
			return Mathf.Lerp(verticalSpeed, verticalSpeedMax, speedCoeff);
		}
	}
}
