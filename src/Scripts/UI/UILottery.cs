/*
 * Runs a slot-machine reveal for a skin. SetSkinId has to run before Start, because StartLottery
 * derives the stop index from the skin's typeid. Update scrolls the classes texts upward each
 * frame and recycles each one past the top below its predecessor, while the speed decays from 80
 * to a slow stage (6) and then a last stage (3). When the target text reaches the centre, it
 * stops, fades the lottery image, bursts the debris, launches the snake, grants and selects the
 * skin, uploads it and broadcasts skin messages.
 */
using System.Collections;
using DG.Tweening;
using Scripts.Core.Message;
using UnityEngine;
using UnityEngine.UI;
using Messages = Scripts.Core.Message.Messages;

namespace Scripts.UI
{
    public class UILottery : MonoBehaviour
    {
        public Text[] classes;

        /// <summary>
        /// Once the decaying speed drops below this value, the scroll locks to it and the slow
        /// stage begins.
        /// </summary>
        private static float SLOW_SPEED = 6;

        private static float LAST_SPEED = 3;
        /// <summary>
        /// Added straight to the world y each frame, not scaled by deltaTime.
        /// </summary>
        private float _scrollSpeed = 80;

        /// <summary>
        /// Spacing between options. A text is recycled once its local y exceeds 210.
        /// </summary>
        private float _optionHeight = 200;

        private bool _slowDownStage = false;
        private bool _lastStage = false;
        private bool _stopped = false;
        /// <summary>
        /// StartLottery overwrites this value from _typeId.
        /// </summary>
        private int _targetIndex = 2;

        public UIDebris[] debris;
        public RawImage _skinSnakeViewPort;
        public Image _imgLottery;
        public Text _txtQuestion;
        public Button _btnClose;

        private int _typeId;
        private int _skinId;
        public GameObject _lotteryBgDark;
        public GameObject _lotteryBgLight;

        // Use this for initialization
        void Start()
        {
            EventTriggerListener.Get(_btnClose.gameObject).onClick += BtnCloseClicked;

            this._skinSnakeViewPort.gameObject.SetActive(false);
            _btnClose.gameObject.SetActive(false);
            StartLottery();

            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _imgLottery.color = new Color(0.204f, 0.349f, 0.702f);
                _lotteryBgDark.gameObject.SetActive(true);
                _lotteryBgLight.gameObject.SetActive(false);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _imgLottery.color = new Color(0.212f, 0.541f, 0.49f);
                _lotteryBgDark.gameObject.SetActive(false);
                _lotteryBgLight.gameObject.SetActive(true);
            }
        }

        public void SetSkinId(int skinId)
        {
            this._skinId = skinId;
            var skin = SkinManager.Instance.GetSkinById(skinId);
            this._typeId = skin.typeid;
        }

        void StartLottery()
        {
            // typeid is treated as 1-based. For example, typeid 3 stops on classes[2].
            _targetIndex = _typeId - 1;
            _slowDownStage = false;
            _lastStage = false;
            _stopped = false;
            _scrollSpeed = 80;
            _imgLottery.DOFade(1, 0.1f);
            _imgLottery.GetComponent<Animator>().SetTrigger("StartShaking");
        }

        public void BtnCloseClicked(GameObject obj)
        {
            GameObject.Destroy(this.gameObject);
        }

        public void StartDebrisAnimation()
        {
            for (int i = 0; i < debris.Length; i++)
            {
                debris[i].gameObject.SetActive(true);
                debris[i].transform.localPosition = new Vector3(0f, 0f, 0f);
                // Each debris piece restarts from the centre with a random angle between 0 and
                // 360.
                debris[i].StartAnimation(UnityEngine.Random.Range(0f, 360f));
            }
        }

        public void UpdateDebris()
        {
        }


        void OnDestroy()
        {
            // Stops a DelayShowSnake that is still waiting if the panel is closed within 2
            // seconds.
            StopAllCoroutines();
        }

        IEnumerator DelayShowSnake()
        {
            yield return new WaitForSeconds(2f);
            this._skinSnakeViewPort.gameObject.SetActive(true);
        }


        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < classes.Length; i++)
            {
                // Movement is applied to the world position, while every threshold below reads
                // localPosition.
                classes[i].transform.position = new Vector3(classes[i].transform.position.x,
                    classes[i].transform.position.y + _scrollSpeed,
                    classes[i].transform.position.z);
                if (classes[i].transform.localPosition.y > _optionHeight + 10)
                {
                    // Places the text one option height below the previous text in array order,
                    // keeping the column contiguous. For example, with 5 texts, text 0 goes below
                    // text 4.
                    classes[i].transform.position = new Vector3(classes[i].transform.position.x,
                        classes[(i + classes.Length - 1) % classes.Length].transform.position.y - _optionHeight,
                        classes[i].transform.position.z);
                }

                // During the slow stage, the last stage begins when the text two places after the
                // target comes within 4 units of centre. For example, with target 2 that is text 4
                // (modulo the count).
                if (Mathf.Abs(classes[(_targetIndex + 2) % classes.Length].transform.localPosition.y) < 4 &&
                    _slowDownStage && !_lastStage)
                {
                    _lastStage = true;
                }


                // _stopped ensures the stop effects and skin grant run only once.
                if (Mathf.Abs(classes[_targetIndex % classes.Length].transform.localPosition.y) < 4 && _lastStage &&
                    !_stopped)
                {
                    _scrollSpeed = 0f;
                    _stopped = true;
                    _imgLottery.GetComponent<Animator>().SetTrigger("StopShaking");
                    this._imgLottery.DOFade(0, 1.2f);
                    this._txtQuestion.DOFade(0, 1.2f);
                    this._imgLottery.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.6f).SetEase(Ease.InElastic);
                    StartCoroutine("DelayShowSnake");
                    _btnClose.gameObject.SetActive(true);
                    StartDebrisAnimation();
                    SnakeBalls.BallSnake.Instance.LaunchSnake(new Vector3(0, 0,
                        GameManager.GetInstance().mainCamera.transform.position.z));
                    // The order is: mark the skin clicked, notify SWITCH_SKIN, add it to owned
                    // skins, select it, upload, then send SKIN_CHANGED with the id.
                    SkinManager.Instance.AddClickedSkin(_skinId);
                    MessageHandler.Instance.notify(Messages.SWITCH_SKIN);
                    SkinManager.Instance.AddSkin(_skinId);
                    SkinManager.Instance.SelectedSkinId = _skinId;
                    Network.Instance.UploadUserSkin(null);
                    MessageHandler.Instance.notify(Messages.SKIN_CHANGED, _skinId);
                }
            }

            // After the stop, the speed logic is skipped, so the speed stays 0.
            if (this._stopped) return;

            if (!this._slowDownStage && !this._lastStage)
            {
                // The speed falls 0.4 per frame from 80, so it first drops below 6 on frame 186
                // (5.6). The shake speed is speed * 0.028 + 0.44, capped at 1: 80 gives 1, 10
                // gives 0.72.
                _scrollSpeed -= 0.4f;
                float current = this._scrollSpeed * 0.028f + 0.44f;
                this._imgLottery.GetComponent<Animator>().SetFloat("ShakingSpeed", current > 1f ? 1f : current);
            }

            // The first time through, this switches to light shaking at 0.1 and snaps the speed to
            // 6. In the last stage, the speed is held at 3 every frame.
            if (_scrollSpeed < SLOW_SPEED || _lastStage)
            {
                if (!_lastStage)
                {
                    _imgLottery.GetComponent<Animator>().SetTrigger("StartShakingLight");
                    _imgLottery.GetComponent<Animator>().SetFloat("ShakingSpeed", 0.1f);
                    _slowDownStage = true;
                    _scrollSpeed = SLOW_SPEED;
                }
                else if (_lastStage)
                {
                    _scrollSpeed = LAST_SPEED;
                }
            }
        }
    }
}
