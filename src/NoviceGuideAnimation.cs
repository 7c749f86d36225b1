/*
 * Runs the first-play tutorial: five tip panels, each shown at most once over a shared mask, with
 * play paused while one is open. A panel opens only while GameManager.isGameStart is true, and
 * opening it sets that flag false. So no second panel can open until a key press, allowed after a
 * one-second delay, hides every panel and resumes play. Update watches how close the snake's main
 * ball is to food, blocks and star blocks. Once every entry of showGuideState is true, the next
 * dismissal saves FirstStartGame as 0 and destroys this object.
 */
using SnakeBalls;
using UnityEngine;
using UnityEngine.UI;

public class NoviceGuideAnimation : MonoBehaviour
{
    public GameObject Guide_1_Control;
    public GameObject Guide_2_TouchFood;
    public GameObject Guide_3_TouchBlock;
    public GameObject Guide_4_TouchStarBlock;
    public GameObject Guide_5_GoodLuck;
    public GameObject Guide_Mask;

    public GameObject[] Guides;

    bool[] showGuideState;
    bool canHideGuide = false;

    void Awake()
    {
        Text tip = Guide_1_Control.transform.Find("Tip").GetComponent<Text>();
        tip.text = "滑动手指控制一条灵活的蛇";

        tip = Guide_2_TouchFood.transform.Find("Tip").GetComponent<Text>();
        tip.text = "收集小球来让蛇变长";

        tip = Guide_3_TouchBlock.transform.Find("Tip").GetComponent<Text>();
        tip.text = "撞到方块会使蛇变短";

        tip = Guide_4_TouchStarBlock.transform.Find("Tip").GetComponent<Text>();
        tip.text = "撞碎星星方块会使蛇无敌一段时间";
        tip = Guide_5_GoodLuck.transform.Find("Tip").GetComponent<Text>();
        tip.text = "祝你好运";

        // One flag per entry in Guides, indexed by the integer value of GUIDETYPE.
        showGuideState = new bool[Guides.Length];
    }

    // Use this for initialization
    void Start()
    {
        // The control tip is requested one second after start. If the run has not started by then,
        // showGuidePanel returns without showing it.
        DelayToInvoke.GetInstance().DelayToCall(new System.Action(delegate ()
            {
                showGuidePanel(GUIDETYPE.CONTROL);
            }), 1);
    }

    void Update()
    {
        // The tips for food, blocks and star blocks show as they come near while the run goes on.
        if (GameManager.isGameStart)
        {
            checkTouchs();
        }
        if (Input.anyKeyDown) //hide当前字面
        {
            if (canHideGuide == false)
            {
                return;
            }
            // All entries are false: one per panel plus the trailing mask slot.
            bool[] g = new bool[Guides.Length + 1];
            setActiveState(g); //all guide hide
            GameManager.isGameStart = true;
            canHideGuide = false;

            bool checkend = true;
            for (int i = 0; i < showGuideState.Length; i++)
            {
                if (showGuideState[i] == false)
                {
                    checkend = false;
                }
            }

            if (checkend)
            {
                Debug.Log("所有引导动画显示完毕");
                PlayerPrefs.SetInt("FirstStartGame", 0);
                PlayerPrefs.Save();
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// The first g.Length - 1 entries map to Guides in order and the last entry drives Guide_Mask,
    /// so g must be one longer than Guides.
    /// </summary>
    private void setActiveState(bool[] g)
    {
        for (int i = 0; i < g.Length - 1; i++)
        {
            Guides[i].SetActive(g[i]);
        }
        Guide_Mask.SetActive(g[g.Length - 1]);
    }

    private bool showGuide(GUIDETYPE guideType)
    {
        // A panel already shown returns false, so the distance checks can call this every frame
        // without reopening a tip.
        if (showGuideState[(int)guideType] == true)
        {
            return false;
        }
        showGuideState[(int)guideType] = true;
        bool[] g = new bool[Guides.Length + 1];
        g[(int)guideType] = true;
        g[Guides.Length] = true; //mask
        setActiveState(g);
        return true;
    }

    private void showGuidePanel(GUIDETYPE guideType)
    {
        // One panel at a time: none opens over a shown one.
        if (GameManager.isGameStart == false)
        {
            return;
        }
        bool showSuccess = showGuide(guideType);
        if (showSuccess) //显示引导面板才停止游戏播放
        {
            GameManager.isGameStart = false;
            canHideGuide = false;
            // Dismissal is enabled only after one second, so a key press just after the panel
            // opens does not close it.
            DelayToInvoke.GetInstance().DelayToCall(new System.Action(delegate ()
            {
                canHideGuide = true;
                Debug.Log("!!!!!");
            }), 1);
        }
    }

    private void checkTouchs()
    {
        // Good luck comes after the food, block and star block tips have been shown.
        if (showGuideState[(int)GUIDETYPE.TOUCHFOOD] && showGuideState[(int)GUIDETYPE.TOUCHBLOCK] && showGuideState[(int)GUIDETYPE.TOUCHSTARBLOCK])
        {
            showGuidePanel(GUIDETYPE.GOODLUCK);
        }
        Transform ballTransform = BallSnake.Instance.MainBall.transform;
        for (int i = 0; i < GameManager.allBlocks.Count; i++)
        {
            if (GameManager.allBlocks[i].gameObject.activeSelf == true)
            {
                // Distances compare only z. With the ball at z = 10, a block at z = 12.5 is 2.5
                // away and opens the block tip. Food opens the tip within 6, and star blocks
                // within 7 when they are fury blocks.
                if (Mathf.Abs(GameManager.allBlocks[i].position.z - ballTransform.position.z) <= 3) //block
                {
                    showGuidePanel(GUIDETYPE.TOUCHBLOCK);
                }
            }
        }

        for (int i = 0; i < GameManager.allFoods.Count; i++)
        {
            if (GameManager.allFoods[i].gameObject.activeSelf == true)
            {
                if (Mathf.Abs(GameManager.allFoods[i].position.z - ballTransform.position.z) <= 6) //food
                {
                    showGuidePanel(GUIDETYPE.TOUCHFOOD);
                }
            }
        }

        for (int i = 0; i < GameManager.allStarBlocks.Count; i++)
        {
            if (GameManager.allStarBlocks[i].gameObject.activeSelf == true)
            {
                if (Mathf.Abs(GameManager.allStarBlocks[i].position.z - ballTransform.position.z) <= 7 && GameManager.allStarBlocks[i].GetComponent<Block>().furyBlock) //starBlock
                {
                    showGuidePanel(GUIDETYPE.TOUCHSTARBLOCK);
                }
            }
        }
    }
}
