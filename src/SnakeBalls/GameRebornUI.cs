/*
 * Runs the game-over screen and offers a paid revive. Start marks the run as over: it fires
 * game-over messages, records tracking events by score band, and shows a title, the score and a
 * saved best score. It also blurs the camera and shows a random tip. If reviving is allowed and a
 * rewarded video is ready, a five-second countdown runs and the revive button plays the video;
 * when REWARD_AD_SUCCESS arrives, ReBornSuccess resumes the run. Otherwise, or when the countdown
 * runs out, every exit goes through ReStartGame, which slides the top panel away and, 0.4 s later,
 * has RestartGameImp reset the score. Both exits destroy this object.
 */
using System.Collections;
using DG.Tweening;
using Scripts.Core.Message;
using Scripts.Core.Resource;
using Scripts.Core.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
    public class GameRebornUI : MonoBehaviour
    {
        public Text gameTip;
        public Button _btnRebornClick;
        public Button _btnAgain;
        public Button _btnAgainNoAds;
        public Transform _imgFillBg;
        public Text rebornNum; // 复活倒计时显示
        public Image imgCountDown;
        public Text evaluationShow;
        public Text scoreShow;

        public Text txtBestScore;

        public Text lightScore;
        public Text lightScoreBg;
        public Image titleBg;

        public GameObject _panelTop;
        public GameObject _panelTopDest;
        public GameObject _panelBottom;
        public GameObject _panelCenter;
        public GameObject _rebornPanel;

        /// <summary>
        /// Seconds left on the revive ring; reset to rebornTimer in Start and lowered every frame
        /// by Update, with no lower bound.
        /// </summary>
        private float leftTime;
        /// <summary>
        /// Set by the first ReStartGame call so that later calls return at once; it is never
        /// cleared, because RestartGameImp destroys this object.
        /// </summary>
        private bool _restarting;
        /// <summary>
        /// Shown only in DARK mode; SetStarPosition writes indices 0 to 3, so for scores up to 999
        /// the array needs at least four entries.
        /// </summary>
        public Image[] _stars;
        public Image _scorebg;
        /// <summary>
        /// Serves both as the coroutine's starting count and as the divisor of the ring's fill
        /// ratio in Update.
        /// </summary>
        const int rebornTimer = 5; // 复活时间

        /// <summary>
        /// One entry is picked at random by ShowGameTips and passed to LocalizationString as a
        /// lookup key, so the text must stay identical to the key.
        /// </summary>
        private string[] _tips = new string[]
        {
            "听说得高分的秘诀是多撞星星砖块",
            "无敌时挑数字最大的砖块来撞",
            "每次和砖块撞击都会加分",
            "不要光顾着吃球，注意选择道路",
            "吃最大的球，撞最小的方块"
        };

        /// <summary>
        /// Alternate pool used by ShowGameTips, with the same key rule as _tips.
        /// </summary>
        private string[] _funMsg = new string[]
        {
            "这只蛇很容易晕，如果你不停的晃它",
            "蛇吃东西会变长，而你吃东西会变胖",
            "撞方块其实很疼，只是这条蛇忍着不说",
            "星星方块的里面是芒果汁",
            "皮肤系统即将到来",
        };


        // Use this for initialization
        void Start()
        {
            ShowGameTips();
            // GameOver runs before the revive branch, so the game-over flags, messages and score
            // display are set whichever branch is taken.
            GameOver();
            leftTime = rebornTimer;
            GameManager.GetInstance().mainCamera.GetComponent<RapidBlurEffect>().enabled = true;

            // Reviving is offered only when both checks pass; the same revive button is wired to
            // TryReborn here and to BtnBackToMenu in the other branch.
            if (GameManager.GetInstance().CanReborn() && AdManager.GetInstance().IsRewardVideoAdsAvaliable())
            {
                EventTriggerListener.Get(_btnRebornClick.gameObject).onClick += TryReborn;
                // Started by name so that StopCoroutine("RebornSnakeOn") in TryReborn and
                // ReStartGame can stop it.
                StartCoroutine("RebornSnakeOn"); // 使蛇复活
                _btnAgain.gameObject.SetActive(true);
                _btnAgainNoAds.gameObject.SetActive(false);

                Network.Instance.ReportAdLog("", Network.AdType.RewardVideo, Network.AdLogType.Show);
            }
            else
            {
                HideCountDown();
                EventTriggerListener.Get(_btnRebornClick.gameObject).onClick += BtnBackToMenu;
                _btnAgain.gameObject.SetActive(false);
                _btnAgainNoAds.gameObject.SetActive(true);
            }

            // Both play-again buttons lead to the restart path; the branch above decides which of
            // them is visible.
            EventTriggerListener.Get(_btnAgain.gameObject).onClick += BtnBackToMenu;
            EventTriggerListener.Get(_btnAgainNoAds.gameObject).onClick += BtnBackToMenu;
            // Removed again in OnDestroy; while this screen exists, a finished rewarded video
            // triggers ReBornSuccess.
            MessageHandler.Instance.addListener(Messages.REWARD_AD_SUCCESS, RewardAdCompleted);

            //多分辨率
            if (Screen.width == 1125 && Screen.height == 2436)
            {
                _panelTop.transform.DOMoveY(_panelTopDest.transform.position.y + 120, 0.6f);
                _panelCenter.transform.position = new Vector3(_panelCenter.transform.position.x,
                    _panelCenter.transform.position.y + 120f, _panelCenter.transform.position.z);
                gameTip.transform.position = new Vector3(gameTip.transform.position.x, gameTip.transform.position.y - 50,
                    gameTip.transform.position.z);
            }
            else
            {
                _panelTop.transform.DOMoveY(_panelTopDest.transform.position.y, 0.6f);
            }

            // For the Others language the title image and the rating text are hidden.
            if (LocalizationManager.Instance.Language == LocalizationManager.SystemLanguage.Others)
            {
                titleBg.gameObject.SetActive(false);
                evaluationShow.gameObject.SetActive(false);
            }

            // DARK shows the stars and scoreShow, and LIGHT shows the score background and the
            // light score texts; any other mode keeps the prefab's own visibility.
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                for (int i = 0; i < _stars.Length; i++)
                {
                    _stars[i].gameObject.SetActive(true);
                }
                _scorebg.gameObject.SetActive(false);
                scoreShow.gameObject.SetActive(true);
                lightScore.gameObject.SetActive(false);
                lightScoreBg.gameObject.SetActive(false);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                for (int i = 0; i < _stars.Length; i++)
                {
                    _stars[i].gameObject.SetActive(false);
                }
                _scorebg.gameObject.SetActive(true);
                scoreShow.gameObject.SetActive(false);
                lightScore.gameObject.SetActive(true);
                lightScoreBg.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows 5, 4, 3, 2, 1 at one-second steps. On each step the panel scale resets to 1 and
        /// shrinks to 0.9 over the second. After the last step it hides the panel and restarts,
        /// then records whether an interstitial was shown.
        /// </summary>
        IEnumerator RebornSnakeOn()
        {
            for (int i = rebornTimer; i > 0;)
            {
                rebornNum.text = i.ToString();
                // Kills the previous pulse first so that two scale tweens never fight over the
                // panel.
                _rebornPanel.transform.DOKill();
                _rebornPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
                _rebornPanel.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f).SetEase(Ease.Linear);
                yield return new WaitForSeconds(1f);
                i--;
            }
            HideCountDown();
            ReStartGame();

            if (AdManager.GetInstance().ShowInterstitial())
            {
                GameManager.GetInstance().HasShowInterstitial = true;
            }
        }

        void OnDestroy()
        {
            // Matches the addListener call in Start.
            MessageHandler.Instance.removeListener(Messages.REWARD_AD_SUCCESS, RewardAdCompleted);
        }

        public void Update()
        {
            leftTime -= Time.deltaTime;
            // Reduces to leftTime / rebornTimer: after 2 s leftTime is 3, so the fill is 3/5 =
            // 0.6. It is computed every frame, even when the countdown panel is hidden.
            imgCountDown.fillAmount = 1f - (rebornTimer - leftTime) / rebornTimer;
        }

        //隐藏倒计时panel
        public void HideCountDown()
        {
            _rebornPanel.gameObject.SetActive(false);
        }

        // 返回主菜单
        public void BtnBackToMenu(GameObject obj)
        {
            // The clicked object is ignored; every button path just starts the guarded restart.
            ReStartGame();
        }

        // 试图复生
        public void TryReborn(GameObject obj)
        {
            // Stops the countdown so it cannot restart the game while the video plays; the blur is
            // also removed before the video.
            StopCoroutine("RebornSnakeOn");
            AdManager.GetInstance().ShowVideoAd();
            HideCountDown();
            GameManager.GetInstance().mainCamera.GetComponent<RapidBlurEffect>().enabled = false;
        }

        /// <summary>
        /// 复生成功
        /// </summary>
        public void ReBornSuccess()
        {
            // Restores the run in GameManager, restarts the music, re-enables play and the score,
            // and requests the next banner and video before this screen is removed.
            GameManager.GetInstance().RebornSuccess();
            GameManager.GetInstance().IsJustReborn = true;
            BallSnake.Instance.OnContinue();
            SoundManager.GetInstance().StopBgmAudio();
            SoundManager.GetInstance().PlayBgmAudio();
            FuryManager.Instance.StartFury();
            GuideAnimation.GetInstance().isShowGameOverUI = false;
            GameManager.isGameStart = true;
            MessageHandler.Instance.notify(Messages.TOGGLE_SCORE, true);
            AdManager.GetInstance().RequestBanner();
            AdManager.GetInstance().RequestVideoAd();


            // Destroying the object also runs OnDestroy, which removes the reward listener.
            Destroy(gameObject);
        }

        public void GameOver()
        {
            GuideAnimation.GetInstance().isShowGameOverUI = true;
            GameManager.isGameStart = false;
            MessageHandler.Instance.notify(Messages.TOGGLE_SCORE, false);
            MessageHandler.Instance.notify(Messages.GAME_RESULT);
            // The Tenjin event fires for any score above 50. The one-time events below go by band:
            // 51–100 records SCORE_50, 101–200 SCORE_100, 201–500 SCORE_200 and above 500
            // SCORE_500; a score of 150, for example, records SCORE_100. Scores of 50 or less
            // record neither kind.
            if (GameManager.score > 50)
            {
                TrackingManager.Instance.TenjinEvent(TrackingManager.TenjinEventType.SCORE_50);
            }

            if (GameManager.score > 50 && GameManager.score <= 100)
            {
                TrackingManager.Instance.RecordEventOneTime(TrackingManager.AdTrackingType.SCORE_50);
            }
            else if (GameManager.score > 100 && GameManager.score <= 200)
            {
                TrackingManager.Instance.RecordEventOneTime(TrackingManager.AdTrackingType.SCORE_100);
            }
            else if (GameManager.score > 200 && GameManager.score <= 500)
            {
                TrackingManager.Instance.RecordEventOneTime(TrackingManager.AdTrackingType.SCORE_200);
            }
            else if (GameManager.score > 500)
            {
                TrackingManager.Instance.RecordEventOneTime(TrackingManager.AdTrackingType.SCORE_500);
            }

            ShowEvaluationUI();
        }

        public void ShowEvaluationUI()
        {
            // Title bands: below 50 is title_1, 50–199 title_2, 200–499 title_3, 500–999 title_4
            // and 1000 or more title_5; a score of 320, for example, gets title_3.
            if (GameManager.score < 50)
            {
                evaluationShow.text = "呆头蛇";
                AssetRef.SetImage(titleBg, "Prefab/Titles/title_1");
            }
            else if (GameManager.score < 200)
            {
                evaluationShow.text = "木头蛇";
                AssetRef.SetImage(titleBg, "Prefab/Titles/title_2");
            }
            else if (GameManager.score < 500)
            {
                evaluationShow.text = "石头蛇";
                AssetRef.SetImage(titleBg, "Prefab/Titles/title_3");
            }
            else if (GameManager.score < 1000)
            {
                evaluationShow.text = "砖头蛇";
                AssetRef.SetImage(titleBg, "Prefab/Titles/title_4");
            }
            else
            {
                evaluationShow.text = "铁头蛇";
                AssetRef.SetImage(titleBg, "Prefab/Titles/title_5");
            }

            // The "HightScore" key must stay spelled this way to read scores already saved under
            // it; the value is only raised, never lowered.
            int highScore = PlayerPrefs.GetInt("HightScore", 0);
            if (GameManager.score > highScore)
            {
                PlayerPrefs.SetInt("HightScore", GameManager.score);
            }

            string scoreText = GameManager.score + string.Empty;
            //显示最高分的星星
            SetStarPosition(GameManager.score);
            // 显示最高分
            string highScString = PlayerPrefs.GetInt("HightScore", 0).ToString();
            scoreShow.text = scoreText;
            lightScore.text = scoreText;
            lightScoreBg.text = scoreText;
            // The format string is localized as a key, and its {0} receives the best score.
            txtBestScore.text = string.Format(LocalizationManager.Instance.LocalizationString("最高得分:   {0}"),
                highScString);
        }

        //根据当前分数来确定显示几颗星星
        void SetStarPosition(int score)
        {
            // Scores above 9999 and scores from 1000 to 9999 leave the stars where they are.
            if (score > 9999)
            {
                return;
            }
            if (score > 999)
            {
            }
            else if (score > 99)
            {
                // Three-digit scores get the widest spread (±190 and ±240 on x), so the stars
                // flank the longer number.
                _stars[0].transform.localPosition = new Vector3(-190, -100, 0);
                _stars[1].transform.localPosition = new Vector3(190, -100, 0);
                _stars[2].transform.localPosition = new Vector3(-240, -44, 0);
                _stars[3].transform.localPosition = new Vector3(240, -44, 0);
            }
            else if (score > 9)
            {
                // Two-digit scores use ±140 and ±180.
                _stars[0].transform.localPosition = new Vector3(-140, -100, 0);
                _stars[1].transform.localPosition = new Vector3(140, -100, 0);
                _stars[2].transform.localPosition = new Vector3(-180, -44, 0);
                _stars[3].transform.localPosition = new Vector3(180, -44, 0);
            }
            else
            {
                // Single-digit scores, and any negative score, use the tightest spread of ±90 and
                // ±120.
                _stars[0].transform.localPosition = new Vector3(-90, -100, 0);
                _stars[1].transform.localPosition = new Vector3(90, -100, 0);
                _stars[2].transform.localPosition = new Vector3(-120, -44, 0);
                _stars[3].transform.localPosition = new Vector3(120, -44, 0);
            }
        }

        void RewardAdCompleted(params object[] objs)
        {
            // The message arguments are ignored; any REWARD_AD_SUCCESS while this screen exists
            // revives the snake.
            ReBornSuccess();
        }

        // 刷新分数从头开始游戏
        public void RestartGameImp()
        {
            // The game counter is raised before ShowInterstitial is asked; the music restarts only
            // when no interstitial was shown.
            AdManager.GetInstance().LastAdGameInterval++;
            if (AdManager.GetInstance().ShowInterstitial())
            {
                GameManager.GetInstance().HasShowInterstitial = true;
            }
            else
            {
                SoundManager.GetInstance().StopBgmAudio();
                SoundManager.GetInstance().PlayBgmAudio();
            }

            MessageHandler.Instance.notify(Messages.GAME_END);

            // Must run before the score is zeroed below, so that it reports the finished run's
            // score.
            Network.Instance.ReportGameResult(GameManager.score, GameManager.GetInstance().SingleGameTime,
                GameManager.GetInstance().CurrentRebornTime);
            GameManager.GetInstance().ResetRebornTime();
            GuideAnimation.GetInstance().isShowGameOverUI = false;
            int lastScore = GameManager.score;
            GameManager.score = 0;
            // Sends minus the old score as a change so that listeners bring their totals to zero;
            // a score of 230, for example, sends -230.
            MessageHandler.Instance.notify(Messages.SCORE_CHANGED, -lastScore);
            //有挑战任务此时更新任务界面
            if (GameManager.GetInstance().challengeManager.IsCurrentChallengeCompleted())
            {
                WindowManager.Instance.ShowGameChallengeUpdateUI();
            }
            else
            {
                GuideAnimation.GetInstance().StartUIFalse();
                GameManager.GetInstance().mainCamera.GetComponent<RapidBlurEffect>().enabled = false;
            }
            Destroy(gameObject);
        }

        public void ShowGameTips()
        {
            // Roughly even odds between a gameplay tip and a fun fact.
            bool showTip = Random.Range(0.0f, 1.0f) > 0.5 ? true : false;
            int index = 0;
            string prefix = string.Empty;
            string message = string.Empty;
            if (showTip)
            {
                // Random.Range with ints excludes its upper bound, so the index always stays
                // inside the array.
                index = Random.Range(0, _tips.Length);
                message = _tips[index];
                prefix = "小提示：";
            }
            else
            {
                index = Random.Range(0, _funMsg.Length);
                prefix = "你知道吗？";
                message = _funMsg[index];
            }

            // The prefix and the message are localized separately and then joined.
            string tipStr = LocalizationManager.Instance.LocalizationString(prefix) +
                            LocalizationManager.Instance.LocalizationString(message);
            gameTip.text = tipStr;
        }

        public void ReStartGame()
        {
            // Runs once: a second tap, or the countdown, within the delay below is ignored.
            if (_restarting)
            {
                return;
            }
            _restarting = true;
            // Moves the panel up by its own height times the canvas scale factor, which turns the
            // layout size into world units, over 0.6 s.
            _panelTop.transform.DOMoveY(
                _panelTop.transform.position.y + _panelTop.GetComponent<RectTransform>().sizeDelta.y *
                ScenesManager.Instance.CurrentScene().UIRoot.GetComponent<Canvas>().scaleFactor, 0.6f);
            HideCountDown();
            StopCoroutine("RebornSnakeOn");
            // The 0.4 s delay lets the slide play before RestartGameImp resets the game and
            // destroys this object.
            DelayToInvoke.GetInstance().DelayToCall(() => { RestartGameImp(); }, 0.4f);
        }
    }
}
