using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallManager")]
	public class BallManager : MonoBehaviour
	{
		/// <summary>
		/// Cached head ball. Read it through MainBall so that a ball already returned to its pool
		/// is never handed out.
		/// </summary>
		private Ball mainBall;        //!< Ball récupérée par l'utilisateur et faisant l'interface avec le monde extérieur

		/// <summary>
		/// Set by the first instance to wake. Any later instance destroys its own object.
		/// </summary>
		private static BallManager instance;    //!< Instance du singleton

		/*!
		* \fn Instance
		* \brief Retourne l'instance du singleton
		* \return La référence de l'instance
		*/
		public static BallManager Instance
		{
			get { return instance; }
		}

		public Ball MainBall
		{
			get
			{
				// When the mainBall has just been destroyed, we immediatelly ban any access to it
				if (mainBall != null && mainBall.PoolInstanceIsDestroyed)
				{
					return null;
				}
				return mainBall;
			}
		}

		/*!
		* \fn SetMainBall(Ball ball)
		* \brief Défini la boule principale (interface wolrd)
		*/
		public void SetMainBall(Ball ball)
		{
			// Assigning the same ball again is skipped, so the destroy handler is never subscribed
			// twice.
			if (ball != mainBall)
			{
				if (mainBall != null)
				{
					// Unsubscribe from the old ball. Otherwise its later destruction would clear
					// the new main ball.
					mainBall.onDestroyPoolInstance -= OnDestroyMainBall;
				}

				mainBall = ball;

				if (mainBall != null)
				{
					mainBall.onDestroyPoolInstance += OnDestroyMainBall;
				}
			}
		}

		/*!
		* \fn void Awake()
		* \brief Méthode Unity de construction
		*/
		void Awake()
		{
			// Only the first instance is kept. A duplicate logs a warning and destroys its whole
			// game object.
			if (instance == null) {
				instance = this;
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}
		}

		/*!
		* \fn void OnDestroy()
		* \brief Méthode Unity de destruction
		*/
		void OnDestroy() {
			// Only the registered instance clears the static field. A destroyed duplicate leaves
			// it untouched.
			if (instance == this) {
				instance = null;
			}
		}

		void OnDestroyMainBall()
		{
			// Drops the reference and the subscription together, so the pooled ball can be reused
			// without calling back here.
			if (mainBall != null)
			{
				mainBall.onDestroyPoolInstance -= OnDestroyMainBall;
				mainBall = null;
			}
		}
	}
}
