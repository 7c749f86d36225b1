/*
 * Food item that adds its Value to the snake when eaten. It shows Value in a TextMesh and listens
 * for SKIN_CHANGED from Start until OnDestroy. While the snake is magnetic, it drifts toward the
 * main ball, and Hit returns it to the pool.
 */
using DG.Tweening;
using Scripts.Core.Message;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SnakeBalls
{
    [SelectionBase]
    [ExecuteInEditMode]
    [AddComponentMenu("SnakeBalls/BallItem")]
    public class BallItem : SpawnItem
    {
        [SerializeField]
        private int value;

        protected override float Extent
        {
            get { return top.localPosition.y; }
        }

        public Text valueTextComponent;
        public Image BallImage;
        public Transform top;
        public TextMesh foodValue;
        public GameObject _sphere;
        public SphereCollider sphereCollider;

        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                // The label is rewritten on every assignment, even when the value is unchanged.
                foodValue.text = value.ToString();
                if (this.value != value)
                {
                    this.value = value;
                }
            }
        }

        public int Code = 0;

        public void SkinChanged(params object[] objs)
        {
            // Only a single-argument message is handled. int.Parse throws if that argument's text
            // is not an integer.
            if (objs == null || objs.Length != 1)
            {
                return;
            }
            int skinId = int.Parse(objs[0].ToString());
            ChangeSkin(skinId);
        }

        void Start()
        {
            MessageHandler.Instance.addListener(Messages.SKIN_CHANGED, SkinChanged);
            ChangeSkin(SkinManager.Instance.SelectedSkinId);
        }

        void OnEnable()
        {
            ChangeSkin(SkinManager.Instance.SelectedSkinId);
        }

        public void ChangeSkin(int skinId)
        {
        }

        public virtual void Hit()
        {
            DestroyPoolInstance();
        }

        void OnDestroy()
        {
            MessageHandler.Instance.removeListener(Messages.SKIN_CHANGED, SkinChanged);
        }

        void Update()
        {
            if (BallSnake.Instance.IsMagnetic)
            {
                Vector3 disVec = BallSnake.Instance.MainBall.transform.position - transform.position;
                // Within 4 units, the item moves 0.2 units toward the head each frame. At distance
                // 3, it is 2.8 away on the next frame.
                if (disVec.magnitude < 4)
                {
                    this.transform.position = this.transform.position + disVec.normalized / 5f;
                }
            }
        }
    }
}
