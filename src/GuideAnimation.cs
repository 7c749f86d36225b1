/*
 * Drives the start and game-over screens and the start of a run. Start resets the global score and
 * game-over flag, then uses DelayToInvoke with zero delay to call GameStart. GameStart asks
 * WindowManager for the start UI and then finds its objects by hierarchy path, so the window must
 * exist before those lookups. StartUITrue begins play, places the snake at the origin and, on a
 * first launch, opens the novice guide. GameOver stops play and fills in the game-over panel the
 * same way, by path, after WindowManager has shown it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuideAnimation : MonoBehaviour
{
    /// <summary>
    /// Single instance returned by GetInstance. Awake assigns it even after logging the error, so
    /// the last object to wake wins.
    /// </summary>
    private static GuideAnimation instance = null;

    public RectTransform finger;

    public GameObject GameStartUI;
    public GameObject GameOverUI;
    public RectTransform GameOverParent;
    public Text scoreText, highScoreText;
    public Text title;
    public Button reStartBtn;


    bool isGuide;

    public bool isShowGameOverUI;

    // Use this for initialization
    void Awake()
    {
        if (instance)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance = this;
    }

    public static GuideAnimation GetInstance()
    {
        return instance;
    }

    public float time = 4;
    void Start()
    {
        GameManager.m_globalIsGameOver = false;
        GameManager.score = 0;
        DelayToInvoke.GetInstance().DelayToCall(new System.Action(delegate ()
        {
            GameStart();
        }), 0);
    }

    IEnumerator DelayRestartGame()
    {
        yield return new WaitForSeconds(time);
    }

    public void StartUITrue()
    {
        isGuide = false;
        SoundManager.GetInstance().PlayStartAudio();
        Destroy(GameStartUI);
        GameManager.GetInstance().moving_Speed = GameManager.move_Speed;
        GameManager.GetInstance().cameraGo = true;
        GameManager.isGameStart = true;
        Scripts.Core.Message.MessageHandler.Instance.notify(Scripts.Core.Message.Messages.GAME_START);

        GameManager.GetInstance().IsNewChallenge = false;
        GameManager.GetInstance().SingleGameTime = 0; //计时重置
        SnakeBalls.BallSnake.Instance.StartGame(Vector3.zero);
        DoGuideLogic();
    }

    public void DoGuideLogic()
    {
        // A missing key reads as 1, so a fresh install shows the guide. NoviceGuideAnimation
        // writes 0 once every tip has been shown.
        int noviceGuide = PlayerPrefs.GetInt("FirstStartGame", 1); //先判断第一次进入游戏
        if (noviceGuide == 1)
        {
            WindowManager.Instance.ShowGuideUI();
        }
    }

    public void StartUIFalse()
    {
        // Resets game state first, then reopens the start screen as on launch.
        GameManager.GetInstance().ResetGame();
        GameStart();
    }

    public void GameStart()
    {
        isGuide = true;
        WindowManager.Instance.ShowStartUI();
        GameStartUI = GameObject.Find("UI_Canvas/GameStartUI");
        finger = GameObject.Find("UI_Canvas/GameStartUI/guide/finger").GetComponent<Image>().rectTransform;
        // Moves the finger to local x = 100 and then to x = -100, 0.6 s each way. SetLoops(-1)
        // repeats this without end.
        Sequence seq = DOTween.Sequence();
        seq.Append(finger.DOLocalMoveX(100, 0.6f));
        seq.Append(finger.DOLocalMoveX(-100, 0.6f));
        seq.SetLoops(-1);
    }

    public void GameOver()
    {
        isShowGameOverUI = true;
        GameManager.isGameStart = false;
        ShowOverUIGo();
    }

    public void ShowOverUIGo()
    {
        WindowManager.Instance.ShowOverUI();
        GameOverUI = GameObject.Find("UI_Canvas/GameOverUI");
        title = GameObject.Find("UI_Canvas/GameOverUI/gameoverParent/Title").GetComponent<Text>();
        scoreText = GameObject.Find("UI_Canvas/GameOverUI/gameoverParent/Score").GetComponent<Text>();
        highScoreText = GameObject.Find("UI_Canvas/GameOverUI/gameoverParent/HighScore").GetComponent<Text>();
        GameOverParent = GameObject.Find("UI_Canvas/GameOverUI/gameoverParent").GetComponent<Image>().rectTransform;
        reStartBtn = GameObject.Find("UI_Canvas/GameOverUI/gameoverParent/Play").GetComponent<Button>();

        scoreText.text = GameManager.score + "";

        // Only a strictly higher score is saved and reported. With 30 against a stored 25, the key
        // becomes 30. A tie at 25 keeps the stored value and reports nothing.
        int highScore = PlayerPrefs.GetInt("HightScore", 0);
        if (GameManager.score > highScore) //检测新纪录
        {
            PlayerPrefs.SetInt("HightScore", GameManager.score);
            GameCenterManager.Instance.ReportScore(GameManager.score);
            highScoreText.text = "记录" + GameManager.score;
        }
        else
        {
            highScoreText.text = "记录" + highScore;
        }

        // Slides the panel to local y = 0 over one second.
        GameOverParent.DOLocalMoveY(0, 1);
    }
}
