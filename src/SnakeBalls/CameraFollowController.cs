/*
 * Places the camera each LateUpdate from the main ball's visual position, in one of two modes
 * picked by the game manager's camera type. In NORMAL mode it trails the ball along z at a fixed
 * height and angle, and in SKIN mode it eases y and z toward the ball plus a fixed offset.
 * Listeners added in Start and removed in OnDestroy let messages snap the camera into its skin
 * pose or pause following while the skin changes.
 */
using UnityEngine;
using Message = Scripts.Core.Message;
using Messages = Scripts.Core.Message.Messages;

namespace SnakeBalls {
    [AddComponentMenu ("SnakeBalls/CameraFollowController")]
    public class CameraFollowController : MonoBehaviour {
        public float smoothTime = 0.5f;

        Ball ball;
        float currentVelocity, currentVelocity1, currentVelocity2, currentVelocity3;
        float rotationVelocity;
        float currentOffset;
        float _velocity, _velocity1, _velocity2;
        public Animator _cameraAnimator;
        Vector3 initialPosition;

        public bool XFollowSwitch = true;
        public float XFollowDis = 1.2f;
        /// <summary>
        /// Camera offset from the ball in SKIN mode: x is used as an absolute x, and |z|, which is
        /// 1, is the lead the ball needs before the camera moves.
        /// </summary>
        Vector3 _deltaPos = new Vector3 (8, 3.31f, -1);
        Vector3 _deltaRotation = new Vector3 (44, -68, -9);

        static float PosX;
        static float PosY = 5;
        static float RotX = 46;
        static float RotY;
        static float RotZ;
        public float offset = -6;
        /// <summary>
        /// Built from the statics at construction, so ANGLE is (46, 0, 0) and POSITION starts at
        /// (0, 5, 0). POSITION's y and z are overwritten on every NORMAL frame.
        /// </summary>
        private Vector3 ANGLE = new Vector3 (RotX, RotY, RotZ);
        private Vector3 POSITION = new Vector3 (PosX, PosY, 0);
        private bool _needFollow = true;

        void Start () {
            currentVelocity = 0;
            currentVelocity1 = 0;
            currentVelocity2 = 0;
            currentVelocity3 = 0;
            GameManager.GetInstance ().CurrentCameraType = CameraType.NORMAL;
            Message.MessageHandler.Instance.addListener (Messages.START_CAMERA_ANIMATION, StartCameraAnimation);
            Message.MessageHandler.Instance.addListener (Messages.SWITCH_SKIN, SwitchSkin);
        }
        void OnDestroy () {
            Message.MessageHandler.Instance.removeListener (Messages.START_CAMERA_ANIMATION, StartCameraAnimation);
            Message.MessageHandler.Instance.removeListener (Messages.SWITCH_SKIN, SwitchSkin);
        }

        private void StartCameraAnimation (params object[] objs) {
            gameObject.transform.position = new Vector3 (_deltaPos.x, _deltaPos.y, _deltaPos.z);
            gameObject.transform.rotation = Quaternion.Euler (new Vector3 (_deltaRotation.x, _deltaRotation.y, _deltaRotation.z));
        }
        void LateUpdate () {
            // Following runs only while the game manager's cameraGo is set. LateUpdate runs after
            // every Update, so the camera reads the ball's position for the current frame.
            if (GameManager.GetInstance ().cameraGo) {
                UpdateFollow(Time.deltaTime);
            }
        }

        private void SwitchSkin (params object[] objs) {
            _needFollow = false;
            GameManager.GetInstance ().IsCameraNeedFollow = false;
            SkinManager.Instance.IsSpeedUp = true;
            DelayToInvoke.GetInstance ().StopCoroutines ();
            // Once the delay of 1 has passed, the skin advances, the snake is relaunched at the
            // camera's z, and following and normal speed are restored.
            DelayToInvoke.GetInstance ().DelayToCall (() => {
                SkinManager.Instance.CurrentSkin ++;
                BallSnake.Instance.LaunchSnake (new Vector3 (0, 0, GameManager.GetInstance ().mainCamera.transform.position.z));
                _needFollow = true;

                GameManager.GetInstance ().IsCameraNeedFollow = true;
                SkinManager.Instance.IsSpeedUp = false;
            }, 1);
        }

        private void UpdateFollow (float deltaTime) {
            if (BallManager.Instance.MainBall == null) return;
            //基本视角
            switch (GameManager.GetInstance().CurrentCameraType)
            {
                case CameraType.NORMAL:
                    if (GameManager.GetInstance().InReview)
                    {
                        POSITION = new Vector3(PosX, 5, 0);
                    }
                    else
                    {
                        POSITION = new Vector3(PosX, 8, 0);
                    }


                    Vector3 ballPos = BallManager.Instance.MainBall.movementController.Position_Visual;
                    Vector3 cameraPos = gameObject.transform.position;
                    // currentOffset eases toward offset, and the z SmoothDamp then acts on camera
                    // z minus that offset, so the camera settles at ball z plus offset. For
                    // example, with the ball at 20 and offset -6, the camera rests at 14 with
                    // nothing left to damp.
                    currentOffset = Mathf.SmoothDamp (currentOffset, offset, ref currentVelocity3, smoothTime, Mathf.Infinity, deltaTime);
                    // Z uses half of smoothTime, 0.25 by default, so it reacts faster than the
                    // offset easing.
                    cameraPos.z = Mathf.SmoothDamp (cameraPos.z - currentOffset, ballPos.z, ref currentVelocity, smoothTime * 0.5f, Mathf.Infinity, deltaTime) + currentOffset;

                    POSITION.z = cameraPos.z;

                    gameObject.transform.position = POSITION;
                    gameObject.transform.localEulerAngles = ANGLE;
                    break;
                case CameraType.SKIN:
                    Vector3 ball_pos = BallManager.Instance.MainBall.movementController.Position_Visual;
                    if (_needFollow) {
                        // The camera moves only while the ball leads it by more than 1 on z. X
                        // stays at 8, and rotation keeps whatever was last set, for example by
                        // StartCameraAnimation.
                        if (ball_pos.z - gameObject.transform.position.z > Mathf.Abs (_deltaPos.z) && BallManager.Instance.MainBall != null) {
                            Vector3 ballPos2 = BallManager.Instance.MainBall.movementController.Position_Visual;
                            gameObject.transform.position = new Vector3 (_deltaPos.x, Mathf.SmoothDamp (gameObject.transform.position.y, ballPos2.y + _deltaPos.y, ref _velocity1, 0.5f, Mathf.Infinity, Time.deltaTime), Mathf.SmoothDamp (gameObject.transform.position.z, ballPos2.z + _deltaPos.z, ref _velocity2, 0.5f, Mathf.Infinity, Time.deltaTime));
                        }
                    }
                    break;
            }
        }
    }
}
