using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Scripts.Core.Message;
using UnityEngine.Events;

namespace SnakeBalls
{
	/// <summary>
	/// Bar.cs.
	/// </summary>
	[ExecuteInEditMode]
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/Bar")]
	public class Bar : SpawnItem
	{
		protected override float Extent
		{
			// Half the height, so the extent is measured from the bar's centre.
			get { return Height * 0.5f; }
		}

		[SerializeField] private float height = 2.1f;    //!< Hauteur de la bande
		[SerializeField] private float width = 0.16f;     //!< Largeur de la bande

		/// <summary>
		/// Hauteur de la bande
		/// </summary>
		/// <value>Hauteur de la bande</value>
		public float Height
		{
			get { return height; }
			set
			{
				// The UI and collider are resized only when the value actually changes.
				if (height != value)
				{
					height = value;
					OnSizeChange();
				}
			}
		}

		/// <summary>
		/// Largeur de la bande
		/// </summary>
		/// <value>Largeur de la bande</value>
		public float Width
		{
			get { return width; }
			set
			{
				if (width != value)
				{
					width = value;
					OnSizeChange();
				}
			}
		}

		public RectTransform imageRectTransform;         //!< Objet de rendu de la bande
		public BoxCollider boxCollider;                 //!< Collider de la bande
		public CapsuleCollider sphereCollider;          //!< Collider de la bande
		public int Code;
		public MeshRenderer wallMat;            //音乐条矩形的材质

		MaterialPropertyBlock propertyBlock;

		void Awake()
		{
			// A property block per bar swaps the texture without creating a separate material for
			// each instance.
			propertyBlock = new MaterialPropertyBlock();
			// Listens for scene mode changes so a bar that is already visible switches texture.
			MessageHandler.Instance.addListener(Messages.SCENE_MODE_CHANGED, SceneModeChanged);
		}

		void OnDestroy() {

			MessageHandler.Instance.removeListener(Messages.SCENE_MODE_CHANGED, SceneModeChanged);

		}

		/// <summary>
		/// 当场景模式发生变化时
		/// </summary>
		/// <param name="objs"></param>
		void SceneModeChanged(params object[] objs)
		{
			if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
			{
				propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._wallDarkTex);
			}
			else
			{
				propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._wallLightTex);
			}
			wallMat.SetPropertyBlock(propertyBlock);
		}

		/// <summary>
		/// 通关重置
		/// </summary>
		public void ReStore()
		{
			DestroyPoolInstance();
		}

		/// <summary>
		/// 当物体被激活时
		/// </summary>
		public void OnEnable()
		{
			// Pooled bars can come back after a mode change, so the texture is set again on every
			// enable.
			if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
			{
				propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._wallDarkTex);
			}
			else
			{
				propertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._wallLightTex);
			}
			wallMat.SetPropertyBlock(propertyBlock);
		}

		void OnSizeChange()
		{
			Vector2 size = imageRectTransform.sizeDelta;
			// Dividing by the scale keeps the world size at width × height. For example, with a
			// scale of 0.01 and a width of 0.16, sizeDelta.x is 16.
			size.x = width / imageRectTransform.localScale.x;
			size.y = height / imageRectTransform.localScale.y;

			imageRectTransform.sizeDelta = size;

			// The depth is fixed at 1. Width and height match the visual.
			boxCollider.size = new Vector3(width, height, 1);
		}
	}
}
