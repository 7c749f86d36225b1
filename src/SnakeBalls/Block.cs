/*
 * A pooled block that the snake's ball breaks. SetBlockColor sets its type, fury flag, counter
 * text, texture and font colour from the scene mode and a count. Kill and CubeBroken send it back
 * to the pool: Kill also raises onBlockKilled, starts fury for fury blocks, and runs magnet or
 * bomb effects through GameManager. A STARBLOCK spawns a Star that the block holds in flashBlock,
 * and the static furyExist flag follows that star. The property block made in Awake must exist
 * before SetBlockColor runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using DG.Tweening;

using Scripts.Utils;
using Scripts.Core.Message;

namespace SnakeBalls
{
	[SelectionBase, ExecuteInEditMode]
	[AddComponentMenu("SnakeBalls/Block")]
	public class Block : SpawnItem
	{
		[SerializeField]
		private int value;
		public int Code;
        /// <summary>
        /// Shared by all blocks: set true when a STARBLOCK spawns its star and set false when a
        /// fury block releases its star.
        /// </summary>
        public static bool furyExist = false;
		/// <summary>
		/// Half the collider's height, so BottomY is the block's lowest world y.
		/// </summary>
		protected override float Extent
		{
			get { return boxCollider.size.y * 0.5f; }
		}
		
		/// <summary>
		/// Static, so one subscriber hears every block's death; Kill invokes it before the block
		/// goes back to the pool.
		/// </summary>
		public static Action<Block> onBlockKilled;
		
		public Text valueTextComponent;
		public Image colorImage;
		public BoxCollider boxCollider;
		public Animator animator;

        public bool furyBlock = false;

		private int startValue;
		private bool hasBeenHit;

		public TextMesh blockValue;
		public MeshRenderer blockTextRenderer;
		public MeshRenderer blockMat;

		public GameObject topPlane;
		public GameObject Model;

		/// <summary>
		/// Star spawned by SetBlockColor for a STARBLOCK; both Kill overloads release it when
		/// furyBlock is set.
		/// </summary>
		public Star flashBlock;

		/// <summary>
		/// Chosen in SetBlockColor and read by Kill to decide on the magnet or bomb effects.
		/// </summary>
		public DATATYPE _blockType;

		private Sequence _currentSeq;
		public Sequence CurrentSeq
		{
			get
			{
				return this._currentSeq;
			}
			set
			{
				this._currentSeq = value;
			}
		}

		public int StartValue
		{
			get { return startValue; }
			set { startValue = value; }
		}

		public int Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
		
		public bool HasBeenHit
		{
			get { return hasBeenHit; }
		}

		public float BottomY
		{
			get { return transform.position.y - Extent; }
		}

        /// <summary>
        /// Start scale that PlayAnim snaps the model to before pulsing it.
        /// </summary>
        public static Vector3 bigScale = new Vector3(1f, 0.5f, 1f);

		/// <summary>
		/// Acts only on a real change, so assigning the current value does not refresh the UI text.
		/// </summary>
		private int _Value
		{
			get { return value; }
			set
			{
				if (this.value != value)
				{
					this.value = value;
					OnValueChange();
				}
			}
		}
        
	    /// <summary>
	    /// Listeners hear of the block first, then it returns to the pool, then the fury, magnet,
	    /// bomb and star steps run on the fields it still holds.
	    /// </summary>
	    public void Kill()
		{
			
			if (onBlockKilled != null)
			{
				onBlockKilled(this);
			}

			DestroyPoolInstance();

			//communicate with FuryManager to start fury sequence in that scene
            if (furyBlock && !GameManager.GetInstance().IsJustReborn)
            {
                FuryManager.Instance.StartFury();
            }

			//check if block is MAGNETBLOCK
			if (_blockType == DATATYPE.MAGNETBLOCK)
			{
				GameManager.GetInstance().MagnetBlockTriggered();
				MessageHandler.Instance.notify(Messages.MAGNET_TRIGGERED);
			}

			//check if block is BOMBBLOCK
			if (_blockType == DATATYPE.BOMBBLOCK)
			{
				GameManager.GetInstance().BombBlockTriggered();
			}

            if (furyBlock)
            {
                flashBlock.DestroyPoolInstance();
                flashBlock = null;
                furyExist = false;
            }
		}

        /// <summary>
        /// Releases only the star and the block itself, with none of the callback, fury, magnet or
        /// bomb effects of Kill().
        /// </summary>
        public void Kill(bool isReStore)
        {
            if (furyBlock)
            {
                flashBlock.DestroyPoolInstance();
                flashBlock = null;
                furyExist = false;
            }

            DestroyPoolInstance();
        }

	    public void Hit(Ball ball)
		{
		}

		/// <summary>
		/// Squash pulse: from (1, 0.5, 1) the axes tween to (1.08, 0.58, 1.08) in 0.07 s and back
		/// by a two-loop yoyo, about 0.14 s. When the Z tween is killed, the model is set to
		/// GameManager's blockScale.
		/// </summary>
		public void PlayAnim()
		{
			Model.transform.localScale = bigScale;
			
			Model.transform.DOScaleX(1.08f, 0.07f).SetLoops(2, LoopType.Yoyo);
			Model.transform.DOScaleY(0.58f, 0.07f).SetLoops(2, LoopType.Yoyo);
			Model.transform.DOScaleZ(1.08f, 0.07f).SetLoops(2, LoopType.Yoyo).OnKill(()=>{
				Model.transform.localScale = GameManager.GetInstance().blockScale;
			});
		}
		
		/// <summary>
		/// Writes only the 3D counter text; Value and the UI text are left as they were.
		/// </summary>
		public void SetValueText(int value)
		{
			blockValue.text = value.ToString();
		}

		/// <summary>
		/// Runs from the _Value setter and refreshes the UI text and image, not the 3D counter.
		/// </summary>
		private void OnValueChange()
		{
			valueTextComponent.text = value.ToString();


			colorImage.color = Color.green;
		}


		/// <summary>
		/// BLOCK and BLOCKWALL take a tier from count / 8, clamped to 0..8: a count of 7 gives tier
		/// 0, 20 gives 2, and 100 gives 8. STARBLOCK always uses tier 8, and MAGNETBLOCK and
		/// BOMBBLOCK use textures 9 and 10. Any other type only gets its scale, type and fury flag
		/// set.
		/// </summary>
		public void SetBlockColor(int count,bool isFuryBlock,DATATYPE blockType)
		{
			// A negative count maps to index 0.
			int materialIndex = Mathf.Min(Mathf.Max(0,count / 8),8);

			this._blockType = blockType;
			this.furyBlock = isFuryBlock;

			// Every type starts from blockScale, so a reused pooled block keeps no size left over
			// from earlier use.
			this.Model.transform.localScale = GameManager.GetInstance().blockScale;

			if (this._blockType == DATATYPE.BLOCK || this._blockType == DATATYPE.BLOCKWALL)
			{
				this.blockValue.gameObject.SetActive(true);
				this.blockValue.text = count.ToString();

				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
		            this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockDarkSideTex[materialIndex]);
		        }
		        else
		        {
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockLightSideTex[materialIndex]);
				}

		        // The texture only reaches the mesh once the property block is applied here.
		        this.blockMat.SetPropertyBlock(this.propertyBlock); 
				
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.blockValue.color = MaterialManager.GetInstance()._darkFontColor[materialIndex];
				}
				else
				{
					this.blockValue.color = MaterialManager.GetInstance()._lightFontColor[materialIndex];
				}
				
			}

			if(this._blockType == DATATYPE.STARBLOCK)
			{
				this.blockValue.gameObject.SetActive(true);
				this.blockValue.text = count.ToString();
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.blockValue.color = MaterialManager.GetInstance()._darkFontColor[8];
				}
				else
				{
					this.blockValue.color = MaterialManager.GetInstance()._lightFontColor[8];
				}
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockDarkSideTex[8]);
				}
				else
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockLightSideTex[8]);
				}

		        this.blockMat.SetPropertyBlock(this.propertyBlock); 

				Star star = StarFactory.Instance.CreateStar();

				star.SetPosition(this.transform);

				//flash star
				this.flashBlock = star;

				// Marks that a star now exists; it stays marked until a fury block is killed.
				furyExist = true;
			}

			if(this._blockType == DATATYPE.MAGNETBLOCK)
			{
				this.blockValue.gameObject.SetActive(false);
				// The text is hidden but set to 1, so Block_Collider, which parses this text,
				// breaks the block with a single hit.
				this.blockValue.text = "1";
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.blockValue.color = MaterialManager.GetInstance()._darkFontColor[0];
				}
				else
				{
					this.blockValue.color = MaterialManager.GetInstance()._lightFontColor[0];
				}
				
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockDarkSideTex[9]);
				}
				else
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockLightSideTex[9]);
				}

		        this.blockMat.SetPropertyBlock(this.propertyBlock);
		        
			}

			if(this._blockType == DATATYPE.BOMBBLOCK)
			{
				this.blockValue.gameObject.SetActive(false);
				this.blockValue.text = "1";
				
				this.blockValue.color = MaterialManager.GetInstance()._darkFontColor[0];
				
				if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockDarkSideTex[10]);
				}
				else
				{
					this.propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._blockLightSideTex[10]);
				}

		        this.blockMat.SetPropertyBlock(this.propertyBlock); 
				
			}
		}

		private MaterialPropertyBlock propertyBlock;
        /// <summary>
        /// Creates the property block that SetBlockColor fills, so SetBlockColor needs Awake to
        /// have run.
        /// </summary>
        private void Awake()
        {
            this.propertyBlock = new MaterialPropertyBlock();
        }
		/// <summary>
		/// Vibrates, places a pooled break effect at the block (factory 3 for fury blocks, factory
		/// 2 otherwise), plays the hit and break sounds and returns the block to the pool. Unlike
		/// Kill, it raises no callback and runs no fury, magnet or bomb effect.
		/// </summary>
		public void CubeBroken()
		{
			Utils.Vibrate();
			//show a special effect when the block is broken
			if (furyBlock)
            {
                var blockFx = BlockFxFactory3.Instance.CreateBlockFx();
                blockFx.transform.position = transform.position;
                // DestroySelf only schedules the effect's return to its pool one second later, so
                // calling it before PlayEffect still lets the effect show.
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
			
			SoundManager.GetInstance().PlayhitAudio(0);

			// reset the block, for pooling
			DestroyPoolInstance();

			SoundManager.GetInstance().PlayBrokenAudio();
		}

		
	}
}
