/*
 * Lazy singleton, not a component, that loads UI prefabs through ResLoad into the current scene.
 * Some are added with the scene's AddDialog under a dialog name; others are parented under the
 * scene's UIRoot. It also keeps one static loading overlay that is shown and hidden around network
 * requests. RequestBuySkin checks the coin balance, draws a random skin through SkinManager and
 * asks Network to grant it.
 */
using Scripts.Core.Resource;
using Scripts.Core.Scene;
using Scripts.GameLogic.Managers;
using Scripts.UI;
using UnityEngine;

public class WindowManager
{
    public static WindowManager _instance = null;

    private int _swishCount;

    /// <summary>
    /// Static, so all callers share one overlay. It compares equal to null when no overlay exists
    /// or the last one was destroyed.
    /// </summary>
    public static UILoadProgress _loadingProgress;

    public WindowManager()
    {

    }

    public static WindowManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WindowManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 显示开始游戏界面
    /// </summary>
    public void ShowStartUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/GameStartUI")).GetGameObject();
        // The second argument is the name the scene registers this dialog under.
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GameStartUI");
    }
    /// <summary>
    /// 显示设置界面
    /// </summary>
    public void ShowSettingsUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/UISettings")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"SettingUI");
    }

    /// <summary>
    /// 游戏的教程界面
    /// </summary>
    public void ShowGuideUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/GuideUI")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GuideUI");
    }

    /// <summary>
    /// 游戏的游戏界面
    /// </summary>
    public void ShowPlayingUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/GamePlayingUI")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GamePlayingUI");
    }

    public void ShowUIRank()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/UIRank")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"UIRank");
    }
    /// <summary>
    /// 显示购买界面
    /// </summary>
    public void ShowPurchaseUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/UICharge")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"UICharge");
    }

    /// <summary>
    /// 显示game over界面
    /// </summary>
    public void ShowOverUI()
    {

        GameObject ui = (ResLoad.Get("Prefab/UI/GameOverUI")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GameOverUI");
    }

    public void ShowGameRebornUI()
    {

        GameObject ui = (ResLoad.Get("Prefab/UI/GameRebornUI")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GameRebornUI");
    }

    public void ShowGameChallengeUpdateUI()
    {
        GameObject ui = (ResLoad.Get("Prefab/UI/GameChallengeUpdateUI")).GetGameObject();
        ScenesManager.Instance.CurrentScene().AddDialog(ui,"GameChallengeUpdateUI");
    }

    public void ShowMessageBox(string message)
    {
        UIMessageBox messageBox = ResLoad.Get("Prefab/UI/UIMessageBox", ResideType.InGame).GetGameObject()
            .GetComponent<UIMessageBox>();
        messageBox.SetMessage(message);
        // SetParent with worldPositionStays false keeps the prefab's local position, rotation and
        // scale relative to UIRoot, so the layout built into the prefab is kept.
        messageBox.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void ShowCommentDialog()
    {
        UIComment comment = ResLoad.Get("Prefab/UI/UIComment", ResideType.InGame).GetGameObject()
            .GetComponent<UIComment>();
        comment.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void ShowSkinUI()
    {
        UISkin skin = ResLoad.Get("Prefab/UI/UISkin", ResideType.InGame).GetGameObject()
            .GetComponent<UISkin>();
        skin.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void ShowLottery(int skinId)
    {
        UILottery lottery = ResLoad.Get("Prefab/UI/UILottery", ResideType.InGame).GetGameObject()
            .GetComponent<UILottery>();
        // The skin id is passed to the lottery view before it is attached to the scene.
        lottery.SetSkinId(skinId);
        lottery.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void RequestBuySkin()
    {
        // A player with fewer coins than the current lottery cost gets a confirm box, and nothing
        // is drawn.
        if (GameManager.GetInstance().TotalCoin < GameManager.GetInstance().GetCurrentLotteryCost())
        {
            Instance.ShowConfirmBox("金币不足", "完成更多的挑战来获得金币");
            return;
        }

        int skinId = -1;
        // A player who owns only one skin (at first skin 1) draws with the default argument;
        // otherwise 3 is passed.
        if (SkinManager.Instance.GetCurrentSkins().Count == 1)
        {
            skinId = SkinManager.Instance.GetRandomSkin();
        }
        else
        {
            skinId = SkinManager.Instance.GetRandomSkin( 3);
        }

        // Stored before the -1 check, so CurrentLotterySkin holds -1 when no skins remain.
        SkinManager.Instance.CurrentLotterySkin = skinId;
        if (skinId == -1)
        {
            Instance.ShowMessageBox("皮肤已经抽完了！");
        }
        else
        {
            // The overlay stays up until HideLoadingProgress runs.
            Instance.ShowLoadingProgress();
            Network.Instance.RequestSkin(skinId,Network.RequestSkinCallback);
        }
    }

    public void ShowBuySkin()
    {
        UIBuySkin buyskin = ResLoad.Get("Prefab/UI/UIBuySkin", ResideType.InGame).GetGameObject()
            .GetComponent<UIBuySkin>();
        buyskin.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void ShowConfirmBox(string title, string detail)
    {
        UIConfirmBox confirmBox = ResLoad.Get("Prefab/UI/UIConfirmBox", ResideType.InGame).GetGameObject()
            .GetComponent<UIConfirmBox>();
        confirmBox.SetTitleAndDetail(title, detail);
        confirmBox.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }

    public void ShowDailyReward()
    {
        // No window opens when the reward is not due or there are no reward entries.
        if (!Scripts.GameLogic.Managers.DailyRewardManager.Instance.NeedShowDailyReward() || Scripts.GameLogic.Managers.DailyRewardManager.Instance.dailyInfos.Count == 0)
        {
            return;
        }
        UIDailyReward uiDailyReward = ResLoad.Get("Prefab/UI/UIDailyReward", ResideType.InGame).GetGameObject()
            .GetComponent<UIDailyReward>();
        uiDailyReward.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
    }


    public void ShowLoadingProgress(string msg = "")
    {
        // The first call creates the overlay with msg. Later calls while it exists only reactivate
        // it, and msg is not applied then.
        if(_loadingProgress == null)
        {
            _loadingProgress = ResLoad.Get("Prefab/UI/UILoadProgress", ResideType.InGame).GetGameObject()
            .GetComponent<UILoadProgress>();
            _loadingProgress.SetMessage(msg);
            _loadingProgress.transform.SetParent(ScenesManager.Instance.CurrentScene().UIRoot.transform, false);
        }else
        {
            _loadingProgress.gameObject.SetActive(true);
        }

    }

    public void HideLoadingProgress()
    {
        if (_loadingProgress != null)
        {
            _loadingProgress.gameObject.SetActive(false);
            // After DestroyImmediate, Unity's overloaded == makes the static field compare equal
            // to null, so the next ShowLoadingProgress builds a new overlay.
            MonoBehaviour.DestroyImmediate(_loadingProgress.gameObject);
        }
    }

}
