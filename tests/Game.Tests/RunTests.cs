/*
 * Tests of a whole game run, driven two ways. Some tests run the host program through GameRun.Play
 * scripts and read its printed screens. Most drive the scene in this process through the nested
 * Track helper, which builds the scene once and steps the engine in fixed 1/60 s frames. Each
 * Track.Start call clears what earlier tests placed and begins a new run. Managers, factories and
 * the snake are shared by every test in the process. So a test adds each object it places to
 * Track.Placed, and restores any static setting it changes (mouse, orientation mode, server URL,
 * listeners) in a finally block or right after use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Scripts.Core.Message;
using Scripts.Core.Scene;
using SnakeBalls;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RunTests
{
    [Fact]
    public void ARunEndsOnTheGameOverScreenWithTheBestScoreAndPlaysAgain()
    {
        string data = GameRun.NewData();
        // Start a run; the 2.5 s wait lets the tutorial tip appear.
        var commands = new List<string> { "click UI_Canvas/GameStartUI/_btnStart", "wait 2.5" };
        // Taps dismiss the tutorial; the snake runs straight until it has no balls left.
        for (int i = 0; i < 40; i++) commands.AddRange(new[] { "drag 0", "release", "wait 2", "screen" });
        // Again: the first game completes the first challenge, whose screen goes back to the menu.
        commands.AddRange(new[] { "click UI_Canvas/GameRebornUI/_btnAgainNoAds", "wait 4", "click UI_Canvas/GameChallengeUpdateUI/backgroundButton", "wait 12", "screen",
            "click UI_Canvas/GameStartUI/_btnStart", "wait 0.5", "screen" });
        // The host prints each screen as text; the checks below search that text.
        string output = GameRun.Play(data, commands.ToArray());

        // Some screen during the run shows a positive score and snake length.
        Assert.Matches(@"score [1-9]\d*, snake [1-9]", output);
        // Group 1 is the game-over score and group 2 the best score shown under it.
        var over = Regex.Match(output, "\\[GameRebornUI\\].* scoreShow=\"(\\d+)\" txtBestScore=\"Best:   (\\d+)\"");
        Assert.True(over.Success, output);
        int score = int.Parse(over.Groups[1].Value);
        Assert.True(score > 0);
        // This is the first game on a new folder, so the best equals this score.
        Assert.Equal(score, int.Parse(over.Groups[2].Value));
        // Only output after the last "again" click is checked, so the menu's high score comes from
        // this run.
        string again = output.Substring(output.LastIndexOf("UI_Canvas/GameRebornUI/_btnAgainNoAds"));
        Assert.Contains("[GameStartUI] _darkHighScore=\"" + score + "\"", again);
        // The new run starts at score 0 with five balls and running.
        Assert.Matches("clicked UI_Canvas/GameStartUI/_btnStart\n(.*\n)*score 0, snake 5, coins \\d+, running True", again);
        // A separate run on the same folder still shows the high score, so it was saved.
        Assert.Contains("_darkHighScore=\"" + score + "\"", GameRun.Play(data, "screen"));
    }

    [Fact]
    public void RowsStartWithFoodThenABarrageThenSpacedBlocksAndAStarAfterTenSeconds()
    {
        Track.Start();
        var game = GameManager.GetInstance();
        // A stop ahead holds the snake: the option timer runs while no row is made.
        var stop = new GameObject("Stop", typeof(BoxCollider));
        // A 6 wide collider centred at z 2 blocks every lane in front of the snake.
        stop.GetComponent<BoxCollider>().size = new Vector3(6f, 2f, 0.5f);
        stop.transform.position = new Vector3(0f, 0f, 2f);
        Track.Placed.Add(stop);
        // Five seeds give five repeatable row sequences from the same rules.
        for (int seed = 1; seed <= 5; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Initdata resets the row generator so each seed starts from the first row.
            game.Initdata();
            var rows = Enumerable.Range(0, 300).Select(i => game.LoadRowData().ToArray()).ToList();
            // The first five rows hold only empty or food cells, with exactly three food cells
            // across them.
            Assert.All(rows.Take(5), r => Assert.All(r, c => Assert.True(c.flag == DATATYPE.EMPTY || c.flag == DATATYPE.FOOD)));
            Assert.Equal(3, rows.Take(5).Sum(r => r.Count(c => c.flag == DATATYPE.FOOD)));
            // Row 5 is a full row of blocks.
            Assert.All(rows[5], c => Assert.Equal(DATATYPE.BLOCK, c.flag));
            foreach (var r in rows)
            {
                Assert.Equal(game.column, r.Length);
                // A row is either all blocks or has no two neighbouring blocks: for each cell i >
                // 0 the pair i - 1 and i is checked.
                Assert.True(r.All(IsBlock) || !r.Where((c, i) => i > 0 && IsBlock(c) && IsBlock(r[i - 1])).Any());
                // The last column never holds a wall, wall block or wall food.
                Assert.DoesNotContain(r[r.Length - 1].flag, new[] { DATATYPE.WALL, DATATYPE.BLOCKWALL, DATATYPE.WALLFOOD });
                Assert.All(r.Where(c => c.flag == DATATYPE.FOOD || c.flag == DATATYPE.WALLFOOD), c => Assert.InRange(c.value, 1, 5));
                Assert.All(r.Where(c => c.flag == DATATYPE.BLOCK || c.flag == DATATYPE.BLOCKWALL), c => Assert.InRange(c.value, 1, 50));
            }
            // Before any game time has passed, no generated row holds a star block.
            Assert.DoesNotContain(rows, r => r.Any(c => c.flag == DATATYPE.STARBLOCK));
        }
        // Just over ten seconds of frames while the stop holds the snake.
        Track.Frames(10.2f);
        // The snake is still behind the stop, so the time passed without it moving ahead.
        Assert.True(BallSnake.Instance.MainBall.transform.position.z < 2f);
        // Of the next 100 rows exactly one cell is a star block, with value startFuryValueMin.
        var later = Enumerable.Range(0, 100).SelectMany(i => game.LoadRowData()).Where(c => c.flag == DATATYPE.STARBLOCK).ToList();
        Assert.Single(later);
        Assert.Equal((int)game.startFuryValueMin, later[0].value);
    }

    [Fact]
    public void EachPushTakesOneFromTheBlockAndOneBallUntilItBreaks()
    {
        Track.Start();
        var snake = BallSnake.Instance;
        int score = GameManager.score;
        // A block of value 3 in the middle lane, three rows ahead of a snake of five balls.
        var block = Track.Block(0, 3, 3);
        // The first push: one ball lost, the block shows 2 and the score rises by 1.
        Assert.True(Track.Until(() => snake.BallCount == 4, 3f));
        Assert.Equal("2", block.blockValue.text);
        Assert.Equal(score + 1, GameManager.score);
        // Three pushes in all break it: 5 - 3 = 2 balls and score + 3.
        Assert.True(Track.Until(() => block.PoolInstanceIsDestroyed, 4f));
        Assert.Equal(2, snake.BallCount);
        Assert.Equal(score + 3, GameManager.score);
        // With the block gone the snake moves on past z 3.5.
        Track.Frames(0.5f);
        Assert.True(snake.MainBall.transform.position.z > 3.5f);
        // The broken block went back to its pool (twice): it is handed out once only.
        var a = BlockFactory.Instance.CreateBlock();
        var b = BlockFactory.Instance.CreateBlock();
        // Added to Placed so the next Track.Start returns them to the pool.
        Track.Placed.Add(a.gameObject);
        Track.Placed.Add(b.gameObject);
        Assert.NotSame(a, b);
    }

    [Fact]
    public void AfterAHitTheNextBallTakesTheHeadsPlaceAndTheTailStaysBehind()
    {
        Track.Start();
        var snake = BallSnake.Instance;
        // A value 9 block in the middle lane three rows ahead.
        Track.Block(0, 3, 9);
        Assert.True(Track.Until(() => snake.BallCount == 4, 3f));
        // Steered while pushing, the head slides along the block's face; the balls behind follow its trail.
        Input.SetMouse(new Vector3(375f, 300f, 0f), true);
        Track.Frames(0.1f);
        Input.SetMouse(new Vector3(420f, 300f, 0f), true);
        // Set to the head before each step, so the handler can compare the new head with the head
        // from before the hit.
        Ball head = null;
        var jumps = new List<float>();
        // Each length change records the new head's x minus the old head's x; 0 means the next
        // ball took the head's place.
        Action hit = () => jumps.Add(snake.MainBall.transform.position.x - head.transform.position.x);
        BallSnake.onSnakeLengthChange += hit;
        try
        {
            for (int f = 0; f < 150; f++)
            {
                head = snake.MainBall;
                Engine.Step(1f / 60f);
                // No ball may get ahead of the one before it, within 0.01.
                for (int i = 1; i < snake.BallCount; i++) Assert.True(snake.Balls[i].transform.position.z <= snake.Balls[i - 1].transform.position.z + 0.01f);
            }
        }
        finally
        {
            // The event is static, so the handler is removed even if an assertion fails.
            BallSnake.onSnakeLengthChange -= hit;
            // The button is released so later tests do not start with a held drag.
            Input.SetMouse(new Vector3(420f, 300f, 0f), false);
        }
        // The head slid right along the block's face beyond x 0.25.
        Assert.True(snake.MainBall.transform.position.x > 0.25f);
        // Two hits within the 150 frames (2.5 s), each with the new head exactly at the old head's
        // x.
        Assert.Equal(2, jumps.Count);
        Assert.All(jumps, j => Assert.Equal(0f, j, 3));
    }

    [Fact]
    public void AWallsEndThatTheSnakeOnlyGrazesDoesNotStopIt()
    {
        Track.Start();
        var bar = BarFactory.Instance.CreateBar();
        // A wall bar placed just right of the centre, ending ahead of the snake.
        bar.transform.localScale = GameManager.GetInstance().wallScale;
        bar.transform.position = new Vector3(0.1f, -0.2f, 4f);
        Track.Placed.Add(bar.gameObject);
        Track.Frames(2f);
        // Within 2 s the snake is past z 6, so the bar did not stop it, and it was pushed to x
        // below -0.05.
        Assert.True(BallSnake.Instance.MainBall.transform.position.z > 6f);
        Assert.True(BallSnake.Instance.MainBall.transform.position.x < -0.05f);
    }

    [Theory]
    [InlineData(false, 8, 0.8f, 1.4f)]
    [InlineData(true, 5, 0.3f, 0.33f)]
    public void DraggingIntoALaneEatsItsFoodUnlessAWallStandsBetween(bool wall, int length, float minX, float maxX)
    {
        Track.Start();
        var snake = BallSnake.Instance;
        // A food of value 3 one lane right, seven rows ahead, placed as the track places food.
        var food = BallItemFactory.Instance.CreateBallItem();
        food.transform.localScale = GameManager.GetInstance().foodScale;
        food.transform.position = new Vector3(1f, 0f, 7f) + GameManager.GetInstance().foodLocation;
        food.Value = 3;
        Track.Placed.Add(food.gameObject);
        // A thin, long bar at x 0.5 stands between the snake and the food lane.
        if (wall)
        {
            var bar = BarFactory.Instance.CreateBar();
            bar.transform.localScale = new Vector3(0.05f, 0.5f, 12f);
            bar.transform.position = new Vector3(0.5f, -0.2f, 6f);
            Track.Placed.Add(bar.gameObject);
        }
        // A 120 px drag right (375 to 495), held 1.8 s, then released.
        Input.SetMouse(new Vector3(375f, 300f, 0f), true);
        Track.Frames(0.1f);
        Input.SetMouse(new Vector3(495f, 300f, 0f), true);
        Track.Frames(1.8f);
        Input.SetMouse(new Vector3(495f, 300f, 0f), false);
        Track.Frames(0.1f);
        // Without the wall: 5 + 3 = 8 balls, food eaten, head in the right lane at 0.8 to 1.4.
        // With it: 5 balls, food left, head held at 0.3 to 0.33.
        Assert.Equal(length, snake.BallCount);
        Assert.Equal(!wall, food.PoolInstanceIsDestroyed);
        Assert.InRange(snake.MainBall.transform.position.x, minX, maxX);
    }

    [Fact]
    public void AStarBlockStartsFuryThatBreaksBlocksWholeAndFasterUntilItStops()
    {
        Track.Start();
        var snake = BallSnake.Instance;
        var moves = BallMovementManager.Instance;
        int score = GameManager.score;
        float speed = moves.VerticalSpeed;
        // A star block of value 1 three rows ahead sets furyExist once placed.
        Track.Block(0, 3, 1, true);
        Assert.True(Block.furyExist);
        Track.Block(0, 8, 6);
        // The hit on the star costs one ball and starts fury, which clears furyExist.
        Assert.True(Track.Until(() => FuryManager.Instance.FuryInProgress, 2f));
        float start = Time.time;
        Assert.False(Block.furyExist);
        Assert.Equal(4, snake.BallCount);
        // During fury the forward speed is the normal speed times furySpeedMultiplicator.
        Assert.Equal(speed * FuryManager.Instance.furySpeedMultiplicator, moves.VerticalSpeed, 3);
        // 7 is the star's 1 plus the value 6 block broken whole, with no ball lost (still 4).
        Assert.True(Track.Until(() => GameManager.score == score + 7, 3f));
        Assert.Equal(4, snake.BallCount);
        Assert.True(Track.Until(() => !FuryManager.Instance.FuryInProgress, 10f));
        // Fury ends after furyDuration, within 0.1 s of the moment it started.
        Assert.InRange(Time.time - start, FuryManager.Instance.furyDuration - 0.1f, FuryManager.Instance.furyDuration + 0.1f);
        Assert.False(moves.Invincible);
        // Afterwards the snake is no longer invincible and moves at its normal speed.
        Assert.Equal(speed, moves.VerticalSpeed, 3);
    }

    [Fact]
    public void TheSceneHasItsCamerasAWorldRootAndDropsItsDefaultDialog()
    {
        Track.Start();
        // The scene manager holds the same camera objects the game manager uses.
        Assert.Same(GameManager.GetInstance().CanvasCamera, ScenesManager.Instance.uiCamera);
        Assert.Same(GameManager.GetInstance().mainCamera.GetComponent<Camera>(), ScenesManager.Instance.worldCamera);
        var scene = ScenesManager.Instance.CurrentScene();
        var item = new GameObject("Item");
        scene.AddWorldChild(item);
        Assert.Same(scene.WorldRoot.transform, item.transform.parent);
        var dialog = new GameObject("Dialog");
        // Adding then removing the dialog destroys it, and the scene no longer holds one.
        scene.AddDialog(dialog);
        scene.RemoveDialog();
        Assert.True(dialog == null);
        Assert.Null(scene.GetDialog());
        // The item is destroyed so it stays out of later tests' scene.
        UnityEngine.Object.Destroy(item);
    }

    [Fact]
    public void AnIpv6ServerMarksTheNetworkIpv6()
    {
        Track.Start();
        string kept = NetworkConfig.GAME_SERVER_URL;
        // A bracketed IPv6 literal; port 9 on loopback.
        NetworkConfig.GAME_SERVER_URL = "http://[::1]:9/";
        try
        {
            Network.Instance.CheckIpv6();
            // CheckIpv6 must flag the network from the address alone.
            Assert.True(Network.Instance.IsIpv6Network);
        }
        finally
        {
            // Both statics are restored for later tests even if the check fails.
            NetworkConfig.GAME_SERVER_URL = kept;
            Network.Instance.IsIpv6Network = false;
        }
    }

    [Fact]
    public void FloorsLeapToJustAfterTheLastAndEachBallFacesTheOneAhead()
    {
        Track.Start();
        var snake = BallSnake.Instance;
        // Reads the private floor list by reflection to see where the floors were moved.
        var floors = (List<GameObject>)typeof(GameManager).GetField("floorTotals", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.GetInstance());
        // Moving the head 20 ahead puts it far past the floors in front of the snake.
        snake.MainBall.transform.position += new Vector3(0f, 0f, 20f);
        snake.snakeOrientationMode = ESnakeOrientationMode.LookNextBall;
        try
        {
            Track.Frames(0.2f);
            // In LookNextBall mode each follower's up vector points along +z, toward the ball
            // ahead.
            for (int i = 1; i < snake.BallCount; i++) Assert.Equal(1f, snake.Balls[i].transform.up.z, 2);
            // The snake object itself keeps world up.
            Assert.Equal(Vector3.up, snake.transform.up);
        }
        finally
        {
            snake.snakeOrientationMode = ESnakeOrientationMode.AlwaysUp;
        }
        var z = floors.Select(f => f.transform.position.z).OrderBy(v => v).ToList();
        // All floors moved ahead of z 10; sorted, each is 5 after the one before.
        Assert.True(z[0] > 10f);
        Assert.All(z.Skip(1).Select((v, i) => v - z[i]), d => Assert.Equal(5f, d, 3));
    }

    [Fact]
    public void ARestartTakesTheWholeScoreBack()
    {
        Track.Start();
        // With a score of 7, a restart must report a change of -7.
        GameManager.score = 7;
        WindowManager.Instance.ShowGameRebornUI();
        Track.Frames(0.1f);
        object[] got = null;
        DelegateDef.Handler handler = args => got = args;
        // Listening only around the restart call keeps other score messages out of the check.
        MessageHandler.Instance.addListener(Messages.SCORE_CHANGED, handler);
        GameObject.Find("UI_Canvas/GameRebornUI").GetComponent<GameRebornUI>().RestartGameImp();
        MessageHandler.Instance.removeListener(Messages.SCORE_CHANGED, handler);
        Assert.Equal(new object[] { -7 }, got);
    }

    [Fact]
    public void AFollowerWithoutATargetAndADestroyedBarAreLeftAlone()
    {
        Track.Start();
        var errors = new StringWriter();
        var console = Console.Error;
        // Errors printed to stderr during the frames are captured, and the stream is restored even
        // if the frames throw.
        Console.SetError(errors);
        Track.Placed.Add(new GameObject("Follower", typeof(Rigidbody), typeof(Follow)));
        try
        {
            Track.Frames(0.1f);
        }
        finally
        {
            Console.SetError(console);
        }
        // A Follow with no target must run its updates without an error.
        Assert.DoesNotContain("Follow.Update", errors.ToString());

        var wall = BarFactory.Instance.CreateBar().wallMat;
        // The bar's object is destroyed while its material part is still referenced.
        UnityEngine.Object.DestroyImmediate(wall.transform.parent.gameObject);
        GameManager.GetInstance().SceneMode = SceneMode.LIGHT;
        // The scene mode change is announced while the bar is destroyed; the mode is set back to
        // DARK without an announcement.
        MessageHandler.Instance.notify(Messages.SCENE_MODE_CHANGED);
        GameManager.GetInstance().SceneMode = SceneMode.DARK;
        // The destroyed bar's property block still holds the dark texture, so the announcement
        // left it alone.
        Assert.Same(MaterialManager.GetInstance()._wallDarkTex, wall.propertyBlock.GetTexture("_MainTex"));
    }

    /// <summary>
    /// The three cell kinds that count as blocks when checking neighbours.
    /// </summary>
    private static bool IsBlock(GameManager.RowData c)
    {
        return c.flag == DATATYPE.BLOCK || c.flag == DATATYPE.BLOCKWALL || c.flag == DATATYPE.STARBLOCK;
    }

    // The host's scene, built once in this process; each test starts a run on a cleared track.
    private static class Track
    {
        /// <summary>
        /// Everything tests placed on the track, recycled or destroyed at the next Start.
        /// </summary>
        public static readonly List<GameObject> Placed = new List<GameObject>();

        public static void Start()
        {
            // The scene is built only once per process, on the first Start.
            if (GameManager.GetInstance() == null)
            {
                // The server URL points to port 9 on loopback before the scene is built.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
                Application.SetDataPath(GameRun.NewData());
                Scene.Build();
                Frames(1f);
            }
            foreach (var go in Placed)
            {
                // Pooled objects go back to their pool; others are destroyed.
                if (go.GetComponent<UniPool.PoolInstance>() is UniPool.PoolInstance p) p.DestroyPoolInstance();
                else UnityEngine.Object.Destroy(go);
            }
            Placed.Clear();
            // 0 marks the tutorial ended, so no guide pauses the run.
            PlayerPrefs.SetInt("FirstStartGame", 0);
            var over = GameObject.Find("UI_Canvas/GameRebornUI");
            // A game-over screen left by an earlier test would cover the menu.
            if (over != null) UnityEngine.Object.Destroy(over);
            // Without a start menu, StartUIFalse is called to get one back before the start button
            // is clicked.
            if (GameObject.Find("UI_Canvas/GameStartUI") == null) GuideAnimation.GetInstance().StartUIFalse();
            Frames(0.1f);
            PointerInput.Click(GameObject.Find("UI_Canvas/GameStartUI/_btnStart"));
            Frames(0.1f);
            // Clears the items left on the track, so each test starts with only what it places.
            MessageHandler.Instance.notify(Messages.RECYCLE_ITEM);
        }

        // A block in lane x (-2..2) on row z, as the track makes them.
        public static Block Block(int x, int z, int value, bool star = false)
        {
            var block = BlockFactory.Instance.CreateBlock();
            // blockPosition offsets the block as the track places blocks; lane x and row z are
            // whole units.
            block.transform.position = new Vector3(x, 0f, z) + GameManager.GetInstance().blockPosition;
            block.SetBlockColor(value, star, star ? DATATYPE.STARBLOCK : DATATYPE.BLOCK);
            block.Code = -1;
            Placed.Add(block.gameObject);
            return block;
        }

        public static void Frames(float seconds)
        {
            // The 1e-4 margin keeps float sums from adding a step: for 0.1 s, six steps sum to
            // slightly under 0.1 and would allow a seventh without it.
            for (float t = 0f; t < seconds - 1e-4f; t += 1f / 60f) Engine.Step(1f / 60f);
        }

        public static bool Until(Func<bool> done, float seconds)
        {
            // done is checked before each frame, so a condition already true takes no frames.
            for (float t = 0f; t < seconds && !done(); t += 1f / 60f) Engine.Step(1f / 60f);
            // True if the condition holds by the time limit, false otherwise.
            return done();
        }
    }
}
