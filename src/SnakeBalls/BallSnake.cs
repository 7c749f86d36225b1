using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Core.Message;

namespace SnakeBalls
{
	/*!
	* \file BallSnake.cs
	* \brief Définit la classe BallSnake
	*/

	/*!
	* \class BallSnake
	* \brief Définit le singleton managérant la liste des boules appartenant à l'entité du joueur
	* \date 13 mai 2015
	*/
	[AddComponentMenu("SnakeBalls/BallSnake")]
	public class BallSnake : MonoBehaviour
	{
		/// <summary>
		/// Raised after every change in length, before the head label and skins are refreshed.
		/// </summary>
		public static System.Action onSnakeLengthChange;

		public ESnakeOrientationMode snakeOrientationMode;
		public float trailResolution = 0.1f;
		/// <summary>
		/// Distance measured along the trail between consecutive ball centres, before spacingScale
		/// is applied.
		/// </summary>
		public float spacing = 0.25f; /* Spacing between balls*/ // 0.25 for tests (usually 1.48)
		public float spacingScale = 1.0f;
		public float headDirectionSmoothTime = 0.05f;

		public Block deathBlock;
		public bool useSmoothForHeadDirection;
		[SerializeField]
		private int startBallCount = 5;					//!< Nombre de boules au démarage (quand on appelle ClearBalls et CreateBalls)

		private float preHeadPosition;

		/// <summary>
		/// Trail of head positions, newest at index 0. It always holds at least two entries once a
		/// snake is launched.
		/// </summary>
		private List<Vector3> points = new List<Vector3>();				//!< La position de tous les points dans la trainée
		/// <summary>
		/// Index 0 is the head and main ball. The others follow along the trail in order.
		/// </summary>
		private List<Ball> balls = new List<Ball>();					//!< Tableau référencant toutes les boules en jeu
		private Vector3 deathPosition;
		private Ball mainBall;        //!< Ball récupérée par l'utilisateur et faisant l'interface avec le monde extérieur

		private static BallSnake instance;    //!< Instance du singleton

		private float currentHeadAngleVelocity;

		public Transform StartPos;//球蛇准备位置

		private bool _isMagnetic = false;
		public bool IsMagnetic
		{
			get
			{
				return _isMagnetic;
			}
			set
			{
				_isMagnetic = value;
			}
		}
		/*!
		* \fn Instance()
		* \brief Retourne l'instance du singleton
		* \return La référence de l'instance
		*/
		public static BallSnake Instance
		{
			get { return instance; }
		}

		/*!
		* \fn Balls()
		* \brief Retourne la liste des boules du joueur
		* \return La référence de la liste des boules du joueur
		*/
		public List<Ball> Balls
		{
			get { return balls; }
		}

		/*!
		* \fn BallCount
		* \brief Retourne le nombre de boules actuellement possédées
		* \return Le nombre de boules actuellement possédées
		*/
		public int BallCount
		{
			get { return balls.Count; }
		}

		/*!
		* \fn MainBall()
		* \brief Retourne la boule principale du sanke
		* \return Retourne la boule principale du sanke
		*/
		public Ball MainBall
		{
			get { return mainBall; }
		}

		/*!
		* \fn StartBallCount
		* \brief Retourne le nombre de boules au démarage
		* \return Retourne le nombre de boules au démarage
		*/
		public int StartBallCount
		{
			get { return startBallCount; }
			set { startBallCount = value; }
		}

		const string SNAKEHEADNUM_PREFAB_PATH = "Prefab/SnakeHeadText2";  //蛇头数量的Prefab路径  GameObject    
		GameObject textUI;  //显示蛇头 长度的 3Dtext文本

		TextMesh HeadText;
		const string SNAKEFURYFIRE_PREFAB_PATH = "Prefab/FireballMissileBlue";//狂暴发射子弹的prefab
		public GameObject furySnakeParticle;//蛇在Fury的特效

		public float TopY
		{
			// Reads the mainBall field directly, so it needs a launched snake.
			get { return mainBall.transform.position.y + mainBall.Radius; }
		}

		public float DistanceTraveled
		{
			// Forward progress is the head's world z. It feeds the speed mode that is based on
			// distance.
			get { return MainBall.transform.position.z; }
		}

		float Spacing
		{
			get { return spacing * spacingScale; }
		}

		/*!
		* \fn Give(int ballValue)
		* \brief Donne des boules
		* \param[in] ballValue Le nombre de boules à donner
		*/
		public void Give(int ballValue)
		{
			CreateBalls(ballValue);

			OnSnakeLengthChange();
		}

		void OnDestroy()
		{
		}

		/*!
		* \fn CanHit(Ball ball)
		* \brief Retourne si la boule passée en paramètre est apte à entrer en collision
		* \return Retourne si la boule passée en paramètre est apte à entrer en collision
		*/
		public bool CanHit(Ball ball)
		{
			if (ball != mainBall)
			{
				return false;
			}

			return true;
		}

		/*!
		* \fn Hit(Ball ball)
		* \brief Méthode appelée lorsque la boule passée en paramètre est entrée en collision
		* \param[in] ball La boule entrée en collision
		*/
		public bool Hit(Ball ball, Block block, bool continueHit = false)
		{
			// Only the head may take a hit unless continueHit forces it. An empty snake never
			// takes one.
			if (!CanHit(ball) && !continueHit || balls.Count == 0)
				return false;

			// Brings the trail up to date with the head's current position before the head is
			// removed.
			UpdateSnake();

			Vector3 prePosition = Vector3.zero;

			if (balls.Count > 0)
			{
				prePosition = balls[0].movementController.Position_Visual;
				// The head is the ball consumed by a hit, whatever ball was passed in.
				ball = balls[0];
				balls.RemoveAt(0);
			}
			// The last ball was lost. The death point and block are stored so OnContinue can
			// relaunch there and remove the block.
			if (balls.Count <= 0)
			{//Die
				deathPosition = prePosition;
				deathBlock = block;
				SoundManager.GetInstance().StopBgmAudio();
				SoundManager.GetInstance().PlayDeathAudio();
				StopFire();
				MessageHandler.Instance.notify<Block>(Messages.SNAKE_DIE, block);
				WindowManager.Instance.ShowGameRebornUI();
			}
			else
			{
				Vector3 newPosition = balls[0].movementController.Position_Visual;
				var dir = (prePosition - newPosition).normalized;

				// Find the last trail point still ahead of the new head along the old head
				// direction. Points ahead of it are dropped so the trail starts at the new head.
				int i = 0;
				for (int k = 0; k < points.Count; ++k)
				{
					if (Vector3.Dot(newPosition - points[k], dir) >= 0)
						break;
					i = k;
				}

				points.RemoveRange(0, i);

				// Keeps the old head's lateral position, so the snake does not jump sideways.
				newPosition.x = prePosition.x;

				balls[0].movementController.Position_Physical = newPosition;
				points[0] = newPosition;

				SetMainBall();
				UpdateSnake();
			}
			OnSnakeLengthChange();			
			// The consumed ball goes back to the pool last, after the length change has been
			// reported.
			ball.DestroyPoolInstance();
			return true;
		}

		void Start() {
			InitSnakeFuryFire();	//发射道具初始化
		}

		IEnumerator Fire()
		{
			while (true)
			{
				Instance.CreateBullet(1);
				yield return new WaitForSeconds(0.2f);
			}
		}

		public void StartGame(Vector3 pos)
		{
			// A zero vector means no position was given, so the snake starts at StartPos.
			if (pos == Vector3.zero)
			{
				LaunchSnake(StartPos.position);
			}
			else
			{
				LaunchSnake(pos);
			}
		}

		/*!
		* \fn Awake()
		* \brief Méthode Unity de construction
		*/
		void Awake()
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

		void LateUpdate()
		{
			if (GameManager.isGameStart)
				UpdateSnake();
		}

		public void UpdateSnake()
		{
			if (points.Count <= 0)
				return;

			points[0] = mainBall.movementController.Position_Visual;

			// Compress points into a line.
			if (points.Count == 1)
			{
				// A second point is needed so there is always at least one segment for placing
				// balls.
				points.Add(points[0]);
			}
			else if ((points[0] - points[1]).sqrMagnitude >= trailResolution * trailResolution)
			{
				// A new trail point is recorded only after the head has moved at least
				// trailResolution. Between those moves only points[0] follows the head.
				points.Insert(1, points[0]);
			}

			if (snakeOrientationMode == ESnakeOrientationMode.AlwaysUp)
			{
				transform.up = Vector3.up;
			}
			else
			{
				var velocity = mainBall.movementController.characterController.velocity;
				velocity.z = mainBall.movementController.VerticalVelocity;
				velocity.y = 0;

				Vector3 dir = velocity != Vector3.zero ? velocity : Vector3.forward ;

				if (useSmoothForHeadDirection)
				{
					float angle2D = UniUtilities.Angle2DUtility.Angle(mainBall.transform.forward);
					float angle2DTarget = UniUtilities.Angle2DUtility.Angle(dir);
					angle2D = Mathf.SmoothDampAngle(angle2D, angle2DTarget, ref currentHeadAngleVelocity, headDirectionSmoothTime);
					mainBall.transform.forward = UniUtilities.Angle2DUtility.VectorFromAngle(angle2D);
				}
				else
				{
					mainBall.transform.up = dir;
				}
			}

			// Ball 0 sits at the head. Balls from 1 on are placed every Spacing along the trail,
			// starting from the newest point.
			int i = 1;
			float s = Spacing;
			// r is the distance still to cover before the next ball. It carries across segments.
			float r = s;
			int j = 0;
			for (; j < points.Count - 1; j++)
			{
				if (i >= balls.Count)
					break;

				// Current A->B segment
				var a = points[j];
				var b = points[j + 1];
				var unit = (b - a).normalized;
				float magnitude = (b - a).magnitude;

				if (magnitude > 0)
				{
					Vector3 position = a;

					// For example, with Spacing 0.25 and a segment of 0.6, two balls are placed at
					// 0.25 and 0.5. Then r becomes 0.25 - 0.1 = 0.15 into the next segment.
					while (r <= magnitude && i < balls.Count)
					{
						position += unit * r;
						magnitude -= r;

						var ball = balls[i];
						ball.transform.position = position;

						Vector3 dir = Vector3.zero;
						if (snakeOrientationMode == ESnakeOrientationMode.AlwaysUp)
						{
							dir = Vector3.up;
						}
						else
						{
							// Orient balls
							Ball prevBall = balls[i - 1];
							Ball nextBall = null;
							switch (snakeOrientationMode)
							{
								case ESnakeOrientationMode.LookNextBall:
									nextBall = ball;
									break;
								case ESnakeOrientationMode.FollowTangent:
									nextBall = i > balls.Count - 2 ? ball : balls[i + 1];
									break;
							}

							Vector3 prevDir = prevBall.transform.position - nextBall.transform.position;
							dir = prevDir != Vector3.zero ? prevDir : Vector3.up;
						}
						ball.transform.up = dir;

						++i;
						r = s;
					}

					// Next ball needs to fill the gap!
					r -= magnitude;
				}
			}

			// Remaining balls will take the last position
			var last = points[points.Count - 1];
			// Balls beyond the recorded trail stack on its oldest point, for example right after
			// spawning.
			for (int endL = balls.Count; i < endL; ++i)
			{
				balls[i].transform.position = last;
			}

			// Remove obsolete points
			++j;
			if (j < points.Count)
				points.RemoveRange(j, points.Count - j);
		}

		public void LaunchSnake(Vector3 position)
		{
			// The trail is rebuilt from scratch. CreateBalls also clears and re-creates the balls.
			points.Clear();

			CreateBalls();
			InitSnakeHeadUIText();	//设置蛇头文本UI
			InitSnakeFuryFire();	//发射道具初始化

			SetMainBall();
			mainBall.movementController.Position_Physical = position;

			// Two identical points form the minimum trail that UpdateSnake needs.
			points.Add(mainBall.movementController.Position_Visual);
			points.Add(points[0]);

			currentHeadAngleVelocity = 0;

			Scripts.Core.Message.MessageHandler.Instance.notify(Scripts.Core.Message.Messages.CREATE_SNAKE);

			// Firing starts after a delay of one second, and only in review mode. It is stopped
			// first so it never runs twice.
			DelayToInvoke.GetInstance().DelayToCall(delegate {
				if (GameManager.GetInstance() && GameManager.GetInstance().InReview)
				{
					StopCoroutine("Fire");
					StartCoroutine("Fire");
				}
			}, 1f);
		}

		/// <summary>
		/// 初始化显示蛇头长度的文本UI
		/// </summary>
		private void InitSnakeHeadUIText()
		{
			// The label is built once and reused across launches. Only its visibility and text are
			// refreshed.
			if (textUI == null)
			{
				textUI = new GameObject();

				GameObject tempGo = Instantiate(Resources.Load(SNAKEHEADNUM_PREFAB_PATH) as GameObject,
					Vector3.zero,
					Quaternion.identity);
				tempGo.transform.SetParent(textUI.transform);

				HeadText = textUI.GetComponentInChildren<TextMesh>();
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					HeadText.color = new Color(1.0f, 1f, 1f);
				}
				else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
				{
					HeadText.color = new Color(0.141f, 0.408f, 0.506f);
				}
			}

			if (GameManager.GetInstance().CurrentCameraType == CameraType.NORMAL)
			{
				textUI.gameObject.SetActive(true);
			}
			else
			{
				textUI.gameObject.SetActive(false);
			}
			// The label shows the ball count minus one, the head itself not being counted.
			HeadText.text = ((instance.BallCount) - 1).ToString();
		}

		/// <summary>
		/// 狂暴发射道具
		/// </summary>
		private void InitSnakeFuryFire()
		{
			if (furySnakeParticle == null)
			{
				furySnakeParticle = new GameObject();//狂暴发射燃烧的特效

				GameObject tempGo = Instantiate(Resources.Load(SNAKEFURYFIRE_PREFAB_PATH) as GameObject,
										new Vector3(0, 0, 0),
										Quaternion.identity);

				tempGo.transform.parent = furySnakeParticle.transform;
				furySnakeParticle.transform.localScale = new Vector3(1, 1, 1);
			}
			// The fury effect always starts hidden. It is shown elsewhere.
			furySnakeParticle.SetActive(false);
		}

		/// <summary>
		/// 把存放蛇头 文本UI和特效放进主球里
		/// </summary>
		private void SetUITextInMainBall(GameObject mainBall)
		{
			if (mainBall)
			{
				textUI.transform.parent = mainBall.transform;
				furySnakeParticle.transform.parent = mainBall.transform;
				textUI.transform.localPosition = new Vector3(0f, 0.5f, 1);
				furySnakeParticle.transform.localPosition = new Vector3(0f, 0f, 0.5f);
			}
		}

		/*!
		* \fn SetMainBall()
		* \brief Défini la boule principale (interface wolrd)
		*/
		private void SetMainBall()
		{
			// Every route that changes the head must call this, so BallManager, the label and the
			// active controller follow balls[0].
			mainBall = balls[0];             // mainBall
			if (GameManager.GetInstance().CurrentCameraType == CameraType.NORMAL)
			{
				SetUITextInMainBall(mainBall.gameObject);
			}

			BallManager.Instance.SetMainBall(mainBall);

			// Only the head is driven. Balls are created with their controller inactive.
			mainBall.movementController.Active = true;// Starting snake
		}

		/*!
		* \fn ClearBalls()
		* \brief Supprimer toutes les boules du joueur
		*/
		public void ClearBalls()
		{
			// Clears BallManager first so it holds no reference to a ball that is being pooled.
			BallManager.Instance.SetMainBall(null);
			foreach (Ball ball in balls)
			{
				ball.DestroyPoolInstance();
			}

			balls.Clear();
		}

		/*!
		* \fn CreateBalls()
		* \brief Créer le nombre de boules par défaut au démarage
		*/
		private void CreateBalls()
		{
			ClearBalls();

			CreateBalls(startBallCount);

			RefreshSnake();
		}

		/*!
		* \fn CreateBalls(int ballCount)
		* \brief Créer le nombre de boules passé en paramètre
		* \param[in] ballCount Le nombre de boules a créer
		*/
		private void CreateBalls(int ballCount)
		{
			for (int i = 0, end = ballCount; i < end; ++i)
			{
				// Each new ball gets its index in the list as its value.
				CreateBall(balls.Count);
			}
		}

		/*!
		* \fn CreateBall(int ballValue)
		* \brief Creer une nouvelle boule de la valeur passée en paramètre
		* \param[in] ballValue La valeur de la boule a créer
		*/
		private void CreateBall(int ballValue)
		{
			Ball ball = BallFactory.Instance.CreateBall();
			ball.Id = instance.BallCount;
			ball.Value = ballValue;
			ball.BallSnake = this;
			ball.movementController.Active = false;

			balls.Add(ball);
			// Placed first among its siblings.
			ball.transform.SetAsFirstSibling();
		}

		private void CreateBullet(int ballValue)
		{
			BulletItem bullet = BulletFactory.Instance.CreateBullet();
			bullet.isAlive = true;
			bullet.transform.position = instance.mainBall.transform.position;

		}
		/// <summary>
		/// 继续游戏，从复活点开始（blockSpawn），并且把死亡Block销毁（blockDestroy）
		/// </summary>
		public void OnContinue()
		{
			// Relaunches at the death point, with a full start count of balls.
			LaunchSnake(deathPosition);

			if (deathBlock != null && !deathBlock.PoolInstanceIsDestroyed)
			{
				deathBlock.Kill();
			}

			GameManager.GetInstance().IsJustReborn = false;
		}

		/// <summary>
		/// 刷新蛇球皮肤
		/// </summary>
		private void RefreshSnake()
		{
			for (int i = 0; i < Instance.Balls.Count; i++)
			{
				// Ids are reassigned after every change so each skin matches the ball's current
				// position in the chain.
				Instance.Balls[i].Id = i;
				Instance.Balls[i].ChangeSkin();
			}
		}

		/// <summary>
		/// 当蛇长度发生变化时
		/// </summary>
		void OnSnakeLengthChange()
		{
			if (onSnakeLengthChange != null)
				onSnakeLengthChange();

			HeadText.text = (instance.BallCount - 1).ToString();
			RefreshSnake();
		}

		#if UNITY_EDITOR
		// Debug keys, for the editor only.
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				Give(3);
			}

			if (Input.GetKeyDown(KeyCode.A))
			{
				mainBall.Hit(null, false);
			}

			if (Input.GetKeyDown(KeyCode.S))
			{
				GameManager.GetInstance().BombBlockTriggered();
				GameManager.GetInstance().MagnetBlockTriggered();
			}

			if (Input.GetKeyDown(KeyCode.D))
			{
				Instance.CreateBullet(1);
			}
		}
		#endif

		public void SetMagnetic(bool isMagnetic)
		{
			_isMagnetic = isMagnetic;
		}

		//狂暴停止蛇的发射子弹协议
		public void StopFire()
		{
			StopCoroutine("Fire");
		}
	}
}
