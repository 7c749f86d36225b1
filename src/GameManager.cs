/*
 * Builds an endless track ahead of a ball snake row by row, recycles the rows left behind, and
 * holds session state such as coins, revive count, timestamps, scene mode and the singleton
 * instance. LoadRowData draws abstract rows of RowData from countdowns for interval lines,
 * barrages and two opening phases. It keeps a two-row lookahead so each new row can see the row
 * before it. InitRowWithData turns one such row into blocks, walls and foods held in a stack of
 * MapNode, and appends that stack to a FIFO queue. InitMap fills the queue at start; UpdatePath
 * then recycles the oldest line and appends a new one as the main ball moves forward in z. Eight
 * floor tiles leapfrog forward in the same way, and message listeners registered in Start let
 * other code hide the light plane or return every map item to its pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Scripts.Core.Scene;
using Scripts.GameLogic.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SnakeBalls;
using Scripts.Core.Message;
using Scripts.UI;
using Scripts.Utils;
using Random = UnityEngine.Random;
using System.Linq;

[SerializeField]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by GetInstance; a second Awake logs an error but still replaces
    /// it.
    /// </summary>
    private static GameManager instance = null;
    public Dictionary<int, MapNode> MapNodeDic;

    public GameObject gameOverUI;
    public GameObject gameStartUI;
    public bool isSkinUIStarted;
    public GameObject _darkPanel;
    public GameObject _lightPanel;

    /// <summary>
    /// Chooses between the dark and light camera colour, panel and particle sets in Start, and
    /// which particle set UpdatePath moves.
    /// </summary>
    private SceneMode _sceneMode = SceneMode.DARK;

    // 生成的 X 的数量
    public int row;
    /// <summary>
    /// Number of cells InitRowWithData fills per line, also the floor width. row, just above, is
    /// the number of node lines the restore queue holds, and node codes wrap modulo row.
    /// </summary>
    public int columns;

    // 背景行
    public List<List<GameObject>> cube_Group;

    // 背景层
    public Transform cube_Layer;

    // 魔方的预制件路径
    private const string MAPNODE_PREFAB_PATH = "Prefab/MapNode";
    private const string FLOOR_PREFAB_PATH = "Prefab/Floor";

    // 小球连体数量
    public int snake_Length;

    // 光源
    public Light _directionLight;

    public Camera CanvasCamera;

    /// <summary>
    /// Loaded from the "TotalCoin" preference in Start and written back by ChangeCoin.
    /// </summary>
    private int _totalCoin;

    private int _buySkinTime;

    // 全局小球是否到达路障，游戏是否结束
    public static bool isGameStart = false;
    public bool _isSpeedUp;

    // 游戏分数
    public static int score = 0;

    /// <summary>
    /// Accumulated in Update only while a game runs and the snake has balls.
    /// </summary>
    private float _singleGameTime = 0f;

    private CameraType _cameraType;

    public bool HasShowInterstitial;
    public bool _isJustReborn = false;

    // 速度
    public const float move_Speed = 3.66f;

    public float moving_Speed;

    public int interval_Num;
    public GameObject fakeLightPlane;
    public GameObject mainCamera;

    public Text scoreText;

    public bool HasPlayed;
    public static GameObject flashBlockInstance = null;

    /// <summary>
    /// Filled by CreateBlock and CreateFood; a transform is added only once even when its pooled
    /// object comes back.
    /// </summary>
    public static List<Transform> allBlocks = new List<Transform>();
    public static List<Transform> allStarBlocks = new List<Transform>();
    public static List<Transform> allFoods = new List<Transform>();

    public bool IsCameraNeedFollow = true;
    public Color[] blockColors;

    public Material[] blockMaterials;

    [Range(0F, 1F)] public float randomBoxProbability_Barrier;

    [Range(0F, 1F)] public float randomBoxProbability_Food;
    [Range(0F, 1F)] public float randomBoxProbability_Wall;
    private int selectNum = 0;

    private int barrierCountNum = 0;

    // 狂暴块数量
    private int furyCount;

    /// <summary>
    /// Raised and cleared by the FuryManager handlers set up in Awake. While it is true,
    /// LoadRowData places no fury block. furyCount, just above, counts fury starts and raises the
    /// next fury block value.
    /// </summary>
    private bool m_isfuryState = false;

    // 无选项持续时间
    private float elapsedTimeWithoutOption;
    /// <summary>
    /// Number of rows LoadRowData has generated since Initdata. It is matched against the
    /// starting-phase ball coordinates.
    /// </summary>
    private int currentLine;
    /// <summary>
    /// Height chosen by the last SelectNextIntervalHeight call; only written here.
    /// </summary>
    private int currentIntervalHeight;
    /// <summary>
    /// Counts down once per generated row. A row that takes it to 0 or below is an interval line,
    /// and a row that takes it to 1 is the ready row, where walls stop being carried forward.
    /// </summary>
    private int lineRemainingBeforeNextBlockLine;
    /// <summary>
    /// Counts down once per interval line; an interval line that takes it to 0 or below is a
    /// barrage. Initdata sets it to 0, so the first interval line after a reset is always a
    /// barrage.
    /// </summary>
    private int blockLineRemainingBeforeNextBarrage;
    /// <summary>
    /// Number of ordinary interval lines between two barrages. It is used to spot the first and
    /// last of them.
    /// </summary>
    private int currentBlockLineCountBetweenBarrage;
    /// <summary>
    /// Lookahead buffer of generated rows. LoadRowData tops it up to two entries and hands out the
    /// oldest one.
    /// </summary>
    public List<List<RowData>> m_data;
    private bool _inReview;

    public ParticleSystem[] mDarkParticles;
    public ParticleSystem[] mLightParticles;

    /// <summary>
    /// Starting phase: until the first barrage only preset balls appear. Second phase: after that
    /// barrage and through the next interval line, no balls, bars or non-barrage blocks are
    /// generated.
    /// </summary>
    private bool startingPhase = false;
    private bool secondPhase = false;

    /// <summary>
    /// Settings for the opening stretch. intervalHeight is both the first countdown and the number
    /// of rows that can hold preset balls. ballCount is how many distinct cells in those rows get
    /// one.
    /// </summary>
    [Serializable]
    public class StartingPhase
    {
        public int intervalHeight = 5;
        public int ballCount = 3;
    }
    [Serializable]
    public class SecondPhase
    {
        public int intervalHeight = 3;
    }

    /// <summary>
    /// Inspector-tunable instances read by Initdata and by LoadRowData at the phase switch.
    /// </summary>
    public StartingPhase startingPhaseNum = new StartingPhase();
    public SecondPhase secondPhaseNum = new SecondPhase();

    /// <summary>
    /// Width of the generated row data. InitRowWithData reads the first columns entries, so this
    /// must be at least columns.
    /// </summary>
    public int column = 5;
    /// <summary>
    /// Ball cells picked at random by Initdata, as (row since reset, column) pairs.
    /// </summary>
    private HashSet<Coordinates> startingPhaseBallCoordinates = new HashSet<Coordinates>();

    /// <summary>
    /// Value-equality key for startingPhaseBallCoordinates, so a freshly built instance finds a
    /// stored one in the set.
    /// </summary>
    public class Coordinates
    {
        private int i;
        private int j;

        public Coordinates(int i, int j)
        {
            this.i = i;
            this.j = j;
        }

        /// <summary>
        /// Equal only to another Coordinates with the same i and j; null and other types give
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var coord = obj as Coordinates;
            if (coord == null)
            {
                return false;
            }

            return i == coord.i && j == coord.j;
        }

        /// <summary>
        /// XOR of both parts. (1,2) and (2,1) share a hash, but Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return i ^ j;
        }
    }

    /// <summary>
    /// One cell of a generated row: its kind and a number, which is the block or fury value, the
    /// food amount, or 0 for walls.
    /// </summary>
    public struct RowData
    {
        public DATATYPE flag;
        public int value;

        public RowData(DATATYPE flag, int value)
        {
            this.flag = flag;
            this.value = value;
        }
    }

    public bool cameraGo = false;

    public float cubeUpDistance = 10f;
    public float cubeUpDuration = 0.3f;

    private Vector3 tempPos;
    /// <summary>
    /// Cleared by InitMap and not read elsewhere here.
    /// </summary>
    private int restoreRow = 0;
    /// <summary>
    /// Z position of the most recently built line. InitMap sets it to each populated row index, and
    /// UpdatePath increments it before each new line.
    /// </summary>
    private int currentMapRow;
   
    /// <summary>
    /// Eight floor tiles created once by InitFloors and then moved forward by UpdateFloorPos.
    /// </summary>
    private List<GameObject> floorTotals;
    private int lastFloorIndex = 0;

    /// <summary>
    /// Node lines in build order, oldest first. InitMap keeps it at row entries, and UpdatePath
    /// dequeues one line for every line it enqueues.
    /// </summary>
    public Queue<Stack<MapNode>> _ToBeRestoreList = new Queue<Stack<MapNode>>();

    /// <summary>
    /// Empty node stacks returned by RestoreMapNodeLine for reuse.
    /// </summary>
    public Stack<Stack<MapNode>> _MapNodeLinePool = new Stack<Stack<MapNode>>();

    /// <summary>
    /// MapNodes whose items were released by ResetItemsInRow, reused by CreateMapNode.
    /// </summary>
    public Stack<MapNode> _MapNodePool = new Stack<MapNode>();

    private int _appId = 5;//2: 主版 5: BA版
    private string _beginTime = string.Empty;
    private string _endTime = string.Empty;

    /// <summary>
    /// Bounds, inclusive, for the number of ordinary interval lines between barrages;
    /// SelectNextBarrage adds 1 to the max for Unity's exclusive integer Random.Range.
    /// </summary>
    public int barragePeriodMin = 1;
    public int barragePeriodMax = 3;
    /// <summary>
    /// Inclusive bounds for the rows between interval lines after the opening phases.
    /// </summary>
    public int intervalHeightMin = 1;
    public int intervalHeightMax = 3;
    /// <summary>
    /// Inclusive bounds for how many non-adjacent block columns an ordinary interval line gets.
    /// </summary>
    public int blockLineCountMin = 1;
    public int blockLineCountMax = 3;
    /// <summary>
    /// Chance that a non-block cell outside the opening phases gets a food.
    /// </summary>
    public float intervalBallProbability = 0.1f;
    /// <summary>
    /// Inclusive range for random block values. Barrage special columns, first and last block lines
    /// and the starting phase may lower both ends.
    /// </summary>
    public int minBlockValue = 1;
    public int maxBlockValue = 50;
    /// <summary>
    /// Fraction of the balls behind the head used as the value cap on a barrage's special column;
    /// the next factor applies instead on the first and last block lines.
    /// </summary>
    public float minBarrageBlockValueFactor = 0.5f;
    public float minFirstAndLastBlockLineValueFactor = 0.25f;

    /// <summary>
    /// Per-cell chance of a bar, or wall, on an ordinary interval line, never in the last column.
    /// </summary>
    public float barProbability = 0.5f;

    /// <summary>
    /// Fury block value starts at the min, grows by the step per fury started, and is clamped to
    /// the max.
    /// </summary>
    public float startFuryValueMin = 25f;
    public float startFuryValueMax = 50f;
    public int startFuryValueIncreaseStep = 5;
    public float furyProbability = 0.3f;

    /// <summary>
    /// Seconds that must pass with no special block placed or fury change before a fury block may
    /// appear.
    /// </summary>
    public float furyOptionPeriod = 10f;
    public Vector3 foodScale = new Vector3(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Offsets added to a cell's position. The wall's x of 0.5 puts it on the right edge of its
    /// cell, between column i and i+1.
    /// </summary>
    public Vector3 foodLocation = new Vector3(0f, -0.2f, 0.5f);
    public Vector3 blockScale = new Vector3(0.95f, 0.5f, 1f);
    public Vector3 blockPosition = new Vector3(0f, -0.2f, 0.5f);
    public Vector3 wallScale = new Vector3(0.05f, 0.5f, 1f);
    public Vector3 wallPosition = new Vector3(0.5f, -0.2f, 1.5f);

    // 没到这个距离时，方块数值按距离比例缩小
    public float m_NormalValueNeedDistance = 150.0f;

    /// <summary>
    /// While true, UpdatePath neither builds rows nor moves particles and the light plane.
    /// </summary>
    public static bool m_globalIsGameOver = false;

    public SceneMode SceneMode
    {
        get { return _sceneMode; }
        set { _sceneMode = value; }
    }

    public int TotalCoin
    {
        get { return _totalCoin; }
        set { _totalCoin = value; }
    }

    public int BuySkinTime
    {
        get { return _buySkinTime; }
        set { _buySkinTime = value; }
    }

    public float SingleGameTime
    {
        get { return _singleGameTime; }
        set { _singleGameTime = value; }
    }

    public CameraType CurrentCameraType
    {
        get { return _cameraType; }
        set { _cameraType = value; }
    }

    public bool IsJustReborn
    {
        get { return _isJustReborn; }
        set { _isJustReborn = value; }
    }

    public bool InReview
    {
        get { return _inReview; }
        set { _inReview = value; }
    }

    // 这一把游戏复活的次数
    private int _currentRebornTime;

    public int CurrentRebornTime
    {
        get { return _currentRebornTime; }
        set { _currentRebornTime = value; }
    }

    public string BeginTime
    {
        get { return _beginTime; }
        set { _beginTime = value; }
    }

    public string EndTime
    {
        get { return _endTime; }
        set { _endTime = value; }
    }

    public ChallengeManager challengeManager = new ChallengeManager();

    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0; an unset key reads as 1, so it is true on first run.
    /// </summary>
    public bool IsNewChallenge
    {
        get { return PlayerPrefs.GetInt("IsNewChallenge", 1) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("IsNewChallenge", value ? 1 : 0); }
    }

    /// <summary>
    /// Z threshold for building the next line. It starts at 11, UpdatePath raises it by one per
    /// line built, and ResetGame puts it back to 11.
    /// </summary>
    int countForAddCube = 11;
    public Vector3 cellSize = new Vector3(1.0f, 1.0f, 1.0f);

    public int lastChallengeProgress = -1;

    /// <summary>
    /// Row lists given back by DestroyRowData and reused by CreateRowData.
    /// </summary>
    private Stack<List<RowData>> _rowDataPool = new Stack<List<RowData>>();

    /// <summary>
    /// Returns whichever instance ran Awake last, or null before any has.
    /// </summary>
    public static GameManager GetInstance()
    {
        return instance;
    }

    // 行内没有方块，或方块不能移动时，才可生成食物
    private bool CanProduceFood(List<RowData> targetV)
    {
        // Foods are allowed when the row has no block-type cell, or when its blocks cannot slide
        // because both end cells are blocks. A row with a block in the middle and open ends gets
        // no food.
        bool cubeExist = false;
        for (int i = 0; i < targetV.Count; i++)
        {
            switch (targetV[i].flag)
            {
                case DATATYPE.BLOCK:
                case DATATYPE.BLOCKWALL:
                case DATATYPE.STARBLOCK:
                case DATATYPE.BOMBBLOCK:
                case DATATYPE.MAGNETBLOCK:
                    cubeExist = true;
                    break;
                default:
                    continue;
            }
        }

        if (cubeExist == true)
        {
            if (CanMove(targetV) == false)
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A row cannot move when both its first and last cells are block kinds. Any other row,
    /// including one with no blocks, counts as movable.
    /// </summary>
    private bool CanMove(List<RowData> targetV)
    {
        if (IsBlock(targetV[0].flag) && IsBlock(targetV[targetV.Count - 1].flag))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Places a pooled ball item at the cell, offset by foodLocation. The item's Value is the row
    /// cell's amount and its Code is the node code.
    /// </summary>
    private BallItem CreateFood(int code, Vector3 pos, RowData data)
    {
        BallItem food = BallItemFactory.Instance.CreateBallItem();
        food.transform.localScale = foodScale;
        food.transform.position = pos + foodLocation;
        food.Value = data.value;

        food.Code = code;
        // The tutorial watches the foods, blocks and star blocks; pooled ones are listed once.
        if (!allFoods.Contains(food.transform))
        {
            allFoods.Add(food.transform);
        }

        return food;
    }

	/// <summary>
	/// Places a pooled bar offset by wallPosition and tags it with the node code.
	/// </summary>
	Bar CreateWall(int code, Vector3 pos)
    {
		Bar bar = BarFactory.Instance.CreateBar();
        bar.transform.localScale = wallScale;
        bar.transform.position = pos + wallPosition;
		bar.Code = code;
		return bar;
	}

    /// <summary>
    /// Caps the frame rate, disables multitouch and installs the singleton before any Start runs.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
        if (instance)
        {
            Debug.LogError("Constructor twice!!!");
        }

        instance = this;

        // The fury-start handler increments furyCount and resets the option timer, so the next
        // fury block needs furyOptionPeriod seconds and is worth 5 more, up to the cap. The stop
        // handler also resets the timer.
        FuryManager.onFuryStart += delegate()
        {
            furyCount++;
            m_isfuryState = true;

            SoundManager.GetInstance().PlayFuryStartAudio();
            ResetTimer();
        };

        FuryManager.onFuryStop += delegate()
        {
            m_isfuryState = false;
            ResetTimer();
        };

        // 实例化行数据列表
        m_data = new List<List<RowData>>();

        // 初始化数据
        Initdata();
    }

    /// <summary>
    /// Order matters here. Platform and manager setup come first, and the saved coin total is read
    /// before InitMap builds the first rows. The game scene is loaded after that, then remote
    /// configs, challenge and message listeners, and finally the dark or light visuals.
    /// </summary>
    void Start()
    {
        SetupPlatform();

        DeviceManager.Instance.Init();
        LocalizationManager.Instance.Init();
        ShareManager.Instance.Init();
        SoundManager.GetInstance().Init();
        SkinManager.Instance.Init();

        DailyRewardManager.Instance.Init();

        Network.Instance.CheckIpv6();

        AdManager.GetInstance().HasRemovedAd = true;
        int _hasRemovedAd = PlayerPrefs.GetInt("RemoveAd", 0);
        if (_hasRemovedAd == 1)
        {
            AdManager.GetInstance().HasRemovedAd = true;
		}


        _totalCoin = PlayerPrefs.GetInt("TotalCoin", 0);

        // Needs Initdata from Awake to have run, since it draws rows through LoadRowData.
        InitMap();

        ScenesManager.Instance.Intialize();

        ScenesManager.Instance.CacheScene("SceneGame");
        // Caches the game scene and switches to it.
        ScenesManager.Instance.ChangeScene("SceneGame", null, 0, true);

        if (!IsMainLandUser())
        {
            BaseTenjin instance = Tenjin.getInstance(Configs.Instance.TENJIN_APP_ID);
            instance.Connect();
        }

        TimeUtil.SaveDateTime();
        _beginTime = TimeUtil.GetTimeStamp(true).ToString();

        SoundManager.GetInstance().PlayBgmAudio();

        // 更新广告和成就配置
        Network.Instance.GetAdConfig(Network.DealWithAdConfigs);
        Network.Instance.GetAchievementConfig(Network.DealWithAchievementConfigs);



        //初始化挑战系统
        MessageHandler.Instance.addListener(Messages.CHALLENGE_SWITCH, OnChallengeSwitch);
        Debug.LogWarning("challengeManager.Init Start");
        challengeManager.Init();
        Debug.LogWarning("challengeManager.Init End");

        MessageHandler.Instance.addListener(Messages.RECYCLE_ITEM, RecycleAllItems);
        MessageHandler.Instance.addListener<bool>(Messages.HIDE_ITEM, ToggleItems);
        Network.Instance.RequestUserInfo(Network.DealWithUserInfo);
        Network.Instance.RequestDailyRewardConfig(Network.DealWithDailyRewardConfig);
        Network.Instance.UploadUserSkin(null);


        // 根据场景亮暗，初始化粒子特效的亮暗
        if (_sceneMode == SceneMode.DARK)
        {
            // 设置 background 光源
            GetInstance().CanvasCamera.backgroundColor = new Color(49 / 255f, 77 / 255f, 121 / 255f);

			// Both particle arrays must hold at least two entries; only the first two are toggled.
			for (int i = 0; i < 2; i++)
			{
				mDarkParticles[i].gameObject.SetActive(true);
	            mLightParticles[i].gameObject.SetActive(false);
			}

            _darkPanel.SetActive(true);
            _lightPanel.SetActive(false);
        }
        else
        {
            // 设置 background 光源
            GetInstance().CanvasCamera.backgroundColor = new Color(184f / 255f, 243f / 255f, 244f / 255f);

			for (int i = 0; i < 2; i++)
			{
				mDarkParticles[i].gameObject.SetActive(false);
	            mLightParticles[i].gameObject.SetActive(true);
			}

            _darkPanel.SetActive(false);
            _lightPanel.SetActive(true);
        }
    }

    /// <summary>
    /// The challenge manager ticks every frame, even outside a game. The floor follows whenever a
    /// game runs and the camera follows, including while the skin UI is open.
    /// </summary>
    void Update()
    {
        challengeManager.Update(Time.deltaTime);

        if (isGameStart && IsCameraNeedFollow)
        {
            UpdateFloorPos();
        }

        // The skin UI or a stopped game freezes track building and both timers.
        if (!isGameStart || isSkinUIStarted)
        {
            return;
        }

        // With no balls there is no MainBall to read, so UpdatePath is skipped.
        if (BallSnake.Instance.Balls.Count <= 0)
        {
            return;
        }

        UpdatePath ();

        // Reset by ResetTimer whenever a special block is placed or fury starts or stops; compared
        // with furyOptionPeriod in LoadRowData.
        elapsedTimeWithoutOption += Time.deltaTime;

        GetInstance().SingleGameTime += Time.deltaTime;
    }

    public void UpdatePath()
    {
        if(!m_globalIsGameOver){                        
            // 小球中最大的那个
            Transform mainBall = BallSnake.Instance.MainBall.transform;
            var cubeMoveRow = 0;
            if (mainBall.position.z >= countForAddCube)
            {
                int offset = (int)(mainBall.position.z);
                // The loop below runs cubeMoveRow + 1 times, so a remainder of 0 still builds one
                // line.
                cubeMoveRow = offset % countForAddCube; // 需要移动的方块数
                    
                // 删除方块
                while (cubeMoveRow >= 0)
                {
                    cubeMoveRow--;
                    countForAddCube++;
                    ResetItemsInRow();
                    ++currentMapRow;
                    InitRowWithData(currentMapRow);
                }
            }
            // 粒子特效移动
            if (_sceneMode == SceneMode.DARK)
            {
                for (int i = 0; i < 2; i++)
                {
                    tempPos = mDarkParticles [i].transform.position;
                    // Particles stay 80 units ahead of the main ball, whatever their previous z.
                    tempPos.z = mainBall.position.z + 80;
                    mDarkParticles [i].transform.position = tempPos;
                }
            } else if (_sceneMode == SceneMode.LIGHT)
            {
                for (int i = 0; i < 2; i++)
                {
                    tempPos = mLightParticles [i].transform.position;
                    tempPos.z = mainBall.position.z + 80;
                    mLightParticles [i].transform.position = tempPos;
                }
            }
            // fakeLight移动
            tempPos = fakeLightPlane.transform.position;
            // The light plane trails the main ball by 2 units.
            tempPos.z = mainBall.position.z - 2;
            fakeLightPlane.transform.position = tempPos;
        }
    }

    /// <summary>
    /// True when any direct child is named "Block" or "Wall"; grandchildren are not searched.
    /// </summary>
    private bool HasBlockOrWallChild(GameObject target)
    {

        for (int i = 0; i < target.transform.childCount; i++)
        {
            if (target.transform.GetChild(i).name == "Block" ||
                target.transform.GetChild(i).name == "Wall")
            {
                return true;
            }
        }

        return false;
    }

    // pool : 池子
    private Stack<MapNode> CreateMapNodeLine()
    {
        // Reuses a stack from the line pool when it decides to; otherwise a new empty stack is
        // made.
        if (_MapNodePool.Count > 0)
        {
            return _MapNodeLinePool.Pop();
        }

        return new Stack<MapNode>();
    }

    /// <summary>
    /// Pops a pooled node and renames it with the new code, or builds a fresh one.
    /// </summary>
    private MapNode CreateMapNode(int code)
    {
        if (_MapNodePool.Count > 0)
        {
            var node = _MapNodePool.Pop();
            node.nodeName = code;
            return node;
        }

        return new MapNode(code);
    }

    /// <summary>
    /// Only keeps the stack for reuse; the caller must already have emptied it.
    /// </summary>
    private void RestoreMapNodeLine(Stack<MapNode> nodeLine)
    {
        _MapNodeLinePool.Push(nodeLine);
    }

    // 初始化地板
    public void InitFloors()
    {
        // The first call creates eight tiles 5 units apart, at z 0 to 35. Later calls rescale and
        // move the same tiles back there, and either way the recycling index restarts at 0.
        if (floorTotals == null)
        {
            floorTotals = new List<GameObject>();
            for (int i = 0; i < 8; i++)
            {
                GameObject floor = Instantiate(Resources.Load(FLOOR_PREFAB_PATH) as GameObject,
                    new Vector3(0f, -0.5f, 0f), Quaternion.identity);
                floor.transform.localScale = new Vector3(columns, 0.1f, columns);
                floor.transform.position = new Vector3(0f, -0.5f, 5 * i);
                floorTotals.Add(floor);
            }
        }
        else
        {
            for (int i = 0; i < floorTotals.Count; i++)
            {
                floorTotals[i].transform.localScale = new Vector3(columns, 0.1f, columns);
                floorTotals[i].transform.position = new Vector3(0f, -0.5f, 5 * i);
            }
        }

        lastFloorIndex = 0;
    }

    // 初始化地图
    public void InitMap()
    {
        // Runs exactly row times and enqueues one line each time, so the queue ends with row
        // lines. On a rerun the queue is already full, so each pass first recycles the oldest
        // line.
        for (int i = 0; i < row; i++)
        {
            if (_ToBeRestoreList.Count >= row)
            {
                ResetItemsInRow();
            }

            // Only rows strictly between row/2 and row/2 + 19 get content. With row 40 that is
            // rows 21 to 38; the rest are empty placeholder lines.
            if (i > row / 2 && i < row / 2 + 19)
            {
                currentMapRow = i;
                InitRowWithData(i);
            }
            else
            {
                _ToBeRestoreList.Enqueue(CreateMapNodeLine());
            }
        }

        restoreRow = 0;
        // The floor is reset after the rows, so it starts at z 0 whatever rows were built.
        InitFloors();
    }

    // 地板跟随小球前移
    private void UpdateFloorPos()
    {
        // Needs floorTotals from InitFloors, which InitMap calls; Update reaches this once a game
        // starts.
        Transform mainBall = BallSnake.Instance.MainBall.transform;
        Transform floor = floorTotals[lastFloorIndex].transform;
        if (mainBall.position.z - floor.position.z > 10f)
        {
            // Eight floors 5 units apart span 40. When the ball is more than 10 past the current
            // floor, that floor jumps 40 ahead, to just after the last one, and the index wraps
            // modulo 8.
            floor.position = new Vector3(floor.position.x, floor.position.y, floor.position.z + 40f);
            lastFloorIndex = (lastFloorIndex + 1) % 8;
        }
    }

    /// <summary>
    /// Builds a line from the next generated row; the list argument is not used.
    /// </summary>
    public void InitMapItemsInRow(List<GameObject> cubesInLine, int line)
    {
        InitRowWithData(line);
    }

    // 回收最早的一行
    public void ResetItemsInRow()
    {
        // Takes the oldest line, releases each node's items, and pools the nodes and then the
        // emptied stack. The queue must not be empty, or Dequeue throws.
        Stack<MapNode> nodeLine = _ToBeRestoreList.Dequeue();
        while (nodeLine.Count > 0)
        {
            MapNode node = nodeLine.Pop();
            node.DestoryNode();
            _MapNodePool.Push(node);
        }

        RestoreMapNodeLine(nodeLine);
    }

    // 根据行数据生成一行元素
    private void InitRowWithData(int line)
    {
        // Pulls the next row from the lookahead. The list belongs to this method until
        // DestroyRowData pools it at the end.
        List<RowData> rowData = LoadRowData();
        // Depth comes from currentMapRow, not from line; every caller here sets currentMapRow to
        // line first.
        Vector3 pos = new Vector3(0f, 0f, currentMapRow);
        Stack<MapNode> nodeLine = CreateMapNodeLine();
        // Worked out once for the whole row, so every food or wall-food cell in it shares the same
        // answer.
        bool canProduceFood = CanProduceFood(rowData);

        for (int i = 0; i < columns; i++)
        {
            RowData data = rowData[i];
            // Integer division centres the row: with 5 columns, x runs from -2 to 2.
            pos.x = -columns / 2 + i;
            int code = line % row * columns + i;
            MapNode node = CreateMapNode(code);

            switch (data.flag)
            {
                case DATATYPE.EMPTY:
                    break;
                case DATATYPE.BLOCK:
                    node._block = CreateBlock(code, pos, rowData, i);
                    break;
                case DATATYPE.WALL:
                    node._wall = CreateWall(code, pos);
                    break;
                case DATATYPE.FOOD:
                    // A food cell that fails the row check stays an empty node. A wall-food cell
                    // drops its wall as well as its food.
                    if (canProduceFood)
                    {
                        node._food = CreateFood(code, pos, data);
                    }
                    break;
                case DATATYPE.WALLFOOD:
                    if (canProduceFood)
                    {
                        node._food = CreateFood(code, pos, data);
                        node._wall = CreateWall(code, pos);
                    }
                    break;
                case DATATYPE.BLOCKWALL:
                    node._wall = CreateWall(code, pos);
                    node._block = CreateBlock(code, pos, rowData, i);
                    break;
                case DATATYPE.STARBLOCK:
                    node._block = CreateBlock(code, pos, rowData, i);
                    ResetTimer();
                    break;
                case DATATYPE.MAGNETBLOCK:
                    node._block = CreateBlock(code, pos, rowData, i);
                    ResetTimer();
                    break;
                case DATATYPE.BOMBBLOCK:
                    node._block = CreateBlock(code, pos, rowData, i);
                    ResetTimer();
                    break;
                default:
                    // Reached for any kind LoadRowData does not emit, such as DEATHBLOCK.
                    throw new UnassignedReferenceException("给的值不对劲");
            }

            nodeLine.Push(node);
        }

        // The new line goes to the back of the queue, so ResetItemsInRow later removes lines in
        // build order.
        _ToBeRestoreList.Enqueue(nodeLine);
        DestroyRowData(rowData);
    }

    /// <summary>
    /// Places a pooled block, sets its value, colour and code, and lists it for the tutorial. In
    /// review mode, on a movable row, every block in the row gets the same endless side-to-side
    /// tween.
    /// </summary>
    SnakeBalls.Block CreateBlock(int code, Vector3 pos, List<RowData> targetV, int index)
    {   
        var block = BlockFactory.Instance.CreateBlock();
        // A running tween is killed first, so the new position and any new sequence are not
        // overwritten by it.
        if (block.CurrentSeq != null)
        {
            block.CurrentSeq.Kill(false);
        }

        var trans = block.transform;
        trans.position = pos + blockPosition;
        block.StartValue = targetV[index].value;
        block.SetBlockColor(targetV[index].value, (targetV[index].flag == DATATYPE.STARBLOCK ? true : false), targetV[index].flag);

        block.Code = code;
        // Star blocks go to their own tutorial list; all other block kinds go to allBlocks.
        List<Transform> guideList = targetV[index].flag == DATATYPE.STARBLOCK ? allStarBlocks : allBlocks;
        if (!guideList.Contains(trans))
        {
            guideList.Add(trans);
        }

        // Both offsets come from the whole row, so all its blocks swing together as one group.
        if (GetInstance().InReview && CanMove(targetV))
        {
            // Example with 5 columns and a block only in column 0: left is -0.5 and right is 3.5.
            float leftInterval = GetLeftOffset(targetV);
            float rightInterval = GetRightOffset(targetV);

            // A negative offset means a block touches an edge. The block shifts half a unit inward
            // and the other side's range shrinks to match. In the example the block moves to x +
            // 0.5, and the ranges become 0 and 3.
            if (leftInterval < 0)
            {
                trans.position = new Vector3(trans.position.x - leftInterval, trans.position.y, trans.position.z);
                rightInterval += leftInterval;
                leftInterval = 0;
            }
            else if (rightInterval < 0)
            {
                trans.position = new Vector3(trans.position.x + rightInterval, trans.position.y, trans.position.z);
                leftInterval += rightInterval;
                rightInterval = 0;
            }

            // Duration is distance / 1.5, a speed of 1.5 units per second; the 3-unit swing above
            // takes 2 s each way. A zero range gives zero-length steps.
            float leftStep = leftInterval == 0 ? 0f : leftInterval / 1.5f;
            float rightStep = rightInterval == 0 ? 0f : rightInterval / 1.5f;

            // The targets are fixed from the position at this moment: out left, back, out right,
            // back.
            block.CurrentSeq = DOTween.Sequence();
            block.CurrentSeq.Append(trans.DOMoveX(trans.position.x - leftInterval, leftStep).SetEase(Ease.Linear));
            block.CurrentSeq.Append(trans.DOMoveX(trans.position.x, leftStep).SetEase(Ease.Linear));
            block.CurrentSeq.Append(trans.DOMoveX(trans.position.x + rightInterval, rightStep).SetEase(Ease.Linear));
            block.CurrentSeq.Append(trans.DOMoveX(trans.position.x, rightStep).SetEase(Ease.Linear));

            // -1 repeats the four steps forever, until the block is reused and the sequence is
            // killed.
            block.CurrentSeq.SetLoops(-1);
        }



        return block;
    }

    /// <summary>
    /// True only when no cell is EMPTY.
    /// </summary>
    bool IsFullRow(List<RowData> targetV)
    {
        for (int i = 0; i < targetV.Count; i++)
        {
            if (targetV[i].flag == DATATYPE.EMPTY)
                return false;
        }

        return true;
    }

    /// <summary>
    /// For the first block-kind cell at index i, returns i - 0.5: index 0 gives -0.5 and index 2
    /// gives 1.5. A row with no blocks gives 0.
    /// </summary>
    float GetLeftOffset(List<RowData> targetV)
    {
        for (int i = 0; i < targetV.Count; i++)
        {
            if (IsBlock(targetV[i].flag))
            {
                // The 0.5 accounts for the half-cell gap between the block's edge and the cell
                // centre.
                float value = 1.0f * 0.5f + (i - 1);
                return value;
            }
        }

        return 0;
    }

    /// <summary>
    /// The block kinds used for movement and offsets; unlike the list in CanProduceFood, this one
    /// includes DEATHBLOCK.
    /// </summary>
    bool IsBlock(DATATYPE flag)
    {
        if (flag == DATATYPE.BLOCK ||
            flag == DATATYPE.BLOCKWALL ||
            flag == DATATYPE.STARBLOCK ||
            flag == DATATYPE.BOMBBLOCK ||
            flag == DATATYPE.DEATHBLOCK||
            flag == DATATYPE.MAGNETBLOCK
        )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For the last block-kind cell at index i, returns Count - 1.5 - i. With 5 cells, index 4
    /// gives -0.5 and index 2 gives 1.5.
    /// </summary>
    float GetRightOffset(List<RowData> targetV)
    {
        for (int i = (targetV.Count - 1); i >= 0; i--)
        {
            if (IsBlock(targetV[i].flag))
            {
                float value = 1.0f * 0.5f + (targetV.Count - 2 - i);
                return value;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns true when the first cell holds a block kind.
    /// </summary>
    bool CanMoveLeft(List<RowData> targetV)
    {
        return IsBlock(targetV[0].flag) ? true : false;
    }

    bool CanMoveRight(List<RowData> targetV)
    {
        return IsBlock(targetV[(targetV.Count - 1)].flag) ? true : false;
    }

    /// <summary>
    /// Prepares a new run: the line threshold goes back to 11, fury is stopped, and Initdata
    /// restarts generation from the starting phase before the score is shown again.
    /// </summary>
    public void ResetGame()
    {
       

        selectNum = 0;
        countForAddCube = 11;

        SnakeBalls.FuryManager.Instance.StopFury();

        // 重新进入游戏则进行初始化
        Initdata();
        MessageHandler.Instance.notify(Messages.TOGGLE_SCORE, true);
    }

    /// <summary>
    /// Draws the gap between barrages. Remaining is set one higher, so with a draw of 2 the next
    /// two interval lines are ordinary and the third is a barrage.
    /// </summary>
    void SelectNextBarrage()
    {
        currentBlockLineCountBetweenBarrage = UnityEngine.Random.Range(barragePeriodMin, barragePeriodMax + 1);
        blockLineRemainingBeforeNextBarrage = currentBlockLineCountBetweenBarrage + 1;
    }
                
    /// <summary>
    /// Draws an interval height between the inclusive bounds.
    /// </summary>
    void SelectNextIntervalHeight()
    {
        SelectNextIntervalHeight(UnityEngine.Random.Range(intervalHeightMin, intervalHeightMax + 1));
    }

    /// <summary>
    /// The countdown is height + 1. With height 3 it reads 3 and 2 on normal rows, 1 on the ready
    /// row and 0 on the interval line.
    /// </summary>
    void SelectNextIntervalHeight(int height)
    {
        currentIntervalHeight = height;
        lineRemainingBeforeNextBlockLine = currentIntervalHeight + 1;
    }

    /// <summary>
    /// Restarts the timer that keeps fury blocks apart.
    /// </summary>
    public void ResetTimer()
    {
        elapsedTimeWithoutOption = 0;
    }

    /// <summary>
    /// Clears the lookahead and all countdowns, then chooses the preset ball cells. With
    /// intervalHeight 5, rows 0 to 4 since reset are candidates and row 5 is the first, barrage,
    /// interval line.
    /// </summary>
    public void Initdata()
    {
        m_data.Clear();
        ResetTimer();
        currentLine = 0;
        SelectNextIntervalHeight(startingPhaseNum.intervalHeight);
        startingPhase = true;
        secondPhase = false;
        furyCount = 0;
        // Zero here makes the first interval line a barrage, which also ends the starting phase.
        blockLineRemainingBeforeNextBarrage = 0;
        currentBlockLineCountBetweenBarrage = 0;

        int ballCount = startingPhaseNum.ballCount;
        int intervalHeight = startingPhaseNum.intervalHeight;

        // One candidate per cell of the opening rows; taking them out of the list as they are
        // picked keeps every chosen cell distinct.
        var candidates = new List<Coordinates>();

        for (int i = 0; i < intervalHeight; i++)
        {
            for (int j = 0; j < column; j++)
            {
                candidates.Add(new Coordinates(i, j));
            }
        }

        startingPhaseBallCoordinates.Clear();

        for (int i = 0; i < ballCount; i++)
        {
            // ballCount must not exceed intervalHeight × column, or this draws from an empty list.
            int index = UnityEngine.Random.Range(0, candidates.Count);
            var ball = candidates[index];
            startingPhaseBallCoordinates.Add(ball);
            candidates.RemoveAt(index);
        }
    }

    /// <summary>
    /// Empties the list and pools it; the caller must not use it afterwards.
    /// </summary>
    private void DestroyRowData(List<RowData> row)
    {
        row.Clear();
        _rowDataPool.Push(row);
    }

    /// <summary>
    /// Reuses a pooled, already-cleared list when one is available.
    /// </summary>
    private List<RowData> CreateRowData()
    {
        if (_rowDataPool.Count > 0)
        {
            return _rowDataPool.Pop();
        }

        return new List<RowData>();
    }

    /// <summary>
    /// Scratch buffers for picking block columns, cleared before each use.
    /// </summary>
    private HashSet<int> hashSet = new HashSet<int>();
    private List<int> list = new List<int>();

    /// <summary>
    /// 按规则随机生成一行数据
    /// </summary>
    public List<RowData> LoadRowData()
    {
        // On the first call it makes two rows; after that it makes one, since one row is always
        // left over. The previous row stays in m_data, so m_data[j - 1] is always the row just
        // before the new one.
        if (m_data.Count < 2)
        {
            for (int j = m_data.Count; j < 2; j++)
            {
                // 地圈列
                var rowData = CreateRowData();

                // 2020.4.1 根据新规则改写
                #region 动态方法生成
                //是否是间隔行
                bool isIntervalLine = false;
                bool isBarrageLine = false;
                bool isReadyBeforeIntervalLine = false;
                // Each generated row, interval or not, moves the countdown one step.
                lineRemainingBeforeNextBlockLine--;
                // The ready row comes just before an interval line. Walls are not carried forward
                // on it, so wall runs end before a block line.
                if (lineRemainingBeforeNextBlockLine <= 1)
                {
                    isReadyBeforeIntervalLine = true;
                }
                else
                {
                    isReadyBeforeIntervalLine = false;
                }
                // On an interval line the next height is drawn at once, and the barrage countdown
                // moves one step.
                if (lineRemainingBeforeNextBlockLine <= 0)
                {
                    isIntervalLine = true;

                    SelectNextIntervalHeight();

                    blockLineRemainingBeforeNextBarrage--;
                    if (blockLineRemainingBeforeNextBarrage <= 0)
                    {
                        isBarrageLine = true;

                        SelectNextBarrage();
                    }
                }

                // Holds the block columns chosen for an ordinary interval line; it stays empty on
                // other lines.
                hashSet.Clear();

                //在间隔行下 选择block的列
                if (isIntervalLine == true && isBarrageLine == false)
                {
                    // 块数
                    int blockLineCount = UnityEngine.Random.Range(blockLineCountMin, blockLineCountMax + 1);

                    //创建 index 列表
                    list.Clear();
                    // Columns still open for a block. Taking a column removes it and both
                    // neighbours, so no two blocks touch. With 5 columns and 3 draws, picking 2
                    // leaves {0, 4}, and the result is 0, 2, 4.
                    for (int i = 0; i < column; ++i)
                    {
                        list.Add(i);
                    }

                    for (int i = 0; i < blockLineCount; i++)
                    {
                        //随机选一列 加入 hashSet
                        int index = UnityEngine.Random.Range(0, list.Count);
                        int elem = list[index];
                        hashSet.Add(elem);
                        //将下一次可随机到的 index 从列表里删除
                        list.RemoveAt(index);
                        //将相邻列也从列表里删除
                        list.Remove(elem - 1);
                        // Remove ignores neighbours that are already gone or off the edge.
                        list.Remove(elem + 1);
                        //当列表更新为空, 即完全没有位置能放道具时, break
                        if (list.Count <= 0) 
                            break;
                    }


                }

                // On a barrage every column is a block, and one random column is the special
                // column with a lower value cap. On an ordinary interval line, only the first and
                // last between barrages get the lower cap.
                bool findFirstOrLastBlockLine = false;
                int specialColumn = -1;
                if (isBarrageLine == true)
                {
                    specialColumn = UnityEngine.Random.Range(0, column);
                }
                else if (isIntervalLine == true)
                {
                    // After the decrement, the first block line after a barrage has remaining
                    // equal to the period, and the last has remaining 1. With a period of 1 a
                    // single line is both.
                    if (blockLineRemainingBeforeNextBarrage == 1 || (currentBlockLineCountBetweenBarrage - blockLineRemainingBeforeNextBarrage) == 0)
                    {
                        findFirstOrLastBlockLine = true;
                    }
                }


                for (int i = 0; i < column; i++)
                {
                    // Each cell starts EMPTY with value 0. It keeps that state if none of the
                    // rules below places anything.
                    RowData act_Type = new RowData(DATATYPE.EMPTY, 0);

                    //前一行有墙体
                    if (j - 1 >= 0 && (m_data[j - 1][i].flag == DATATYPE.WALL || m_data[j - 1][i].flag == DATATYPE.BLOCKWALL))
                    {
                        // A wall or wall-block above forces a plain wall in this column, except on
                        // the ready row and the interval line, where the countdown is at 1 or
                        // below.
                        if (isReadyBeforeIntervalLine == false)
                        {
                            // 强制生成墙体
                            act_Type.flag = DATATYPE.WALL;
                            act_Type.value = 0;
                            rowData.Add(act_Type);
                            continue;
                        }
                    }

                    // The branches below come in priority order: barrage, then starting phase,
                    // then second phase, then interval line, then plain row.
                    bool isValidBlockLocation = false;
                    bool isValidBall = false;

                    if (isBarrageLine)
                    {
                        isValidBlockLocation = true;
                    }
                    else if (startingPhase)
                    {
                        // Matches this row's index since reset against the preset ball cells.
                        if (startingPhaseBallCoordinates.Contains(new Coordinates(currentLine, i)))
                        {
                            isValidBall = true;
                        }
                    }
                    else if (secondPhase)
                    {

                    }
                    else if (isIntervalLine)
                    {
                        // On an ordinary interval line the chosen columns get blocks, and the
                        // other columns may get a food.
                        if (hashSet.Contains(i))
                        {
                            isValidBlockLocation = true;
                        }
                        else if (UnityEngine.Random.Range(0f, 1.0f) <= intervalBallProbability)                    
                        {
                            isValidBall = true;
                        }
                    }
                    else
                    {
                        // A plain row can only get foods.
                        float ball = UnityEngine.Random.Range(0f, 1.0f);
                        if (ball <= intervalBallProbability)                    
                        {
                            isValidBall = true;
                        }
                    }

                    // Works out the block value, or a fury block. It stays EMPTY when the cap
                    // leaves a maximum of 0 or less.
                    if (isValidBlockLocation)
                    {
                        int minBlockValue = this.minBlockValue;
                        int maxBlockValue = this.maxBlockValue;
                        // Special columns, first and last block lines, and every block in the
                        // starting phase are capped by the snake's length.
                        if ((isBarrageLine == true && specialColumn == i) || findFirstOrLastBlockLine == true || startingPhase == true)
                        {
                            //特殊列
                            float factor = findFirstOrLastBlockLine == false ? minBarrageBlockValueFactor : minFirstAndLastBlockLineValueFactor;

                            var balls = BallSnake.Instance.Balls;
                            // Special-column cap. With no balls it is 4; otherwise the balls
                            // behind the head times factor. Example: 10 balls, factor 0.5 gives
                            // (int)4.5 = 4.
                            int specialMax = balls.Count == 0 ? 4 : (int)((balls.Count - 1) * factor);
                            // Both ends are lowered so the range stays ordered. With one ball the
                            // cap is 0 and the cell stays empty.
                            minBlockValue = Mathf.Min(minBlockValue, specialMax);
                            maxBlockValue = Mathf.Min(maxBlockValue, specialMax);
                        }

                        if (maxBlockValue > 0)
                        {
                            // 狂暴值
                            int furyValue = (int)Mathf.Clamp(
                                    startFuryValueMin + furyCount * startFuryValueIncreaseStep,
                                    startFuryValueMin,
                                    startFuryValueMax);
                            // A fury block needs: fury not already running, the starting phase
                            // over, its value within this cell's range, furyOptionPeriod elapsed
                            // since the last special, and no fury block already present.
                            bool canGenerateFury = m_isfuryState == false &&
                            !startingPhase &&
                            furyValue <= maxBlockValue &&
                            elapsedTimeWithoutOption >= furyOptionPeriod &&
                            SnakeBalls.Block.furyExist == false;

                            if (canGenerateFury)
                            {
                                // Review mode draws among star, bomb and magnet blocks; otherwise
                                // it is always a star block.
                                if (GetInstance().InReview)
                                {
                                    switch (Random.Range(0, 3))
                                    {
                                        case 0:
                                            act_Type.flag = DATATYPE.STARBLOCK;
                                            break;
                                        case 1:
                                            act_Type.flag = DATATYPE.BOMBBLOCK;
                                            break;
                                        case 2:
                                            act_Type.flag = DATATYPE.MAGNETBLOCK;
                                            break;
                                    }
                                }
                                else
                                {
                                    act_Type.flag = DATATYPE.STARBLOCK;
                                }

                                act_Type.value = furyValue;

                                ResetTimer();
                            }
                            else
                            {
                                // Before m_NormalValueNeedDistance, the value scales with the
                                // head's z and never drops below 1. A draw of 40 at z 75 with
                                // distance 150 gives 20; at z 1 it gives 1.
                                int blockValue = UnityEngine.Random.Range(minBlockValue, maxBlockValue + 1);

                                //未到指定距离时 按比例 缩小方块数值
                                if (SnakeBalls.BallSnake.Instance.Balls.Count > 0)
                                {
                                    if ((SnakeBalls.BallSnake.Instance.MainBall.transform.position.z) < m_NormalValueNeedDistance)
                                    {
                                        blockValue = (int)(blockValue * (SnakeBalls.BallSnake.Instance.MainBall.transform.position.z / m_NormalValueNeedDistance));
                                        if (blockValue < 1)
                                        {
                                            blockValue = 1;
                                        }
                                    }
                                }

                                act_Type.flag = DATATYPE.BLOCK;
                                act_Type.value = blockValue;
                            }
                        }
                    }

                    // Foods are never placed in the second phase. Bars are placed only on ordinary
                    // interval lines after both opening phases, and never in the last column.
                    bool canGenerateBall = false;
                    bool canGenerateBar = false;
                    // 可生成道具 
                    if (isValidBall == true && secondPhase == false)
                    {
                        canGenerateBall = true;
                    }

                    if (isIntervalLine == true && startingPhase == false && secondPhase == false && i < (column - 1) && UnityEngine.Random.Range(0f, 1.0f) <= barProbability)
                    {
                        canGenerateBar = true;
                    }


                    // A food overrides any block value chosen above. In column 0 it never pairs
                    // with a wall; elsewhere it becomes a wall-food.
                    if (canGenerateBall == true && canGenerateBar == true)
                    {
                        if (i == 0)
                        {
                            act_Type.flag = DATATYPE.FOOD;
                            act_Type.value = UnityEngine.Random.Range(1, 6);
                        }
                        else
                        {
                            act_Type.flag = DATATYPE.WALLFOOD;
                            act_Type.value = UnityEngine.Random.Range(1, 6);
                        }
                    }
                    else if (canGenerateBall == true && canGenerateBar == false)
                    {
                        act_Type.flag = DATATYPE.FOOD;
                        act_Type.value = UnityEngine.Random.Range(1, 6);
                    }
                    else if (canGenerateBall == false && canGenerateBar == true)
                    {
                        // With a bar and no food, star blocks are left alone. In column 0, a plain
                        // block stays as it is and any other cell becomes a wall.
                        if (act_Type.flag != DATATYPE.STARBLOCK)
                        {
                            if (i == 0)
                            {
                                if (act_Type.flag != DATATYPE.BLOCK)
                                {
                                    act_Type.flag = DATATYPE.WALL;
                                    act_Type.value = 0;
                                }
                            }
                            else
                            {
                                // In other columns, a plain block keeps its value under a wall.
                                // Any other kind becomes a wall with value 0.
                                if (act_Type.flag == DATATYPE.BLOCK)
                                {
                                    act_Type.flag = DATATYPE.BLOCKWALL;
                                }
                                else
                                {
                                    act_Type.flag = DATATYPE.WALL;
                                    act_Type.value = 0;
                                }
                            }
                        }
                    }

                    rowData.Add(act_Type);
                }
                #endregion
                // The row joins the lookahead before the phase checks, so the phase change affects
                // only the next row.
                m_data.Add(rowData);
                currentLine++;

                // The starting phase ends on its barrage, and the second phase begins with its own
                // interval height. The second phase ends on its next interval line, which gets no
                // items of its own apart from carried walls.
                if (startingPhase == true)
                {
                    if (isBarrageLine == true)
                    {
                        startingPhase = false;
                        secondPhase = true;
                        SelectNextIntervalHeight(secondPhaseNum.intervalHeight);
                    }
                }
                else if (secondPhase == true)
                {
                    if (isIntervalLine == true)
                    {
                        secondPhase = false;
                    }
                }
            }
        }
                
                
        // Hands out the oldest buffered row, leaving the newer one for next time.
        var first = m_data[0];
        m_data.RemoveAt(0);

        return first;
    }

    /// <summary>
    /// Market, platform and version strings are exposed for other code; SetupPlatform sets the
    /// first two at Start.
    /// </summary>
    private string _market = string.Empty;

    public string Market
    {
        get { return _market; }
        set { _market = value; }
    }

    private string _platform = string.Empty;

    public string Platform
    {
        get { return _platform; }
        set { _platform = value; }
    }

    private string _versionCode = "1.0.0";

    public string VersionCode
    {
        get { return _versionCode; }
        set { _versionCode = value; }
    }

    public int AppId
    {
        get { return _appId; }
        set { _appId = value; }
    }

    /// <summary>
    /// Fixed values are written before any manager starts.
    /// </summary>
    private void SetupPlatform()
    {
        _market = "android";
        _platform = "2";
    }

    // 是否可以复活
    public bool CanReborn()
    {
        // True while this run's revives are below the ad manager's ReliveTime.
        return _currentRebornTime < AdManager.GetInstance().ReliveTime;
    }

    // 复活成功
    public void RebornSuccess()
    {
        // One more revive used this run; ResetRebornTime sets it back to 0.
        _currentRebornTime += 1;
    }

    // 炸弹块生效
    public void BombBlockTriggered()
    {
        // The queue is copied oldest first, and lines at positions 9 to 15 (seven lines) have
        // their blocks broken. Walls and foods are left in place.
        var nodeLines = _ToBeRestoreList.ToArray();
        for (int i = 0; i < nodeLines.Length; ++i)
        {
            if (i > 8 && i <= 15)
            {
                var nodes = nodeLines[i].ToArray();
                for (int j = 0; j < nodes.Length; j++)
                {
                    if (nodes[j]._block)
                    {
                        nodes[j]._block.CubeBroken();
                    }
                }
            }
        }
    }

    // 道具可见性监听
    public void ToggleItems(params object[] objs)
    {
        // Listener for HIDE_ITEM. It expects exactly one argument, a bool, and ignores calls with
        // any other count.
        if (objs == null || objs.Length != 1)
            return;

        bool toggle = (bool)objs[0];
        // 底板可见性
        fakeLightPlane.gameObject.SetActive(toggle);
    }

    // 回收地图全部元素
    public void RecycleAllItems(params object[] objs)
    {
        Debug.LogWarning("torlatia debug:RecycleAllItems");
        // Returns every block, wall and food in the queued lines to their pools. The nodes and the
        // queue themselves stay in place.
        var nodeLines = _ToBeRestoreList.ToArray();
        for (int i = 0; i < nodeLines.Length; ++i)
        {
            var nodes = nodeLines[i].ToArray();
            for (int j = 0; j < nodes.Length; j++)
            {
                if (nodes[j]._block)
                {
                    nodes[j]._block.DestroyPoolInstance();
                    // A block's flash companion is also pooled and unlinked, and the global
                    // fury-block flag is cleared so LoadRowData can place a fury block again.
                    if (nodes[j]._block.flashBlock)
                    {
                        nodes[j]._block.flashBlock.DestroyPoolInstance();
                        nodes[j]._block.flashBlock = null;
                        SnakeBalls.Block.furyExist = false;
                    }
                }


                if (nodes[j]._wall)
                {
                    nodes[j]._wall.DestroyPoolInstance();
                }

                if (nodes[j]._food)
                {
                    nodes[j]._food.DestroyPoolInstance();
                }
            }
        }
    }

    #region Money
    // deltaCoin 是金币的变化数值，与系统正负无关...
    public void ChangeCoin(int deltaCoin)
    {
        // The change is always applied in memory. It is saved and announced only when the total
        // stays at zero or above.
        _totalCoin += deltaCoin;
        if (_totalCoin >= 0)
        {
            PlayerPrefs.SetInt("TotalCoin", _totalCoin);
            MessageHandler.Instance.notify(Messages.TOTAL_COIN_CHANGED);
        }
    }
    #endregion Money

    /// <summary>
    /// Puts the camera and light back to their gameplay pose.
    /// </summary>
    public void ResetScene()
    {
        mainCamera.transform.position = new Vector3(0.0f, 6.0f, 10.0f);
        mainCamera.transform.rotation = Quaternion.Euler(new Vector3(46.0f, 0.0f, 0.0f));
        _directionLight.transform.rotation = Quaternion.Euler(new Vector3(71.0f, 136.0f, 134.0f));
    }

    #region Skin
    /// <summary>
    /// Turns the light for the skin screen; ResetScene turns it back.
    /// </summary>
    public void SetSkinScene()
    {
        _directionLight.transform.rotation = Quaternion.Euler(new Vector3(68.0f, 289.0f, 306.0f));
    }
    #endregion Skin
    #region Fury

    /// <summary>
    /// Turns magnetism on now and schedules it off 8 seconds later. Two triggers inside 8 s
    /// schedule two separate off calls.
    /// </summary>
    public void MagnetBlockTriggered()
    {
        BallSnake.Instance.SetMagnetic(true);
        DelayToInvoke.GetInstance().DelayToCall(() =>
        {
            BallSnake.Instance.SetMagnetic(false);
        }, 8.0f);
    }

    #endregion

    
    #region Buy_Skin_Time

    /// <summary>
    /// Each earlier purchase adds 50 to the base cost; after 2 purchases the cost is SKIN_COST +
    /// 100.
    /// </summary>
    public int GetCurrentLotteryCost()
    {
        int buySkinTime = GetInstance().BuySkinTime;
        return Constant.SKIN_COST + buySkinTime * 50;
    }

    public void AddLotteryTime()
    {
    }


    #endregion
    // 复活数量重置
    public void ResetRebornTime()
    {
        _currentRebornTime = 0;
    }


    #region Challenge

    /// <summary>
    /// Listener for CHALLENGE_SWITCH; stores the new-challenge flag in preferences.
    /// </summary>
    private void OnChallengeSwitch(object[] args)
    {
        IsNewChallenge = true;
    }

    #endregion

    /// <summary>
    /// Pausing stamps the end time and reports play time. Resuming stamps a new begin time, so each
    /// report covers one foreground stretch.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _endTime = TimeUtil.GetTimeStamp(true).ToString();
            Network.Instance.ReportGameTime();
        }
        else
        {
            _beginTime = TimeUtil.GetTimeStamp(true).ToString();

            if (!IsMainLandUser())
            {
                BaseTenjin instance = Tenjin.getInstance(Configs.Instance.TENJIN_APP_ID);
                instance.Connect();
            }
        }
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool IsMainLandUser()
    {
        return true;
    }
    
}
