/*
 * Shows the result of the finished challenge and then restarts the game. Start parks the header
 * panel off-screen above, the content at the origin and the coin panel below its edge. It then
 * either claims the completed challenge's reward or restarts at once. The CHALLENGE_REWARD
 * listener is registered before PickUpReward is called, so a message raised during that call is
 * received. The handler fills the old and new cards and runs a coroutine: slide in, fill the bar,
 * fly the coins, wait, slide out and restart. Restarting destroys this object, and OnDestroy then
 * kills the stored tween and removes the listener.
 */
using DG.Tweening;
using Scripts.Core.Message;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeUpdate : MonoBehaviour
{
    public float waitHideTime = 10;

    public RectTransform totalRectTransform;
    public RectTransform panelRectTransform;
    public RectTransform contentRectTransform;
    public Button backgroundButton;
    public UIChallengeInfoPanel lastChallengeInfoPanel;
    public UIChallengeInfoPanel nextChallengeInfoPanel;
    public RectTransform coinPanelRectTransform;
    public Text coinText;
    public UIAnimatedCoins animatedCoins;

    private Tween tween;
    private bool stopShow;
    private float _originalCoinPanelPositionY;
    private int _originalCoin;

    private void Start()
    {
        EventTriggerListener.Get(backgroundButton.gameObject).onClick += OnBackgroundButtonClicked;
        MessageHandler.Instance.addListener(Messages.CHALLENGE_REWARD, OnChallengeReward);

        // On a 1125×2436 screen the coin panel's resting Y is 20 units lower; other sizes keep the
        // authored Y.
        if (Screen.width == 1125 && Screen.height == 2436)
        {
            _originalCoinPanelPositionY = coinPanelRectTransform.anchoredPosition.y - 20.0f;
        }
        else
        {
            _originalCoinPanelPositionY = coinPanelRectTransform.anchoredPosition.y;
        }
        // Parks the panel at half the summed heights. For example, heights of 1920 and 300 give
        // 1110. The coroutine later animates it to 0 and back to this same value.
        panelRectTransform.anchoredPosition = new Vector2(panelRectTransform.anchoredPosition.x, (totalRectTransform.rect.height + panelRectTransform.rect.height) * 0.5f);
        contentRectTransform.anchoredPosition = Vector2.zero;
        // Places the coin panel one panel-height below its anchor until the animation raises it to
        // the saved resting Y.
        coinPanelRectTransform.anchoredPosition = new Vector2(coinPanelRectTransform.anchoredPosition.x, -coinPanelRectTransform.rect.height);
        stopShow = false;
        backgroundButton.gameObject.SetActive(false);
        // Saved before any reward is granted, so the counter first shows the old total and then
        // jumps to TotalCoin after the coin flight starts.
        _originalCoin = GameManager.GetInstance().TotalCoin;

        // 检查是否有已完成的挑战
        // 有则直接领取奖励
        // 没有就开始游戏
        if (GameManager.GetInstance().challengeManager.IsCurrentChallengeCompleted())
        {
            GameManager.GetInstance().challengeManager.PickUpReward();
        }
        else
        {
            RestartGame();
        }
    }

    void OnChallengeReward(params object[] args)
    {
        // Expects args[0] to be the challenge id and args[1] an int reward; any other types throw
        // when unboxed.
        int challengeId = (int)args[0];
        float reward = (int)args[1];

        // 保存上一个挑战
        int lastProgress = GameManager.GetInstance().lastChallengeProgress;
        ChallengeBase currentChallenge = GameManager.GetInstance().challengeManager.GetCurrentChallenge();

        // 切换到下一个挑战
        GameManager.GetInstance().challengeManager.SwitchNextChallenge();
        ChallengeBase nextChallenge = GameManager.GetInstance().challengeManager.GetCurrentChallenge();
        GameManager.GetInstance().lastChallengeProgress = nextChallenge.progress;

        // 填充内容并播放动画
        lastChallengeInfoPanel.SetContent(currentChallenge, lastProgress, false);
        nextChallengeInfoPanel.SetContent(nextChallenge, true);
        coinText.text = _originalCoin.ToString(); 
        StartCoroutine(ShowChallengeAnimation(reward));
    }

    IEnumerator ShowChallengeAnimation(float reward)
    {
        // 打开窗口
        tween = panelRectTransform.DOAnchorPosY(0, 0.5f)
            .SetEase(Ease.OutBack, 0.5f);
        // The header and coin panel slide in together over 0.5 s with a mild overshoot, but only
        // the header tween is awaited.
        coinPanelRectTransform.DOAnchorPosY(_originalCoinPanelPositionY, 0.5f)
            .SetEase(Ease.OutBack, 0.5f);
        yield return tween.WaitForCompletion();
        yield return new WaitForSeconds(0.1f);

        // 播放进度动画
        tween = lastChallengeInfoPanel.progressBar.SetProgressWithAnimation(100.0f / 100, 0);
        yield return tween.WaitForCompletion();
        animatedCoins.StartAnimation();
        coinText.text = GameManager.GetInstance().TotalCoin.ToString();
        yield return new WaitForSeconds(1.5f);

        // 关闭lastChallengeInfoPanel
        tween = contentRectTransform.DOAnchorPosX(panelRectTransform.rect.width, 0.5f);
        yield return tween.WaitForCompletion();
        backgroundButton.gameObject.SetActive(true);

        // 等待
        float elapsedTime = 0.0f;
        // Waits up to waitHideTime seconds (10 by default), ending early once a background tap
        // sets stopShow.
        while (elapsedTime < waitHideTime && !stopShow)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }

        // 隐藏头部UI
        tween = panelRectTransform.DOAnchorPosY((totalRectTransform.rect.height + panelRectTransform.rect.height) * 0.5f, 0.5f)
            .SetEase(Ease.InBack, 0.5f);
        yield return tween.WaitForCompletion();
        // Turns off the main camera's blur. If the camera has no RapidBlurEffect, GetComponent
        // returns null and this line throws.
        GameManager.GetInstance().mainCamera.GetComponent<RapidBlurEffect>().enabled = false;

        // 重启游戏
        RestartGame();
    }

    private void OnBackgroundButtonClicked(GameObject obj)
    {
        stopShow = true;
    }

    /// <summary>
    /// Reached either directly from Start or at the end of the coroutine. Destroying this object
    /// also stops the coroutine.
    /// </summary>
    private void RestartGame()
    {
        GuideAnimation.GetInstance().StartUIFalse();
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        if (tween != null)
        {
            // Only the most recently stored tween is killed here. The listener must be removed
            // because MessageHandler.Instance is a static instance that would otherwise keep
            // calling this object's handler.
            tween.Kill();
        }
        MessageHandler.Instance.removeListener(Messages.CHALLENGE_REWARD, OnChallengeReward);
    }
}
