/*
 * Represents one pooled segment of the snake. Hits and the CanHit test are delegated to its
 * BallSnake. Each time the pool enables it, OnEnable resets its up vector, rotates its sphere mesh
 * for the current camera type and reapplies the selected skin. While IsBullet is set, Update moves
 * it forward along z by itself.
 */
using DG.Tweening;
using Scripts.Core.Message;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SnakeBalls
{
    [SelectionBase]
    [ExecuteInEditMode]
    [AddComponentMenu("SnakeBalls/Ball")]
    public class Ball : UniPool.PoolInstance
    {
        [SerializeField]
        private int value;
        private BallSnake ballSnake;

        public Ball_MovementController movementController;
        private bool _isBullet;
        public int Id = 0;
        public bool IsBullet
        {
            get { return _isBullet; }
            set { _isBullet = value; }
        }

        /// <summary>
        /// Read from the movement controller's CharacterController, so that reference must be set.
        /// </summary>
        public float Radius
        {
            get { return movementController.characterController.radius; }
        }

        public BallSnake BallSnake
        {
            get
            {
                return ballSnake;
            }
            set
            {
                ballSnake = value;
            }
        }

        public bool CanHit
        {
            // True only when BallMovementManager allows hits and the snake accepts one for this
            // ball.
            get { return BallMovementManager.Instance.CanHit && ballSnake.CanHit(this); }
        }

        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                }
            }
        }


        public Image ballImage;

        public void OverrideColor(Color color)
        {
            ballImage.color = color;
        }

        public void ResetColor()
        {
        }

        public void ForceSetValue(int newValue)
        {
            value = newValue;
            OnValueChange();
        }

        public void Hit(Block block, bool isContinueHit = false)
        {
            ballSnake.Hit(this, block, isContinueHit);
        }

        public GameObject _sphere;

        void Awake()
        {
            // Created in Awake because Unity runs Awake before OnEnable, and OnEnable calls
            // ChangeSkin, which uses this block.
            _materialPropertyBlock = new MaterialPropertyBlock();
        }

        void OnEnable()
        {
            transform.up = Vector3.up;
            OnValueChange();
            ChangeSkin();
            ResetRotation();
        }

        private void ResetRotation()
        {
            // Uses fixed Euler angles per camera type: one orientation for the NORMAL view and
            // another for every other type.
            if (GameManager.GetInstance().CurrentCameraType == CameraType.NORMAL)
            {
                _sphere.transform.rotation = Quaternion.Euler(new Vector3(-46, 13, -187));
            }
            else
            {
                _sphere.transform.rotation = Quaternion.Euler(new Vector3(-51, -28, -215));
            }
        }

        void OnDisable()
        {
        }

        void OnValueChange()
        {
        }

        void OnGameModeChange()
        {
            OnValueChange();
        }

        void Update()
        {
            if (_isBullet)
            {
                // Advances 0.2 units per frame without scaling by Time.deltaTime, so the speed
                // follows the frame rate.
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.2f);
            }
        }

        private MaterialPropertyBlock _materialPropertyBlock;

        /// <summary>
        /// Picks a material and a per-renderer property for the selected skin. GRADUAL and PURE use
        /// the shared color material with a color; TEXTURE uses the body material with a texture
        /// from SkinManager.skins. A MaterialPropertyBlock lets each ball differ without a material
        /// copy per renderer, and Clear drops values left by the previous skin. A skin of any other
        /// class leaves the renderer unchanged.
        /// </summary>
        public void ChangeSkin()
        {
            int selectedSkinId = SkinManager.Instance.SelectedSkinId;
            Skin skin = SkinManager.Instance.GetSkinById(selectedSkinId);
            if (skin.skinClass == SkinClass.GRADUAL)
            {
                MeshRenderer renderer = _sphere.GetComponent<MeshRenderer>();
                renderer.material = MaterialManager.GetInstance()._colorMaterial;
                _materialPropertyBlock.Clear();
                // The color comes from Id and the snake's BallCount, so balls along the snake step
                // between startColor and endColor.
                _materialPropertyBlock.SetColor("_Color", ColorGradual.GetColorGradual(skin.startColor, skin.endColor, Id, BallSnake.Instance.BallCount));
                renderer.SetPropertyBlock(_materialPropertyBlock);
            }
            else if (skin.skinClass == SkinClass.PURE)
            {
                MeshRenderer renderer = _sphere.GetComponent<MeshRenderer>();
                renderer.material = MaterialManager.GetInstance()._colorMaterial;
                _materialPropertyBlock.Clear();
                _materialPropertyBlock.SetColor("_Color", skin.startColor);
                renderer.SetPropertyBlock(_materialPropertyBlock);
            }
            else if (skin.skinClass == SkinClass.TEXTURE)
            {
                MeshRenderer renderer = _sphere.GetComponent<MeshRenderer>();
                renderer.material = MaterialManager.GetInstance()._snakeBodyMaterial;
                _materialPropertyBlock.Clear();
                _materialPropertyBlock.SetTexture("_MainTex", SkinManager.Instance.skins[skin.textureIndex]);
                renderer.SetPropertyBlock(_materialPropertyBlock);
            }
        }
    }
}
