/*
 * Drives one skin tile in the skin list. Start wires the tile button, listens for SKIN_CHANGED and
 * draws the tile through InitUI, which calls UpdateSkinInfoNode. That method redraws the border,
 * thumbnail, colours, lock, video count and new badge from SkinManager, and it runs again on every
 * SKIN_CHANGED. Tapping an owned skin selects it and broadcasts SKIN_CHANGED. Tapping a locked
 * skin either starts a rewarded video, storing the skin id for the screen that credits the view,
 * or opens the buy window.
 */
using Scripts.Core.Message;
using Scripts.Core.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UISkinNode : MonoBehaviour
    {
        public Image _ball;
        public GameObject _ballNode;
        public Button _btnSkin;
        public int _skinId;
        public Image _skinBoarder;
        public Image _iconLock;
        public Image _skinBoarderDisable;
        public Image _cellBackground;
        public Image _newIcon;
        public Image _snakeImage;
        public Text _videoTime;
        public Image _imgVideo;
        void Start()
        {
            // Runtime listeners are cleared before SkinBtnClicked is added, so a repeated Start
            // does not make one tap call it twice.
            Button button = _btnSkin.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                SkinBtnClicked();
            });
            MessageHandler.Instance.addListener<int>(Messages.SKIN_CHANGED, UpdateSkinInfoNode);
            InitUI();

            // Owned tiles get the bright background and an untinted thumbnail; locked tiles get a
            // darker background and a tinted thumbnail, for each scene mode.
            if (SkinManager.Instance.HasThisSkin(_skinId))
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.11372549f, 0.21176471f, 0.5254902f, 1f);
                    _snakeImage.color = new Color(1f, 1f, 1f, 1f);
                }
                else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.11372549f, 0.5176471f, 0.4509804f,1f);
                    _snakeImage.color = new Color(1f, 1f, 1f, 1f);
                }
            }
            else
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.08235294f, 0.15686275f, 0.3764706f, 1f);
                    _snakeImage.color = new Color(0.302f, 0.376f, 0.631f, 1f);
                }
                else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.05490196f, 0.2784314f, 0.24313726f, 1f);
                    _snakeImage.color = new Color(0.05490196f, 0.2784314f, 0.24313726f, 1f);
                }
            }
        }

        void Update()
        {

        }
        void InitUI()
        {
            Skin skin = SkinManager.Instance.GetSkinById(_skinId);
            if (SkinManager.Instance.HasThisSkin(_skinId))
            {
                _iconLock.gameObject.SetActive(false);
            }
            else
            {
                _iconLock.gameObject.SetActive(true);
            }
            UpdateSkinInfoNode();
        }

        public void SkinBtnClicked()
        {
            // SWITCH_SKIN goes out before the selection changes; SKIN_CHANGED then carries the new
            // id, so every node redraws its border and every cell redraws its count.
            if (SkinManager.Instance.HasThisSkin(_skinId))
            {
                MessageHandler.Instance.notify(Messages.SWITCH_SKIN);
                SkinManager.Instance.SelectedSkinId = _skinId;
                MessageHandler.Instance.notify<int>(Messages.SKIN_CHANGED, _skinId);
            }
            else
            {
                // A positive count is the number of video views still needed; zero or less sends
                // the player to the buy window instead.
                int neededTime = SkinManager.Instance.GetNeedWatchVideoTime(_skinId);
                if (neededTime > 0)
                {
                    if (AdManager.GetInstance().IsRewardVideoAdsAvaliable())
                    {
                        AdManager.GetInstance().ShowVideoAd();
                        // Stored so the WATCH_VIDEO_SKIN_SUCCESS handler in UISkin can credit this
                        // skin; UISkin resets it to -1 when it closes.
                        SkinManager.Instance.CurrentVideoSkinId = _skinId;
                    }
                    else
                    {
                        // When no video ad is ready, a message box is shown and no skin id is
                        // recorded.
                        WindowManager.Instance.ShowMessageBox("视频广告没有准备好");
                    }
                }
                else
                {
                    WindowManager.Instance.ShowBuySkin();
                }
            }
        }

        void OnDestroy()
        {
            MessageHandler.Instance.removeListener(Messages.SKIN_CHANGED, UpdateSkinInfoNode);
        }
        /// <summary>
        /// objs is ignored, so the method works both as the SKIN_CHANGED listener and as a direct
        /// call from InitUI.
        /// </summary>
        public void UpdateSkinInfoNode(params System.Object[] objs)
        {
            // The selected skin shows the normal border, and every other tile shows the disabled
            // one.
            if (SkinManager.Instance.IsSkinSecleted(_skinId))
            {
                _skinBoarder.gameObject.SetActive(true);
                _skinBoarderDisable.gameObject.SetActive(false);
            }
            else
            {
                _skinBoarder.gameObject.SetActive(false);
                _skinBoarderDisable.gameObject.SetActive(true);
            }
            // For example, skin id 7 loads "Prefab/SkinSmall/skin_s_7".
            _snakeImage.SetImage(string.Format("Prefab/SkinSmall/skin_s_{0}",_skinId));
            Skin skin = SkinManager.Instance.GetSkinById(_skinId);
            int time = SkinManager.Instance.GetNeedWatchVideoTime(_skinId);
            if (SkinManager.Instance.HasThisSkin(_skinId))
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.11372549f, 0.21176471f, 0.5254902f, 1f);
                    _snakeImage.color = new Color(1f, 1f, 1f, 1f);
                }
                else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.11372549f, 0.5176471f, 0.4509804f,1f);
                    _snakeImage.color = new Color(1f, 1f, 1f, 1f);
                }
                _snakeImage.color = new Color(1f, 1f, 1f, 1f);
                _iconLock.gameObject.SetActive(false);
            }
            else
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.08235294f, 0.15686275f, 0.3764706f, 1f);
                    _snakeImage.color = new Color(0.302f, 0.376f, 0.631f, 1f);
                }
                else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
                {
                    _cellBackground.GetComponent<Image>().color = new Color(0.05490196f, 0.2784314f, 0.24313726f, 1f);
                    _snakeImage.color = new Color(0.05490196f, 0.2784314f, 0.24313726f, 1f);
                }
                _iconLock.gameObject.SetActive(true);
            }
            // Must run after the lock toggle above: a locked skin that still needs views shows the
            // count and video icon in place of the lock, e.g. "3" with 3 views left.
            if (time > 0 && !SkinManager.Instance.HasThisSkin(_skinId))
            {
                _videoTime.gameObject.SetActive(true);
                _videoTime.text = time.ToString();
                _imgVideo.gameObject.SetActive(true);
                _iconLock.gameObject.SetActive(false);
            }
            else
            {
                _videoTime.gameObject.SetActive(false);
                _imgVideo.gameObject.SetActive(false);
            }

            // The new badge appears only on skins that are both owned and marked new.
            if (SkinManager.Instance.IsNewSkin(_skinId) && SkinManager.Instance.HasThisSkin(_skinId))
            {
                _newIcon.gameObject.SetActive(true);
            }
            else
            {
                _newIcon.gameObject.SetActive(false);
            }
        }
    }
}
