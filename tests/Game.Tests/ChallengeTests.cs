/*
 * One test starts the separate game server on a free loopback port and seeds the player's saved
 * challenge state. It then drives the host program through GameRun and checks both the printed
 * screens and the server's log. The in-process tests build a small scene in the constructor,
 * create a challenge through the factory's private creator table, and feed it a short script of
 * game events through the message hub and the managers' static events. Static game state is reset
 * for each test, and Dispose destroys the scene objects. Two more tests cover the server's config
 * rewriting the local tables and the server's state replacing a saved one that cannot load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Scripts.Core.Message;
using SnakeBalls;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Challenges: a run that meets one (through the host and a separate server), and each type's progress rule in-process.
public class ChallengeTests : IDisposable
{
    // A returning player: challenge 11 of group 2 (id 12, score 300 in 2 games), 299 points after the first game.
    private const string NearlyDone = "{\"id\":2,\"sequence\":[12,11,13,14,15],\"sequence_idx\":0,\"order_id\":11,\"progress\":299,\"state\":1," +
        "\"custom_info\":{\"_custom_field\":\"{\\\"targetGameCount\\\":2,\\\"target\\\":300,\\\"playedGameCount\\\":1,\\\"scoreLowerLimit\\\":300,\\\"scoreUpperLimit\\\":-1}\"}}";

    [Fact]
    public void ARunThatMeetsTheChallengeShowsTheBannerThenTheRewardAndTheNextChallenge()
    {
        // Binding port 0 lets the OS choose a free loopback port. The listener is stopped at once
        // so the server process can bind that number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = Process.Start(new ProcessStartInfo("dotnet", "GameServer.dll " + port)
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        });
        try
        {
            // Waits for the server's first line, so the game is not launched before the server
            // listens.
            Assert.StartsWith("listening on", server.StandardOutput.ReadLine());
            string data = GameRun.NewData(true);
            Application.SetDataPath(data);
            // Seeds the saved state in the data folder just set, so the game launched on that
            // folder starts one game and 299 points into challenge 11.
            PlayerPrefs.SetString("ChallengeSystemStateInfo", NearlyDone);
            // The server option follows the folder, because Play appends this whole string after
            // --data.
            string args = data + " --server http://127.0.0.1:" + port + "/";
            var commands = new List<string> { "screen", "click UI_Canvas/GameStartUI/_btnStart", "wait 3", "drag 0", "release" };
            // Sixty half-second waits, each followed by a screen dump, give about 30 seconds of
            // play for the regexes below to search.
            for (int i = 0; i < 60; i++) commands.AddRange(new[] { "wait 0.5", "screen" });
            // The game-over screen: play again (or its revive countdown runs out), then the challenge screen.
            commands.AddRange(new[] { "click UI_Canvas/GameRebornUI/_btnAgainNoAds", "wait 2", "screen", "wait 14", "screen" });
            string played = GameRun.Play(args, commands.ToArray());
            // A second launch on the same folder shows what the first run saved.
            string restarted = GameRun.Play(args, "wait 1", "screen");
            // The server is killed before its output is read, because ReadToEnd returns only once
            // the stream closes.
            server.Kill();
            string log = server.StandardOutput.ReadToEnd();

            Assert.Contains("headerText=\"New challenge 11\" detailText=\"Score 300 points within 2 games\"", played);
            // The completion banner must be followed, before any other score line, by a score line
            // that still shows the game running, so the banner appears mid-game.
            Assert.Matches("challengeCompletedTip.*\\n(?:(?!score ).*\\n)*score .*running True", played);
            // The server logs the reward it added and the new coin total. The assertions take 100
            // as the coins before the reward, so a reward of 15 must log coins=115.
            Match reward = Regex.Match(log, "achieve_complete .* \\+(\\d+) coins=(\\d+)");
            Assert.True(reward.Success, log);
            int coin = int.Parse(reward.Groups[1].Value);
            // The reward is random, so only its range is checked.
            Assert.InRange(coin, 10, 20);
            Assert.Equal(100 + coin, int.Parse(reward.Groups[2].Value));
            // The challenge screen shows the finished challenge 11, then the new challenge 12 with
            // the updated coin total.
            Assert.Matches("\\[GameChallengeUpdateUI\\] headerText=\"Challenge 11\" .* headerText=\"New challenge 12\" .*coinText=\"" + (100 + coin) + "\"", played);
            // The menu: the coins the server gave, the next challenge; the same after a restart (its rolled target kept).
            string menu = Regex.Match(played, "_txtCoin=\"" + (100 + coin) + "\" headerText=\"New challenge 12\" detailText=\"[^\"]+\"").Value;
            Assert.NotEmpty(menu);
            // The server's stored state has moved to the next order, with progress back at 0.
            Assert.Contains("archive order_id=12 state=1 progress=0", log);
            Assert.Contains(menu, restarted);
        }
        finally
        {
            // Kills the server even when an assertion fails, so the process does not outlive the
            // test.
            if (!server.HasExited) server.Kill();
        }
    }

    /// <summary>
    /// Scene for the in-process tests: the world holding the managers, a plain block, a star block,
    /// and the food item used by the eat events.
    /// </summary>
    private readonly GameObject _world, _block, _star, _food;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh data folder and scene.
    /// </summary>
    public ChallengeTests()
    {
        Application.SetDataPath(GameRun.NewData());
        LocalizationManager.Instance.Init();
        // Locals are used because readonly fields cannot be assigned inside the lambda; they are
        // copied to the fields after BuildScene.
        GameObject world = null, block = null, star = null, food = null;
        Engine.BuildScene(() =>
        {
            world = new GameObject("ChallengeWorld", typeof(GameManager), typeof(BallSnake), typeof(BallMovementManager), typeof(FuryManager));
            block = new GameObject("Block", typeof(Block));
            star = new GameObject("Star", typeof(Block));
            food = new GameObject("Food", typeof(BallItem));
            food.SetActive(false);
        });
        (_world, _block, _star, _food) = (world, block, star, food);
        _block.GetComponent<Block>()._blockType = DATATYPE.BLOCK;
        _star.GetComponent<Block>()._blockType = DATATYPE.STARBLOCK;
        // Score and the game-started flag are static and last the whole run, so they are reset
        // here or an earlier test's values would leak in.
        GameManager.score = 0;
        GameManager.isGameStart = false;
    }

    public void Dispose()
    {
        foreach (var go in new[] { _world, _block, _star, _food }) Object.DestroyImmediate(go);
    }

    // Makes the challenge as ChallengeFactory does: its creator for the row's type, then Start.
    private static ChallengeBase Make(int type, string p1, string p2 = "", string p3 = "", string customInfo = "")
    {
        // The factory's creators are private, so the dictionary is read by reflection. It maps
        // each ChallengeType to a delegate that takes the config row and the saved info.
        var creators = (IDictionary)typeof(ChallengeFactory).GetField("challengeCreatorDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var config = new ChallengeConfigProto { challengeId = 100 + type, challengeType = type, param1 = p1, param2 = p2, param3 = p3 };
        // A non-empty customInfo is an earlier challenge's saved state; the restore test uses it
        // to check that the rolled target is kept.
        var info = new ChallengePersistentInfo { orderId = 1, challengeState = ChallengeState.Init, customInfo = customInfo };
        return (ChallengeBase)((Delegate)creators[(ChallengeType)type]).DynamicInvoke(config, info);
    }

    // Calls the handlers the challenge hooked on one of the game's static events.
    private static void Raise(Action evt, object challenge)
    {
        // Only delegates whose target is this challenge run, so handlers that other objects hooked
        // on the static event are skipped. A null event runs nothing.
        foreach (var d in evt?.GetInvocationList() ?? new Delegate[0])
        {
            if (d.Target == challenge) ((Action)d)();
        }
    }

    // Plays the game's events, e.g. "start;score 5;break star;end", to the challenge.
    private void Play(ChallengeBase challenge, string events)
    {
        var messages = MessageHandler.Instance;
        foreach (var e in events.Split(';'))
        {
            var p = e.Split(' ');
            string arg = p.Length > 1 ? p[1] : "";
            // Each event names the block it hits: "star" picks the star block, and a number picks
            // the plain block.
            Block block = (arg == "star" ? _star : _block).GetComponent<Block>();
            // For break and die, the number becomes the plain block's StartValue, which the
            // number-filtered rules compare; the star block gets 0.
            if (p[0] == "break" || p[0] == "die") block.StartValue = arg == "star" ? 0 : int.Parse(arg);
            switch (p[0])
            {
                case "start":
                    GameManager.score = 0;
                    messages.notify(Messages.GAME_START);
                    break;
                case "end":
                    messages.notify(Messages.GAME_END);
                    break;
                case "score":
                    // The static total and the notified delta are both updated, so a rule that
                    // reads either one sees the same game.
                    GameManager.score += int.Parse(arg);
                    messages.notify(Messages.SCORE_CHANGED, int.Parse(arg));
                    break;
                case "break":
                    messages.notify(Messages.BREAKING_CUBE, block);
                    break;
                case "die":
                    messages.notify<Block>(Messages.SNAKE_DIE, block);
                    break;
                case "eat":
                    var food = _food.GetComponent<BallItem>();
                    food.Value = int.Parse(arg);
                    messages.notify(Messages.EAT_FOOD, food);
                    break;
                case "fury":
                    // Invincibility is set before the fury handlers run, so scoring afterwards
                    // happens while it is on.
                    BallMovementManager.Instance.Invincible = true;
                    Raise(FuryManager.onFuryStart, challenge);
                    break;
                case "calm":
                    BallMovementManager.Instance.Invincible = false;
                    Raise(FuryManager.onFuryStop, challenge);
                    break;
                case "balls":
                    // The list is filled with n nulls because only its count matters; for example,
                    // 7 balls give a length of 6.
                    BallSnake.Instance.Balls.Clear();
                    BallSnake.Instance.Balls.AddRange(new Ball[int.Parse(arg)]);
                    Raise(BallSnake.onSnakeLengthChange, challenge);
                    break;
                case "alive":
                    // The game is marked running and the snake given a ball for this one Update
                    // call only, then the flag is cleared. The invariant culture makes "12.9"
                    // parse the same under any locale.
                    GameManager.isGameStart = true;
                    BallSnake.Instance.Balls.Add(null);
                    GameManager.GetInstance().SingleGameTime = float.Parse(arg, CultureInfo.InvariantCulture);
                    challenge.Update(0.1f);
                    GameManager.isGameStart = false;
                    break;
            }
        }
    }

    [Theory]
    // Finish N games: each game end counts.
    [InlineData(1, "2", "", "", "end;end", 2, true)]
    [InlineData(1, "3", "", "", "end;end", 2, false)]
    // Break cubes: star only, any, or numbers from param3 up; a window of games resets an unmet count, 0 sums all games.
    [InlineData(2, "0", "3", "-1", "break 1;break star;break 9;break star", 2, false)]
    [InlineData(2, "0", "3", "0", "break 1;break star", 2, false)]
    [InlineData(2, "0", "3", "5", "break 4;break 5;break 9", 2, false)]
    [InlineData(2, "1", "3", "0", "start;break 1;break 1;end", 0, false)]
    [InlineData(2, "0", "3", "0", "start;break 1;end;start;break 1;break 1", 3, true)]
    // Snake length: balls less one, the best in the game, cleared at its end.
    [InlineData(3, "9", "", "", "balls 7;balls 4", 6, false)]
    [InlineData(3, "9", "", "", "balls 10", 9, true)]
    [InlineData(3, "9", "", "", "balls 7;end", 0, false)]
    // Eat balls: any ball, or only balls of the rolled number.
    [InlineData(4, "3", "0", "", "eat 1;eat 5;eat 2", 3, true)]
    [InlineData(4, "3", "4", "", "eat 4;eat 5;eat 4", 2, false)]
    // Live: whole seconds of the game, cleared at its end.
    [InlineData(5, "30", "", "", "alive 12.9", 12, false)]
    [InlineData(5, "30", "", "", "alive 12.9;end", 0, false)]
    [InlineData(5, "30", "", "", "alive 31", 31, true)]
    // Score: gains summed over the window of games (losses ignored) and reset after it; a range counts games ending in it.
    [InlineData(6, "2", "10", "", "start;score 4;score -1;end;start;score 6", 10, true)]
    [InlineData(6, "1", "10", "", "start;score 4;end", 0, false)]
    [InlineData(6, "1", "5-8", "", "start;score 6;end", 1, true)]
    [InlineData(6, "2", "5-8", "", "start;score 9;end", 0, false)]
    // Score in one invincibility: gains while invincible, cleared when it stops.
    [InlineData(7, "5", "", "", "score 3;fury;score 2;score 1", 3, false)]
    [InlineData(7, "5", "", "", "fury;score 3;calm", 0, false)]
    // Die on a star block.
    [InlineData(8, "2", "", "", "die 3;die star;die star", 2, true)]
    // Score in a game without breaking a star block.
    [InlineData(9, "10", "", "", "start;score 12;end", 12, true)]
    [InlineData(9, "10", "", "", "start;break star;score 12;end", 0, false)]
    // Invincibility starts in one game, cleared at its end.
    [InlineData(10, "2", "", "", "start;fury;fury", 2, true)]
    [InlineData(10, "2", "", "", "start;fury;end", 0, false)]
    public void EachChallengeTypeMovesByItsRule(int type, string p1, string p2, string p3, string events, int progress, bool completed)
    {
        // Example trace for type 2 with params 0, 3 and 0: the events start;break
        // 1;end;start;break 1;break 1 count 1 break in the first game and 2 in the second. Window
        // 0 sums them to 3, which meets the target of 3. The checks come after Release, so Release
        // must leave progress and state unchanged.
        var challenge = Make(type, p1, p2, p3);
        challenge.Start();
        Play(challenge, events);
        challenge.Release();
        Assert.Equal(progress, challenge.progress);
        Assert.Equal(completed ? ChallengeState.Completed : ChallengeState.Processing, challenge.challengeState);
    }

    [Theory]
    [InlineData(2, "1;3", "2;6", "-1")]
    [InlineData(4, "3", "2;4;8", "")]
    [InlineData(6, "1;2", "50-150;300", "")]
    public void ASavedChallengeKeepsItsRolledTarget(int type, string p1, string p2, string p3)
    {
        // The target is rolled at random, so ten rounds are run. A restore that rolled again
        // instead of reading the saved info would differ on most rounds when the lists offer
        // several choices.
        for (int i = 0; i < 10; i++)
        {
            var rolled = Make(type, p1, p2, p3);
            var restored = Make(type, p1, p2, p3, rolled.GetPersistentCustomInfo());
            Assert.Equal((rolled.target, rolled.description), (restored.target, restored.description));
        }
    }

    [Fact]
    public void TheServersConfigRewritesTheTablesAndTheRewardLimits()
    {
        ChallengeConfigHelper.LoadConfigs();
        ChallengeSettingsConfigHelper.LoadConfigs();
        // Two achievement rows, the second with a parameter that holds a JSON object with commas,
        // and reward limits of 30 and 31.
        var config = (Hashtable)JSON.JsonDecode("{\"achievement\":[{\"id\":1,\"type\":1,\"params\":[\"2\"]},{\"id\":2,\"type\":4,\"params\":[\"10\",\"{\\\"a\\\":1,\\\"b\\\":2}\"]}]," +
            "\"rewardLowerLimit\":30,\"rewardUpperLimit\":31}");
        ChallengeHelper.SyncServerChallengeConfig(config);
        try
        {
            Assert.Equal("2", ChallengeConfigHelper.GetConfigById(1).param1);
            // The sync also writes the rewritten table into the data folder. This row ends in two
            // empty fields because it gives only one parameter.
            Assert.Contains("1,1,完成1局游戏,2,,", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "Tables/Challenge/challenge.txt")));
            Assert.InRange(ChallengeHelper.GetRandomReward(), 30, 31);
            // A parameter that holds commas comes back whole from the saved tables.
            ChallengeTypeConfigHelper.GetConfigById(2).param1 = "{\"a\":1,\"b\":2}";
            ChallengeTypeConfigHelper.SaveConfig();
            ChallengeConfigHelper.LoadConfigs();
            ChallengeTypeConfigHelper.LoadConfigs();
            // Reading the saved tables back must keep the comma-holding parameter as one field and
            // leave the third parameter empty.
            Assert.Equal(("10", "{\"a\":1,\"b\":2}", ""), (ChallengeConfigHelper.GetConfigById(2).param1, ChallengeConfigHelper.GetConfigById(2).param2, ChallengeConfigHelper.GetConfigById(2).param3));
            Assert.Equal(("{\"a\":1,\"b\":2}", "目标列表"), (ChallengeTypeConfigHelper.GetConfigById(2).param1, ChallengeTypeConfigHelper.GetConfigById(2).param2));
        }
        finally
        {
            // Back to the shipped tables for the rest of the run.
            Application.SetDataPath(GameRun.NewData());
            // These helpers hold their tables statically, so all three are reloaded from the fresh
            // folder.
            ChallengeConfigHelper.LoadConfigs();
            ChallengeSettingsConfigHelper.LoadConfigs();
            ChallengeTypeConfigHelper.LoadConfigs();
        }
    }

    [Fact]
    public void TheServersStateIsTakenWhenTheSavedOneCouldNotLoad()
    {
        // Index 0 of the saved sequence now points at id 99, which the test expects not to load.
        PlayerPrefs.SetString("ChallengeSystemStateInfo", NearlyDone.Replace("[12,", "[99,"));
        var manager = new ChallengeManager();
        manager.Init();
        try
        {
            Assert.Null(manager.GetCurrentChallenge());
            // The unaltered server state then takes over: index 0 of its sequence is id 12, at 299
            // points.
            manager.HandleChallengeSystemStateInfoFromServer((Hashtable)JSON.JsonDecode(NearlyDone));
            Assert.Equal((12, 299), (manager.GetCurrentChallenge().challengeConfig.challengeId, manager.GetCurrentChallenge().progress));
        }
        finally
        {
            // The manager is released even when an assertion fails.
            manager.Release();
        }
    }
}
