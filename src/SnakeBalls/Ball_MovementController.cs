/*
 * Moves a snake ball each frame through its CharacterController, turning the player's horizontal
 * input into a sideways velocity and a forward speed along z. GameStick input arrives either in
 * screen pixels, projected to world units at the ball's depth, or in physical units scaled by
 * BallMovementManager. Drag targets are measured from dragStartHorizontalPosition, which OnDown
 * resets when a touch starts. The target is clamped to a lane width and smoothed, and the move
 * keeps the ball's height. Collisions with blocks are forwarded to their Block_Collider.
 */
using UnityEngine;
using Scripts.Core.Message;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/Ball_MovementController")]
    public class Ball_MovementController : MonoBehaviour
    {
        public Ball ball;
        private bool active;

        /// <summary>
        /// Setting Active also enables or disables the component, which runs OnEnable or OnDisable.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                if (active)
                    this.enabled = true;
                else
                    this.enabled = false;
            }
        }

        public CharacterController characterController;

        public Vector3 Position_Physical
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 Position_Visual
        {
            get { return transform.position; }
        }

        /// <summary>
        /// Static, so every instance shares one drag origin.
        /// </summary>
        static float dragStartHorizontalPosition;
        float currentHorizontalSmoothVelocity;
        float currentVerticalSmoothVelocity;
        float lastCommand_NextHorizontal;
        float currentVerticalVelocity;
        bool moveLeft = true;

        public float VerticalVelocity
        {
            get { return currentVerticalVelocity; }
        }

        public static float LastHorizontal;

        private static Ball_MovementController instance = null;

        public static Ball_MovementController Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
        }

        void OnEnable()
        {
            // Adds a CharacterController if none is assigned. The last commanded x is then synced
            // to the current x, so the first drift correction sees no drift.
            if (characterController == null)
            {
                characterController = gameObject.AddComponent<CharacterController>();
            }
            characterController.enabled = true;

            Vector3 pos = Position_Visual;
            lastCommand_NextHorizontal = pos.x;

            currentVerticalSmoothVelocity = 0;
            currentVerticalVelocity = 0;
        }

        void OnDisable()
        {
            if (characterController != null)
            {
                characterController.enabled = false;
            }
        }

        void Update()
        {
            if (active)
            {
                UpdateMovement(Time.deltaTime);
            }
        }

        public static float cannotTouchTime = 0;

        void UpdateMovement(float deltaTime)
        {
            // While the run is not started, or a tutorial panel has paused it, the snake is still
            // updated but this ball does not move.
            if (!GameManager.isGameStart)
            {
                BallSnake.Instance.UpdateSnake();
                return;
            }
            float Horizontal = GameStick.Instance.Horizontal;
            if (!GameStick.Instance.usePhysical)
            {
                Camera cam = Camera.main;
                // Converts a pixel offset to world units at the ball's depth. The near-plane
                // frustum height is 2·tan(fov/2)·near, its width is the aspect ratio times that,
                // and dist/near scales the width to the ball. With fov 60, near 0.3 and a
                // 1080×1920 screen, height ≈ 0.346 and width ≈ 0.195. An offset of 540 pixels is
                // half the width, 0.097, which at dist 10 becomes about 3.25 world units.
                float screenFraction = Horizontal / Screen.width;
                float camFrustumHeight = Mathf.Tan(cam.fieldOfView / 2 * Mathf.Deg2Rad) * cam.nearClipPlane * 2;
                float camFrustumWidth = Screen.width / (float)Screen.height * camFrustumHeight;

                float w = camFrustumWidth * screenFraction;
                var dist = Vector3.Dot(BallSnake.Instance.MainBall.transform.position - cam.transform.position, cam.transform.forward);
                var worldW = w * dist / cam.nearClipPlane;
                Horizontal = worldW;

            }
            Vector3 velocity = characterController.velocity;

            if (BallMovementManager.Instance.useSwipe)
            {
                // Swipe mode sets velocity straight from the swipe direction and leaves
                // currentVerticalVelocity at its last value.
                velocity = GameSwipe.Instance.CurrentDirection * BallMovementManager.Instance.swipeVelocityMax;
            }
            else
            {
                if (GameStick.Instance.myTouchController.touched == true)
                {
                    Vector3 pos = transform.position;
                    float curPos = pos.x;

                    float lastFrameChange = 0;
                    if (BallMovementManager.Instance.maxSpeedRectification)
                    {
                        // The gap between where the ball is and where it was last commanded shifts
                        // the drag origin. Commanded to 1.0 but reaching 0.8 gives -0.2, so the
                        // target follows the ball instead of building up distance.
                        lastFrameChange = curPos - lastCommand_NextHorizontal;
                        dragStartHorizontalPosition += lastFrameChange;
                    }

                    float next_Horizontal = dragStartHorizontalPosition + Horizontal * BallMovementManager.Instance.HorizontalCentimeterToWorldUnit;
                    if (!GameStick.Instance.usePhysical)
                    {
                        next_Horizontal = dragStartHorizontalPosition + Horizontal;
                    }
                    else
                    {
                        if (BallMovementManager.Instance.normalStickControl)
                        {
                            // Stick mode is rate control. The offset as a fraction of the
                            // amplitude, clamped to ±1, is multiplied by speed and deltaTime and
                            // added to the current x.
                            next_Horizontal = curPos + (Mathf.Clamp(Horizontal / BallMovementManager.Instance.normalStickHorizontalAmplitudeInCentimeter, -1f, 1f) *
                                                        BallMovementManager.Instance.normalStickHorizontalSpeed * deltaTime);
                        }
                    }
                    var max_Right = BallMovementManager.Instance.horizontalRightAmplitudeMax;
                    var max_Left = BallMovementManager.Instance.horizontalLeftAmplitudeMax;
                    var max = BallMovementManager.Instance.HorizontalAmplitudeMax;
                    if (Horizontal > 0) max = max_Right;
                    if (Horizontal < 0) max = max_Left;
                    var abs = Mathf.Abs(next_Horizontal);
                    if (abs > max)
                    {
                        // Pulls the target back to the limit and moves the drag origin by the same
                        // amount. With max 2 and a target of 2.5, extra is -0.5, giving 2.0, so
                        // dragging back inward responds at once.
                        float extra = (max - abs) * Mathf.Sign(next_Horizontal);
                        next_Horizontal += extra;
                        dragStartHorizontalPosition += extra;
                    }

                    lastCommand_NextHorizontal = Mathf.SmoothDamp(curPos, next_Horizontal, ref currentHorizontalSmoothVelocity, BallMovementManager.Instance.HorizontalSmoothTime, Mathf.Infinity, deltaTime);

                    // Velocity is the smoothed step divided by deltaTime, so Move below lands on
                    // the smoothed position unless the speed clamp cuts it.
                    velocity.x = (lastCommand_NextHorizontal - curPos) / deltaTime;
                    if (BallMovementManager.Instance.limitHorizontalSpeed)
                    {
                        velocity.x = Mathf.Clamp(velocity.x, -BallMovementManager.Instance.HorizontalSpeedMax, BallMovementManager.Instance.HorizontalSpeedMax);
                    }
                }
                else
                {
                    velocity.x = 0;
                }

                Vector3 vert = characterController.velocity;

                float targetVelocityZ = vert.z;

                if (GameManager.GetInstance().CurrentCameraType == CameraType.SKIN)
                {
                    if (velocity.x == 0)
                    {
                        // With no sideways input in the SKIN camera, the ball sways by itself at 3
                        // units per second. Below x = -0.5 the flag switches to +3, and above x =
                        // 0.9 to -3. The change applies next frame, since the flag updates after
                        // velocity is set.
                        velocity.x = moveLeft ? 3 : -3;
                    }

                    if (BallSnake.Instance.MainBall.transform.position.x < -0.5f)
                    {
                        moveLeft = true;
                    }
                    else if (BallSnake.Instance.MainBall.transform.position.x > 0.9f)
                    {
                        moveLeft = false;
                    }
                }

                float verticalSpeed = SkinManager.Instance.IsSpeedUp
                    ? BallMovementManager.Instance.VerticalSpeed * 2
                    : BallMovementManager.Instance.VerticalSpeed;

                //判断是处于火箭状态 ，如果是则不应该调整模型
                if (!BallMovementManager.Instance.CanHit)
                {
                    // Sideways speed reduces forward speed. With weight 0.5, threshold 10 and
                    // velocity.x 5, the factor is 1 - 0.5 · 0.5 = 0.75.
                    verticalSpeed *= (1
                                      - BallMovementManager.Instance.verticalToHorizontalWeight
                                      * Mathf.Clamp01(Mathf.Abs(velocity.x / BallMovementManager.Instance.verticalToHorizontalTreshold)));
                    currentVerticalVelocity = targetVelocityZ = Mathf.SmoothDamp(vert.z, verticalSpeed, ref currentVerticalSmoothVelocity, BallMovementManager.Instance.VerticalSmoothTime, Mathf.Infinity, deltaTime);
                }

                // currentVerticalVelocity ends equal to verticalSpeed, which Move below uses for
                // z.
                currentVerticalVelocity = verticalSpeed;
            }

            LastHorizontal = Horizontal;

            Vector3 movement = new Vector3(velocity.x, 0, currentVerticalVelocity);

            Vector3 before_Move = transform.position;
            characterController.Move(movement * deltaTime);

            Vector3 after_Move = transform.position;
            if (Mathf.Abs(before_Move.y - after_Move.y) > 0.00001f)
            {
                // Movement has no y part, but the CharacterController can still shift the height.
                // Any change over 0.00001 is undone so the ball stays on its plane.
                transform.position = new Vector3(after_Move.x, before_Move.y, after_Move.z);
            }
        }

        public void OnDown()
        {
            if (characterController == null)
            {
                return;
            }
            // Makes later drag offsets relative to the ball's x at the moment the touch starts.
            dragStartHorizontalPosition = transform.position.x;
            Vector3 pos = Position_Visual;
            lastCommand_NextHorizontal = pos.x;

            currentVerticalSmoothVelocity = 0;
            currentVerticalVelocity = 0;
        }

        void OnControllerColliderHit(ControllerColliderHit hit)
        {
            UpdateCollision(hit);
        }

        void UpdateCollision(ControllerColliderHit hit)
        {
            Block_Collider b_col = hit.collider.GetComponent<Block_Collider>();

            if (b_col != null)
            {
                // Passes the reversed hit normal, pointing from the ball into the surface it
                // struck.
                b_col.UpdateCollision(-hit.normal);
            }
        }
    }
}
