/*
 * Hosts the daily reward grid. Start builds one UIDailyRewardCell per reward day under the content
 * object and colors the dialog by scene mode. It listens for CLICK_DAILY_REWARD to fade in the
 * close button and for TAKEN_DAILY_REWARD to recompute every cell's state from
 * DailyRewardManager's progress counters. The close buttons stay hidden until a cell is clicked,
 * and OnDestroy removes both listeners that Start added.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Core.Message;
using Scripts.GameLogic.Managers;

namespace Scripts.UI
{
    public class UIDailyReward : MonoBehaviour
    {
        public GameObject _content;
        public Button _btnDarkClose;
        public Button _btnLightClose;
        public Image _dialogBg;

        private List<UIDailyRewardCell> _rewardCells = new List<UIDailyRewardCell>();

        // Use this for initialization
        void Start()
        {
            EventTriggerListener.Get(_btnDarkClose.gameObject).onClick += BtnCloseClicked;
            EventTriggerListener.Get(_btnLightClose.gameObject).onClick += BtnCloseClicked;

            MessageHandler.Instance.addListener(Messages.TAKEN_DAILY_REWARD, TakenDailyReward);
            MessageHandler.Instance.addListener(Messages.CLICK_DAILY_REWARD, ShowCloseBtn);
            _btnDarkClose.gameObject.SetActive(false);
            _btnLightClose.gameObject.SetActive(false);

            InitUI();

            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _dialogBg.color = new Color(0.114f, 0.208f, 0.51f);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _dialogBg.color = new Color(0.157f, 0.6f, 0.533f);
            }
        }

        void OnDestroy()
        {
            // This must mirror the addListener calls in Start, so that the message handler no
            // longer holds these methods once the dialog is gone.
            MessageHandler.Instance.removeListener(Messages.TAKEN_DAILY_REWARD, TakenDailyReward);
            MessageHandler.Instance.removeListener(Messages.CLICK_DAILY_REWARD, ShowCloseBtn);
        }

        private void ShowCloseBtnAnimation()
        {
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _btnDarkClose.gameObject.SetActive(true);
                // DOFade(0, 0) sets the button's alpha to zero at once, so the following
                // one-second tween runs from fully transparent to opaque.
                _btnDarkClose.GetComponent<Image>().DOFade(0, 0);
                _btnDarkClose.GetComponent<Image>().DOFade(1, 1);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _btnLightClose.gameObject.SetActive(true);
                _btnLightClose.GetComponent<Image>().DOFade(0, 0);
                _btnLightClose.GetComponent<Image>().DOFade(1, 1);
            }
        }

        private void ShowCloseBtn(params object[] objs)
        {
            ShowCloseBtnAnimation();
        }

        private void TakenDailyReward(params object[] objs)
        {
            InitUI();
        }

        public void BtnCloseClicked(GameObject obj)
        {

            Destroy(gameObject);
        }

        private void InitUI()
        {
            // Cells are created only on the first call; later calls, such as from
            // TakenDailyReward, reuse them and just refresh their state.
            if (_rewardCells.Count == 0)
            {
                for (int i = 0; i < DailyRewardManager.DAILY_REWARD_COUNT; ++i)
                {
                    UIDailyRewardCell uiCell = Instantiate(Resources.Load("Prefab/UI/UIDailyRewardCell", typeof(UIDailyRewardCell))) as UIDailyRewardCell;
                    _rewardCells.Add(uiCell);
                    // Passing false keeps the prefab's local position, rotation and scale relative
                    // to the content parent.
                    uiCell.transform.SetParent(_content.transform, false);
                }
            }

            // The three checks run in order and later ones win, and each result is written back
            // into the shared dailyInfos entry. With TargetProgress 3 and TakenProgress 2, day 1
            // becomes HAS_TAKEN, day 3 CAN_TAKE and day 4 CANNOT_TAKE. If TakenProgress is also 3,
            // day 3 is overridden to HAS_TAKEN.
            for (int i = 0; i < DailyRewardManager.DAILY_REWARD_COUNT; ++i)
            {
                if (DailyRewardManager.Instance.TargetProgress == i + 1)
                {
                    DailyRewardManager.Instance.dailyInfos[i].rewardState = RewardState.CAN_TAKE;
                }
                if (DailyRewardManager.Instance.TakenProgress >= i + 1)
                {
                    DailyRewardManager.Instance.dailyInfos[i].rewardState = RewardState.HAS_TAKEN;
                }
                if (DailyRewardManager.Instance.TargetProgress < i + 1)
                {
                    DailyRewardManager.Instance.dailyInfos[i].rewardState = RewardState.CANNOT_TAKE;
                }
                _rewardCells[i].SetDailyRewardInfo(DailyRewardManager.Instance.dailyInfos[i]);
            }
        }
    }
}
