/*
 * Builds and runs the skin selection screen. On Start it creates one UISkinCell per skin type
 * inside _content and hides the in-game UI found at a fixed scene path. It also fits the scroll
 * area to the canvas scale and tints the panel for the dark or light scene mode. Four message
 * listeners keep the coin label, the lottery cost label and the cell list current; each is added
 * in Start and removed in OnDestroy. A successful rewarded video credits the skin held in
 * SkinManager.CurrentVideoSkinId, then broadcasts SKIN_UPDATED, which this screen handles by
 * rebuilding every cell.
 */
using System.Collections.Generic;
using Scripts.Core.Message;
using Scripts.Core.Resource;
using Scripts.Core.Scene;
using Scripts.Utils;
using SnakeBalls;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UISkin : MonoBehaviour
    {
        public Button _btnBack;
        public GameObject _content;
        public Button _btnGetSkin;
        public GameObject _playingUI;
        public GameObject _scrollRect;
        public Text _txtCoin;
        public GameObject _topBar;
        public Text _txtTitle;
        public Text _txtCost;
        void Start()
        {
            EventTriggerListener.Get(_btnBack.gameObject).onClick += BackBtnClicked;
            EventTriggerListener.Get(_btnGetSkin.gameObject).onClick += BtnGetSkinClicked;

            MessageHandler.Instance.addListener(Messages.TOTAL_COIN_CHANGED, CoinChanged);
            MessageHandler.Instance.addListener(Messages.SKIN_UPDATED, SkinUpdated);
            MessageHandler.Instance.addListener(Messages.WATCH_VIDEO_SKIN_SUCCESS, WatchVideoSkinSuccess);
            MessageHandler.Instance.addListener(Messages.BUY_SKIN_COST_UPDATE, BuySkinCostUpdate);

            // Switched to ByScore only while this screen is open; OnDestroy switches it back to
            // ByDistance, so the two assignments must stay paired.
            BallMovementManager.Instance.ballSpeedMode = EBallSpeedMode.ByScore;
            InitUI();

            // The public _playingUI reference is overwritten by a lookup at this fixed path, and
            // BackBtnClicked reactivates the same object, so that handler relies on Start having
            // run.
            _playingUI = GameObject.Find("UI_Canvas/GamePlayingUI");
            _playingUI.SetActive(false);
            _txtCoin.text = GameManager.GetInstance().TotalCoin.ToString();

            float scale = ScenesManager.Instance.CurrentScene().UIRoot.GetComponent<Canvas>().scaleFactor;
            float offsetTop = 0f;
            // offsetTop grows with the canvas scale factor: above Constant.SCALE_FACTOR it is a
            // flat 250, otherwise it is 595.24 × (scale − 1), so a scale of 1.2 taking this branch
            // gives about 119.05.
            if (scale > Constant.SCALE_FACTOR)
            {
                offsetTop = 250f;
            }
            else
            {
                offsetTop = 595.24f * scale - 595.24f;
            }
            // A scale below 1 makes the else branch negative, so the offset is clamped to 0 and
            // the scroll area is never moved up or made taller.
            if (offsetTop < 0)
            {
                offsetTop = 0;
            }
            // The scroll area is moved down and its height reduced by the same offsetTop.
            _scrollRect.transform.position = new Vector3(_scrollRect.transform.position.x, _scrollRect.transform.position.y - offsetTop, _scrollRect.transform.position.z);
            _scrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(_scrollRect.GetComponent<RectTransform>().sizeDelta.x, _scrollRect.GetComponent<RectTransform>().sizeDelta.y - offsetTop);
            // Only this exact screen resolution moves the top bar down a further 40 units.
            if (Screen.width == 1125 && Screen.height == 2436)
            {
                _topBar.transform.position = new Vector3(_topBar.transform.position.x, _topBar.transform.position.y - 40, _topBar.transform.position.z);
            }

            // If the scene mode is neither DARK nor LIGHT, no colours are set and the prefab
            // colours stay.
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _scrollRect.GetComponent<Image>().color = new Color(0.101960786f, 0.19215687f, 0.4745098f, 1f);
                _txtTitle.color = new Color(1f, 1f, 1f, 1f);

            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _scrollRect.GetComponent<Image>().color = new Color(0.81960785f, 0.96862745f, 0.9098039f, 1f);
                _txtTitle.color = new Color(0.11372549f, 0.41960785f, 0.34901962f, 1f);
            }
            _txtCost.text = GameManager.GetInstance().GetCurrentLotteryCost().ToString();
        }

        void InitUI()
        {
            List<SkinType> types = SkinManager.Instance.SkinTypes;
            float allHeight = 0;
            float cellOffsetY = 0;
            // Old cells are removed first because InitUI also runs on every SKIN_UPDATED;
            // DestroyImmediate takes them out of the hierarchy at once rather than at the end of
            // the frame.
            UISkinCell[] cells = _content.GetComponentsInChildren<UISkinCell>();
            for (int i = 0; i < cells.Length; i++)
            {
                DestroyImmediate(cells[i].gameObject);
            }
            for (int i = 0; i < types.Count; i++)
            {
                UISkinCell cell = Instantiate(Resources.Load("Prefab/UI/UISkinCell", typeof(UISkinCell)))as UISkinCell;
                List<Skin> skins = SkinManager.Instance.GetSkinsByType(types[i].id);
                // SetSkinInfos must run before GetCellHeight below, because it sets the skin count
                // the height is computed from; a type with no skins keeps a count of 0, so its
                // cell adds no height and the next cell lands at the same y.
                cell.SetSkinInfos(skins);
                cell.transform.SetParent(_content.transform, false);
                // cellOffsetY only decreases, so each cell sits below the one before it. Example:
                // heights 417 and 674 place cells at y+0 and y-417.
                cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, cell.transform.localPosition.y + cellOffsetY);
                cellOffsetY -= cell.GetCellHeight();
                allHeight += cell.GetCellHeight();
                cell._title.text = types[i].name;

            }
            // The content height is the sum of all cell heights, which lets the scroll rect reach
            // every cell, e.g. heights 417 and 674 give 1091.
            _content.GetComponent<RectTransform>().sizeDelta = new Vector2(_content.GetComponent<RectTransform>().sizeDelta.x, allHeight);
        }


        void Update()
        {

        }

        void OnDestroy()
        {
            // Undoes the state set by Start and by the video flow; -1 means no skin is waiting for
            // a video reward.
            BallMovementManager.Instance.ballSpeedMode = EBallSpeedMode.ByDistance;
            SkinManager.Instance.CurrentVideoSkinId = -1;
            MessageHandler.Instance.removeListener(Messages.TOTAL_COIN_CHANGED, CoinChanged);
            MessageHandler.Instance.removeListener(Messages.SKIN_UPDATED, SkinUpdated);
            MessageHandler.Instance.removeListener(Messages.WATCH_VIDEO_SKIN_SUCCESS, WatchVideoSkinSuccess);
            MessageHandler.Instance.removeListener(Messages.BUY_SKIN_COST_UPDATE, BuySkinCostUpdate);
        }


        public void BackBtnClicked(GameObject obj)
        {
            // Destroy is deferred to the end of the frame, so the remaining lines still run and
            // _playingUI is still reachable.
            Destroy(gameObject);
            WindowManager.Instance.ShowStartUI();
            GameManager.GetInstance().CurrentCameraType = CameraType.NORMAL;
            GameManager.GetInstance().ResetScene();
            BallSnake.Instance.ClearBalls();
            _playingUI.SetActive(true);
            MessageHandler.Instance.notify<bool>(Messages.TOGGLE_SNAKE_SWIPE, true);
        }
        public void BtnGetSkinClicked(GameObject obj)
        {
            WindowManager.Instance.RequestBuySkin();
        }
        private void CoinChanged(params System.Object[] objs)
        {
            _txtCoin.text = GameManager.GetInstance().TotalCoin.ToString();
        }
        private void SkinUpdated(params System.Object[] objs)
        {
            InitUI();
        }

        private void WatchVideoSkinSuccess(params System.Object[] objs)
        {
            // Relies on UISkinNode having stored the skin id when the ad was requested;
            // SKIN_UPDATED is also received by this object, which rebuilds all cells through
            // InitUI.
            SkinManager.Instance.AddWatchVideoTime(SkinManager.Instance.CurrentVideoSkinId);//+1次视频观看;
            MessageHandler.Instance.notify(Messages.SKIN_UPDATED);
        }
        private void BuySkinCostUpdate(params System.Object[] objs)
        {
            _txtCost.text = GameManager.GetInstance().GetCurrentLotteryCost().ToString();
        }
    }
}
