/*
 * Renders and animates one day of the daily reward grid. SetDailyRewardInfo, called by the parent
 * dialog, sets texts, icons and colors from the day's state and from whether it is a skin day.
 * Clicking the get button broadcasts CLICK_DAILY_REWARD, sends the reward request and shows a
 * loading view. When TAKEN_DAILY_REWARD_CELL arrives, only a cell in CAN_TAKE state grants its
 * reward and starts the coin flight, check mark and text pulse. Update advances the coin flight
 * frame by frame using per-coin lists built in Start.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Scripts.Core.Message;
using Scripts.GameLogic.Managers;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIDailyRewardCell : MonoBehaviour
    {

        // cell content
        public Text _dayCount;
        public Text _reward;
        public Image _iconCheck;
        /// <summary>
        /// Set from the cell info; when true, the day grants a skin instead of coins and shows skin
        /// text in place of the coin amount.
        /// </summary>
        private bool _isSnakeNode = false;
        public Image _iconQuestion;
        public Text _txtSnakeEn;
        public Text _txtSnakeCh;
        public Button _btnGetReward;
        public Image _imgGetReward;

        public Image _iconCoin;
        public Text _txtToday;
        public Text _txtDay;

        public Image[] _animateCoins;

        /// <summary>
        /// Holds the state from the last SetDailyRewardInfo call, and it alone decides whether the
        /// broadcast take message acts on this cell.
        /// </summary>
        private RewardState _rewardState;

        /// <summary>
        /// These parallel per-coin lists are indexed like _animateCoins: running flag, curve
        /// control point, progress from 0 to 1, and per-frame progress step.
        /// </summary>
        private List<bool> _runBezierCurve = new List<bool>();
        private List<Vector3> _controlPoints = new List<Vector3>();
        private List<float> _currentProgress = new List<float>();
        private List<float> _stepUpdateRate = new List<float>();

        // Use this for initialization
        void Start()
        {
            EventTriggerListener.Get(_btnGetReward.gameObject).onClick += BtnGetRewardClicked;
            MessageHandler.Instance.addListener(Messages.TAKEN_DAILY_REWARD_CELL, TakenDailyReward);

            for (int i = 0; i < _animateCoins.Length; ++i)
            {
                _runBezierCurve.Add(false);
                _currentProgress.Add(0);
                // Each coin gets its own starting step between 0.02 and 0.04 per frame, so the
                // coins arrive at different times.
                _stepUpdateRate.Add(UnityEngine.Random.Range(0.02f, 0.04f));
            }
        }

        private void TakenDailyReward(params object[] objs)
        {
            // Every cell receives this broadcast, so the state check keeps days that are not
            // currently takeable from granting rewards.
            if (_rewardState != RewardState.CAN_TAKE)
            {
                return;
            }
            if (_isSnakeNode)
            {
                WindowManager.Instance.RequestBuySkin();
            }
            else
            {
                // _reward.text holds "+N" from SetDailyRewardInfo, and int.Parse accepts the
                // leading sign, so "+50" adds 50 coins.
                GameManager.GetInstance().ChangeCoin(int.Parse(_reward.text));
            }

            // Each coin gets one random control point 300 to 1000 units from the coin icon at a
            // random angle; angle 0 with distance 500 puts it 500 units to the right of the icon.
            for (int i = 0; i < _animateCoins.Length; ++i)
            {
                float angle = UnityEngine.Random.Range(0.0f, 360.0f);
                float distance = UnityEngine.Random.Range(300f, 1000f);
                float dx = Mathf.Cos(angle * 3.14f / 180) * distance;
                float dy = Mathf.Sin(angle * 3.14f / 180) * distance;
                _controlPoints.Add(new Vector3(_iconCoin.transform.position.x + dx, _iconCoin.transform.position.y + dy, 0));
            }

            RunBezierAnimation();

            // The check mark starts at double size and transparent, then shrinks to normal scale
            // while fading in over half a second.
            _iconCheck.transform.localScale = new Vector3(2, 2, 2);
            _iconCheck.DOFade(0, 0);
            _iconCheck.transform.DOScale(1, 0.5f);
            _iconCheck.DOFade(1, 0.5f);

            // Two parallel sequences run three times, one second per cycle: one scales the reward
            // text to 1.2 and back, the other fades its alpha to 0.5 and back.
            var sequence = DOTween.Sequence();
            sequence.Append(_reward.transform.DOScale(1.2f, 0.5f));
            sequence.Append(_reward.transform.DOScale(1f, 0.5f));
            sequence.SetLoops(3);

            var sequenceGetTip = DOTween.Sequence();
            sequenceGetTip.Append(_reward.DOFade(0.5f, 0.5f));
            sequenceGetTip.Append(_reward.DOFade(1, 0.5f));
            sequenceGetTip.SetLoops(3);
        }

        void Update()
        {
            for (int i = 0; i < _animateCoins.Length; ++i)
            {
                if (_runBezierCurve[i])
                {

                    // The position is computed from the progress before it is advanced, on a curve
                    // between the coin icon, this coin's control point and a fixed screen point 86
                    // from the left and 88 below the top.
                    _animateCoins[i].transform.position = Math.CalculateCubicBezierPoint(_currentProgress[i], _iconCoin.transform.position, _controlPoints[i], new Vector3(86, Screen.height - 88, 0));
                    _currentProgress[i] += _stepUpdateRate[i];
                    // The step grows by 0.0005 each frame and is capped at 0.04. A coin starting
                    // with step 0.02 is drawn for 36 frames, the last at progress 0.9975, and is
                    // then hidden.
                    _stepUpdateRate[i] += 0.0005f;
                    if (_stepUpdateRate[i] > 0.04f)
                    {
                        _stepUpdateRate[i] = 0.04f;
                    }
                    if (_currentProgress[i] >= 1.0f)
                    {
                        // Resetting progress and drawing a fresh random step lets the same coin
                        // run again on a later take.
                        _currentProgress[i] = 0;
                        _stepUpdateRate[i] = UnityEngine.Random.Range(0.02f, 0.04f);
                        _runBezierCurve[i] = false;
                        _animateCoins[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        void OnDestroy()
        {
            MessageHandler.Instance.removeListener(Messages.TAKEN_DAILY_REWARD_CELL, TakenDailyReward);
        }

        public void BtnGetRewardClicked(GameObject obj)
        {
            // CLICK_DAILY_REWARD lets the parent dialog reveal its close button; the reward itself
            // waits for TAKEN_DAILY_REWARD_CELL.
            MessageHandler.Instance.notify(Messages.CLICK_DAILY_REWARD);
            Network.Instance.RequestGetDailyReward(Network.GetDailyRewardCallback);
            WindowManager.Instance.ShowLoadingProgress(string.Empty);
        }


        private void RunBezierAnimation()
        {
            // The coroutine is started by name, so the method must keep the name DelayRunAction.
            StartCoroutine("DelayRunAction");
        }

        /// <summary>
        /// Starts the coins one at a time with at least 0.01 s between them, so with n coins the
        /// last starts no earlier than (n - 1) × 0.01 s after the first.
        /// </summary>
        IEnumerator DelayRunAction()
        {
            for (int i = 0; i < _animateCoins.Length; ++i)
            {
                _runBezierCurve[i] = true;
                _animateCoins[i].gameObject.SetActive(true);
                yield return new WaitForSeconds(0.01f);
            }
        }

        /// <summary>
        /// Disabled days are tinted grey in dark mode and a fixed light tint otherwise; enabled
        /// days use white with a yellow reward amount.
        /// </summary>
        private void SetCellEnabled(bool enabled)
        {

            if (!enabled)
            {
                _dayCount.color = new Color(0.5f, 0.5f, 0.5f);
                _reward.color = new Color(0.5f, 0.5f, 0.5f);
                _iconCoin.color = new Color(0.5f, 0.5f, 0.5f);
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    _txtDay.color = new Color(0.5f, 0.5f, 0.5f);
                    _txtSnakeEn.color = new Color(0.5f, 0.5f, 0.5f);
                    _txtSnakeCh.color = new Color(0.5f, 0.5f, 0.5f);
                    _dayCount.color = new Color(0.5f, 0.5f, 0.5f);
                    _reward.color = new Color(0.5f, 0.5f, 0.5f);
                    _iconCoin.color = new Color(0.5f, 0.5f, 0.5f);
                }
                else
                {
                    _txtDay.color = new Color(0.541f, 0.776f, 0.745f);
                    _txtSnakeEn.color = new Color(0.541f, 0.776f, 0.745f);
                    _txtSnakeCh.color = new Color(0.541f, 0.776f, 0.745f);
                    _dayCount.color = new Color(0.541f, 0.776f, 0.745f);
                    _reward.color = new Color(0.541f, 0.776f, 0.745f);
                    _iconCoin.color = new Color(0.541f, 0.776f, 0.745f);
                }
                
            }
            else
            {
                _dayCount.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _reward.color = new Color(0.992f, 0.843f, 0.204f);
                _iconCoin.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _txtDay.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _txtSnakeEn.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _txtSnakeCh.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
            }
        }

        public void SetDailyRewardInfo(DailyCellInfo cellInfo)
        {
            _dayCount.text = cellInfo.dayCount.ToString();
            _reward.text = "+" + cellInfo.reward.ToString();
            _isSnakeNode = cellInfo.isSnakeCell;
            _rewardState = cellInfo.rewardState;

            // HAS_TAKEN shows the check mark and, for the target day, the today label; CAN_TAKE
            // shows the get button; CANNOT_TAKE hides both and dims the cell.
            switch (cellInfo.rewardState)
            {
                case RewardState.HAS_TAKEN:
                    _btnGetReward.gameObject.SetActive(false);
                    _imgGetReward.gameObject.SetActive(false);
                    _iconCheck.gameObject.SetActive(true);
                    if (cellInfo.dayCount == DailyRewardManager.Instance.TargetProgress)
                    {
                        _txtToday.gameObject.SetActive(true);
                    }
                    SetCellEnabled(true);
                    break;

                case RewardState.CAN_TAKE:
                    _btnGetReward.gameObject.SetActive(true);
                    _imgGetReward.gameObject.SetActive(true);
                    _iconCheck.gameObject.SetActive(false);
                    SetCellEnabled(true);
                    break;

                case RewardState.CANNOT_TAKE:
                    _btnGetReward.gameObject.SetActive(false);
                    _imgGetReward.gameObject.SetActive(false);
                    _iconCheck.gameObject.SetActive(false);
                    SetCellEnabled(false);
                    break;
            }
            if (_isSnakeNode)
            {
                _txtSnakeEn.gameObject.SetActive(true);
                _txtSnakeCh.gameObject.SetActive(true);
                _reward.gameObject.SetActive(false);
                _iconCoin.gameObject.SetActive(false);
                _iconQuestion.gameObject.SetActive(true);
                // After these steps the question icon is visible only on skin days that cannot be
                // taken yet.
                if (cellInfo.rewardState == RewardState.CANNOT_TAKE)
                {
                    _iconQuestion.gameObject.SetActive(true);
                }
                else
                {
                    _iconQuestion.gameObject.SetActive(false);
                }

                // The Chinese text is shown only for CHN, and every other language gets the
                // English text.
                if (LocalizationManager.Instance.Language == LocalizationManager.DataType.CHN)
                {
                    _txtSnakeCh.gameObject.SetActive(true);
                    _txtSnakeEn.gameObject.SetActive(false);
                }
                else
                {
                    _txtSnakeCh.gameObject.SetActive(false);
                    _txtSnakeEn.gameObject.SetActive(true);
                }
            }
            else
            {
                _txtSnakeEn.gameObject.SetActive(false);
                _txtSnakeCh.gameObject.SetActive(false);
                _reward.gameObject.SetActive(true);
                _iconCoin.gameObject.SetActive(true);
                _iconQuestion.gameObject.SetActive(false);
            }
        }
    }
}
