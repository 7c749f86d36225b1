/*
 * Drives the start screen. Start wires button handlers and fills the score and coin labels from
 * PlayerPrefs. It also localizes the logos, shifts the layout for one screen size and for the
 * canvas scale, subscribes to challenge, coin and skin-cost messages, and applies the dark or
 * light theme. Button handlers hand off to GameManager, WindowManager and message notifications,
 * and the start and skin buttons destroy this object. Every listener added in Start is removed in
 * OnDestroy, so the two lists must change together. Challenge progress goes through
 * ShowChallengeInfo, which records lastChallengeProgress for the next time this screen starts.
 */
using DG.Tweening;
using Scripts.Core.Message;
using Scripts.Core.Scene;
using SnakeBalls;
using UnityEngine;
using UnityEngine.UI;


public class UIStartGame : MonoBehaviour
{

    public Button _btnSkin;
    public Button _btnStart;
    public Button _btnRank;
    public Button _btnPurchase;
    public Button _btnShop;
    public Button _btnShare;
    public Text _darkHighScore;
    public Text _lightHighScore;
    public Image _imgBest;
    public Button _btnRemoveAd;
    public Image _logo;
    public Image _logoEn;
    public Button _btnSetting;
    public Text _txtCoin;
    public Image _coinBg;
    public Outline _textOutline;
    public Text _textStartGame;
    public Text _textHighScore;
    public Image _imgHighScore;
    public Button _btnBuySkin;

    public UIChallengeInfoPanel challengeInfoPanel;
    
    private int _clickedCount;
    public Image[] _stars;
    public Image _lightDec;

    public GameObject _darkBg;
    public GameObject _lightBg;

    // 随机皮肤提示文本
    public Text _txtSkinCost;


    protected static Network.ProcessData callback;

    // Use this for initialization
    void Start()
    {
        // Loops forever, scaling the start button to 0.9 and back over one second each way.
        _btnStart.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f).SetLoops(-1, LoopType.Yoyo);
        EventTriggerListener.Get(_btnSkin.gameObject).onClick += BtnSkinClicked;
        EventTriggerListener.Get(_btnStart.gameObject).onClick += BtnStartClicked;
        EventTriggerListener.Get(_btnRank.gameObject).onClick += BtnRankClicked;
        EventTriggerListener.Get(_btnPurchase.gameObject).onClick += BtnPurchaseClicked;
        EventTriggerListener.Get(_btnShop.gameObject).onClick += BtnShopClicked;
        EventTriggerListener.Get(_btnShare.gameObject).onClick += BtnShareClicked;
        // Share, rank and remove-ad buttons also get press feedback: BtnDown shrinks them to 0.8
        // and BtnUp restores 1, each over 0.1 seconds.
        EventTriggerListener.Get(_btnShare.gameObject).onDown += BtnDown;
        EventTriggerListener.Get(_btnShare.gameObject).onUp += BtnUp;
        EventTriggerListener.Get(_btnRank.gameObject).onDown += BtnDown;
        EventTriggerListener.Get(_btnRank.gameObject).onUp += BtnUp;
        EventTriggerListener.Get(_btnRemoveAd.gameObject).onDown += BtnDown;
        EventTriggerListener.Get(_btnRemoveAd.gameObject).onUp += BtnUp;
        EventTriggerListener.Get(_btnRemoveAd.gameObject).onClick += BtnRemoveAdClicked;
        EventTriggerListener.Get(_btnSetting.gameObject).onClick += BtnSettingClicked;
        EventTriggerListener.Get(_btnBuySkin.gameObject).onClick += BtnBuySkinClicked;

        // Both high-score labels show the same stored value, 0 if none is saved; the theme block
        // below decides which one is visible.
        _darkHighScore.text = PlayerPrefs.GetInt("HightScore", 0).ToString();
        _lightHighScore.text = PlayerPrefs.GetInt("HightScore", 0).ToString();
        _txtCoin.text = PlayerPrefs.GetInt("TotalCoin", 0).ToString();

        // The comment dialog depends on the flags as they stand before they are reset just below.
        // So on every later start HasPlayed is already true, and the dialog depends only on
        // whether an interstitial was marked shown in between.
        if (GameManager.GetInstance().HasPlayed && !GameManager.GetInstance().HasShowInterstitial)
        {
            CommentManager.Instance.ShowCommentDialog();
        }

        GameManager.GetInstance().HasPlayed = true;
        GameManager.GetInstance().HasShowInterstitial = false;




        // For the Others language, the remove-ad and best images switch to English assets and the
        // English logo is shown; every other language keeps the default images and the regular
        // logo.
        if (LocalizationManager.Instance.Language == LocalizationManager.SystemLanguage.Others)
        {
            Scripts.Core.Resource.AssetRef.SetImage(_btnRemoveAd.GetComponent<Image>(), "Prefab/Titles/btn_ad");
            Scripts.Core.Resource.AssetRef.SetImage(_imgBest.GetComponent<Image>(), "Prefab/Titles/best_en");
            _logoEn.gameObject.SetActive(true);
            _logo.gameObject.SetActive(false);
            // Resizing follows the swap so the best image matches the new sprite's size.
            _imgBest.SetNativeSize();
        }
        else
        {
            _logoEn.gameObject.SetActive(false);
            _logo.gameObject.SetActive(true);
        }




        // Applies only at exactly 1125 by 2436 pixels. It moves buttons up 100 world units and the
        // start button up 150, and it moves the logo down 300 and the coin background down 20.
        if (Screen.width == 1125 && Screen.height == 2436)
        {
            _btnShare.transform.position = new Vector3(_btnShare.transform.position.x, _btnShare.transform.position.y + 100, _btnShare.transform.position.z);
            _btnSetting.transform.position = new Vector3(_btnSetting.transform.position.x, _btnSetting.transform.position.y + 100, _btnSetting.transform.position.z);
            _btnRank.transform.position = new Vector3(_btnRank.transform.position.x, _btnRank.transform.position.y + 100, _btnRank.transform.position.z);
            _btnSkin.transform.position = new Vector3(_btnSkin.transform.position.x, _btnSkin.transform.position.y + 100, _btnSkin.transform.position.z);
            _btnRemoveAd.transform.position = new Vector3(_btnRemoveAd.transform.position.x, _btnRemoveAd.transform.position.y + 100, _btnRemoveAd.transform.position.z);
            _btnStart.transform.position = new Vector3(_btnStart.transform.position.x, _btnStart.transform.position.y + 150, _btnStart.transform.position.z);
            _logo.transform.position = new Vector3(_logo.transform.position.x, _logo.transform.position.y - 300, _logo.transform.position.z);
            _coinBg.transform.position = new Vector3(_coinBg.transform.position.x, _coinBg.transform.position.y - 20, _coinBg.transform.position.z);
        }

        // When the root canvas scale factor exceeds 1, button heights are divided by it, so at
        // factor 2 a button at y 800 moves to y 400. Both logos move up a fixed 200 instead. At
        // the resolution above, the earlier shifts apply first and are then divided too.
        var factor = ScenesManager.Instance.CurrentScene().UIRoot.GetComponent<Canvas>().scaleFactor;
        if (factor > 1)
        {
            _btnShare.transform.position = new Vector3(_btnShare.transform.position.x, _btnShare.transform.position.y / factor, _btnShare.transform.position.z);
            _btnSetting.transform.position = new Vector3(_btnSetting.transform.position.x, _btnSetting.transform.position.y / factor, _btnSetting.transform.position.z);
            _btnRank.transform.position = new Vector3(_btnRank.transform.position.x, _btnRank.transform.position.y / factor, _btnRank.transform.position.z);
            _btnSkin.transform.position = new Vector3(_btnSkin.transform.position.x, _btnSkin.transform.position.y / factor, _btnSkin.transform.position.z);
            _btnRemoveAd.transform.position = new Vector3(_btnRemoveAd.transform.position.x, _btnRemoveAd.transform.position.y / factor, _btnRemoveAd.transform.position.z);
            _btnStart.transform.position = new Vector3(_btnStart.transform.position.x, _btnStart.transform.position.y / factor, _btnStart.transform.position.z);
            _logo.transform.position = new Vector3(_logo.transform.position.x, _logo.transform.position.y + 200, _logo.transform.position.z);
            _logoEn.transform.position = new Vector3(_logoEn.transform.position.x, _logoEn.transform.position.y + 200, _logoEn.transform.position.z);
        }

        _clickedCount = 0;

        // Each listener added here has a matching removeListener in OnDestroy; adding one without
        // the other leaves this component's handler registered after it is destroyed.
        MessageHandler.Instance.addListener(Messages.CHALLENGE_START, OnChallengeStart);
        MessageHandler.Instance.addListener(Messages.CHALLENGE_UPDATE, OnChallengeUpdate);
        MessageHandler.Instance.addListener(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
        MessageHandler.Instance.addListener(Messages.CHALLENGE_REWARD, OnChallengeReward);
        MessageHandler.Instance.addListener(Messages.BUY_SKIN_COST_UPDATE, BuySkinCostUpdate);
        HandleChallengeInfoOnStart();

        MessageHandler.Instance.addListener(Messages.TOTAL_COIN_CHANGED, CoinUpdated);

        WindowManager.Instance.ShowDailyReward();


        // DARK shows the dark score label, the high-score image, the stars and the dark
        // background; LIGHT shows the other set plus the light decoration. Any other mode changes
        // none of these objects.
        if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
        {
            _darkHighScore.gameObject.SetActive(true);
            _lightHighScore.gameObject.SetActive(false);
            _textHighScore.gameObject.SetActive(false);
            _imgHighScore.gameObject.SetActive(true);

            for (int i = 0; i < _stars.Length; ++i)
            {
                _stars[i].gameObject.SetActive(true);
            }
            _lightDec.gameObject.SetActive(false);
            _darkBg.gameObject.SetActive(true);
            _lightBg.gameObject.SetActive(false);
        }
        else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
        {
            _darkHighScore.gameObject.SetActive(false);
            _lightHighScore.gameObject.SetActive(true);
            _textHighScore.gameObject.SetActive(true);
            _imgHighScore.gameObject.SetActive(false);

            for (int i = 0; i < _stars.Length; ++i)
            {
                _stars[i].gameObject.SetActive(false);
            }
            _lightDec.gameObject.SetActive(true);
            _darkBg.gameObject.SetActive(false);
            _lightBg.gameObject.SetActive(true);
        }



        // The start text's outline takes the text's own color.
        _textOutline.effectColor = _textStartGame.color;

        // The buy-skin button shows only when coins cover the current lottery cost, so 100 coins
        // against a cost of 100 shows it. BuySkinCostUpdate repeats this check later.
        if (GameManager.GetInstance().TotalCoin >= GameManager.GetInstance().GetCurrentLotteryCost())
        {
            _btnBuySkin.gameObject.SetActive(true);
        }
        else
        {
            _btnBuySkin.gameObject.SetActive(false);
        }
        _txtSkinCost.text = GameManager.GetInstance().GetCurrentLotteryCost().ToString();
    }

    private void HandleChallengeInfoOnStart()
    {   
        // switch to next challenge if the current one has already been rewarded
        if (GameManager.GetInstance().challengeManager.IsCurrentChallengeRewarded())
        {
            GameManager.GetInstance().challengeManager.SwitchNextChallenge();
        }

        // Animation from last progress to this time if player progress a challenge last play
        if (GameManager.GetInstance().lastChallengeProgress >= 0)
        {
            // The stored value is the animation start and is then overwritten with the current
            // progress inside ShowChallengeInfo.
            ShowChallengeInfo(true, GameManager.GetInstance().lastChallengeProgress, 0.5f);
        }
        else
        {
            ShowChallengeInfo(false, null, 0);
        }
    }

    /// <summary>
    /// A newly started challenge is shown at its current progress without animation.
    /// </summary>
    private void OnChallengeStart(object[] args)
    {
        ShowChallengeInfo(false, null, 0);
    }

    private void OnChallengeUpdate(object[] args)
    {
        // Animation is requested but lastProgress is null, so SetContent receives null as the
        // start value.
        ShowChallengeInfo(true, null, 0);
    }

    private void OnChallengeComplete(object[] args)
    {
        // Completion claims the reward here; switching to the next challenge is done by the
        // CHALLENGE_REWARD handler.
        GameManager.GetInstance().challengeManager.PickUpReward();
    }

    /// <summary>
    /// The challenge id and reward in the message are read but not used. A message with fewer than
    /// two int values throws here.
    /// </summary>
    private void OnChallengeReward(object[] args)
    {
        var challengeId = (int)args[0];
        var reward = (int)args[1];
        GameManager.GetInstance().challengeManager.SwitchNextChallenge();
    }

    /// <summary>
    /// With no current challenge it returns early and lastChallengeProgress is left unchanged.
    /// Without animation, start and end are both challenge.progress, for example 3 and 3; with
    /// animation the start is lastProgress, for example 1 to 3. The current progress is then saved
    /// for HandleChallengeInfoOnStart.
    /// </summary>
    private void ShowChallengeInfo(bool needAnimation, int? lastProgress, float delay)
    {
        var challenge = GameManager.GetInstance().challengeManager.GetCurrentChallenge();
        if (challenge == null)
        {
            return;
        }
        
        challengeInfoPanel.SetContent(challenge, needAnimation ? lastProgress : challenge.progress, challenge.progress, GameManager.GetInstance().IsNewChallenge, delay);

        GameManager.GetInstance().lastChallengeProgress = challenge.progress;
    }

    public void BtnPurchaseClicked(GameObject obj)
    {
        // Only shows a fixed notice; no purchase flow starts.
        WindowManager.Instance.ShowMessageBox("充值功能暂未开放");
    }

    /// <summary>
    /// Opens the skin lottery without destroying this screen, unlike BtnSkinClicked; it runs the
    /// same steps as ShowLotteryUI except setting cameraGo.
    /// </summary>
    public void BtnBuySkinClicked(GameObject obj)
    {
        GameManager.GetInstance().CurrentCameraType = CameraType.SKIN;
        BallSnake.Instance.LaunchSnake(new Vector3(0f, -0f, -1f));
        GameManager.GetInstance().isSkinUIStarted = true;
        GameManager.isGameStart = true;
        MessageHandler.Instance.notify(Messages.HIDE_ITEM, false);
        MessageHandler.Instance.notify(Messages.TOGGLE_SNAKE_SWIPE, false);
        MessageHandler.Instance.notify(Messages.RECYCLE_ITEM);
        WindowManager.Instance.RequestBuySkin();
    }

    public void BtnShopClicked(GameObject obj)
    {
        WindowManager.Instance.ShowPurchaseUI();
    }

    public void BtnSkinClicked(GameObject obj)
    {
        // Destroy takes effect at the end of the frame, so the rest of this method still runs
        // before OnDestroy removes the listeners.
        Destroy(gameObject);
        GameManager.isGameStart = true;

        GameManager.GetInstance().cameraGo = true;

        GameManager.GetInstance().InitFloors();

        GameManager.GetInstance().SetSkinScene();

        MessageHandler.Instance.notify(Messages.START_CAMERA_ANIMATION);

        GameManager.GetInstance().CurrentCameraType = CameraType.SKIN;

        BallSnake.Instance.LaunchSnake(new Vector3(0f, -0f, -1f));
        GameManager.GetInstance().isSkinUIStarted = true;
        MessageHandler.Instance.notify(Messages.HIDE_ITEM, false);

        WindowManager.Instance.ShowSkinUI();

        MessageHandler.Instance.notify(Messages.TOGGLE_SNAKE_SWIPE, false);
        MessageHandler.Instance.notify(Messages.RECYCLE_ITEM);
    }

    public void BtnShareClicked(GameObject obj)
    {
        // Share text is chosen by IsMainLandUser rather than by the localization language used
        // elsewhere on this screen.
        if (GameManager.GetInstance().IsMainLandUser())
        {
            ShareManager.Instance.NativeShare("只有1%的人能玩到1000分", null);
        }
        else
        {
            ShareManager.Instance.NativeShare("Only 1% can get 1000 points", null);
        }

    }

    public void BtnDown(GameObject obj)
    {
        obj.transform.DOScale(0.8f, 0.1f);
    }

    public void BtnUp(GameObject obj)
    {
        obj.transform.DOScale(1f, 0.1f);
    }

    public void BtnRemoveAdClicked(GameObject obj)
    {
        // On the order path the loading indicator is left showing for Network.CreateOrderCallback;
        // only the already-purchased path hides it here.
        WindowManager.Instance.ShowLoadingProgress(string.Empty);

        if (!AdManager.GetInstance().HasRemovedAd)
        {
            Network.Instance.RequestCreateOrder(Network.CreateOrderCallback);
        }
        else
        {
            WindowManager.Instance.HideLoadingProgress();
            // Only Chinese gets the Chinese text; every other language, including Others, gets
            // English.
            if (LocalizationManager.Instance.Language == LocalizationManager.SystemLanguage.Chinese)
            {
                WindowManager.Instance.ShowMessageBox("你已经购买过此项目");
            }
            else
            {
                WindowManager.Instance.ShowMessageBox("You have purchased this product!");
            }
        }
    }

    public void BtnStartClicked(GameObject obj)
    {
        // Switches to the normal camera with swipe enabled. It sets isSkinUIStarted false and
        // sends HIDE_ITEM true, the opposite of the skin paths, and then destroys this screen.
        GameManager.GetInstance().CurrentCameraType = CameraType.NORMAL;
        MessageHandler.Instance.notify(Messages.TOGGLE_SNAKE_SWIPE, true);
        AdManager.GetInstance().RequestBanner();
        GameManager.GetInstance().Initdata();
        GameManager.GetInstance().InitMap();
        GuideAnimation.GetInstance().StartUITrue();
        GameManager.GetInstance().isSkinUIStarted = false;
        MessageHandler.Instance.notify(Messages.HIDE_ITEM, true);

        Destroy(gameObject);
    }

    public void BtnRankClicked(GameObject obj)
    {
        // The loading indicator is not hidden within this method.
        WindowManager.Instance.ShowLoadingProgress(string.Empty);
        GameCenterManager.Instance.ShowRank();
    }

    /// <summary>
    /// Opens the lottery view like BtnBuySkinClicked, and additionally sets cameraGo.
    /// </summary>
    private void ShowLotteryUI()
    {
        GameManager.isGameStart = true;
        GameManager.GetInstance().isSkinUIStarted = true;

        GameManager.GetInstance().cameraGo = true;
        MessageHandler.Instance.notify(Messages.HIDE_ITEM, false);
        MessageHandler.Instance.notify(Messages.TOGGLE_SNAKE_SWIPE, false);
        MessageHandler.Instance.notify(Messages.RECYCLE_ITEM);
        GameManager.GetInstance().CurrentCameraType = CameraType.SKIN;

        BallSnake.Instance.LaunchSnake(new Vector3(0f, -0f, -1f));

        WindowManager.Instance.RequestBuySkin();
    }

    public void BtnSettingClicked(GameObject obj)
    {
        WindowManager.Instance.ShowSettingsUI();
    }

    public void OnDestroy()
    {
        // Removes the same six message and handler pairs that Start registered.
        MessageHandler.Instance.removeListener(Messages.CHALLENGE_START, OnChallengeStart);
        MessageHandler.Instance.removeListener(Messages.CHALLENGE_UPDATE, OnChallengeUpdate);
        MessageHandler.Instance.removeListener(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
        MessageHandler.Instance.removeListener(Messages.CHALLENGE_REWARD, OnChallengeReward);
        MessageHandler.Instance.removeListener(Messages.TOTAL_COIN_CHANGED, CoinUpdated);
        MessageHandler.Instance.removeListener(Messages.BUY_SKIN_COST_UPDATE, BuySkinCostUpdate);
    }

    private void CoinUpdated(params object[] objs)
    {
        // Reads the total from GameManager, not from the message arguments or PlayerPrefs.
        _txtCoin.text = GameManager.GetInstance().TotalCoin.ToString();
    }

    private void BuySkinCostUpdate(params object[] objs)
    {
        // Uses the same threshold as Start: the button is hidden below the cost and shown at or
        // above it, and the cost label is refreshed either way.
        if (GameManager.GetInstance().TotalCoin < GameManager.GetInstance().GetCurrentLotteryCost())
        {
            _btnBuySkin.gameObject.SetActive(false);
        }
        else
        {
            _btnBuySkin.gameObject.SetActive(true);
        }
        _txtSkinCost.text = GameManager.GetInstance().GetCurrentLotteryCost().ToString();
    }
}
