using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Scripts.Core.Message;
using Scripts.UI;
using UnityEngine;
using Xunit;

public class AdsTests
{
    [Fact]
    public void ADeadSnakeWatchesAVideoAndRunsOnOnceThenTheRunEnds()
    {
        // A tap on the game-over screen every second: the first death revives, the second has no revive left.
        var commands = new List<string> { "click UI_Canvas/GameStartUI/_btnStart", "wait 2", "drag 50", "release" };
        // Each round waits a second, dumps the screen and taps revive, for up to two minutes of
        // play.
        for (int i = 0; i < 120; i++) commands.AddRange(new[] { "wait 1", "screen", "click UI_Canvas/GameRebornUI/_btnRebornClick" });
        string play = GameRun.Play(GameRun.NewData(true), commands.ToArray());
        int ad = play.IndexOf("[ad] rewarded video shown");
        Assert.True(ad > 0, play);
        // Exactly one ad in the whole run, so the second death shows none.
        Assert.Single(Regex.Matches(play, @"\[ad\]"));
        string before = play.Substring(0, ad), after = play.Substring(ad);
        Assert.Contains("rebornNum=\"", before);
        Assert.Matches(@"GameRebornUI/_btnAgain\s", before);
        // The run goes on with the score it had and a new snake.
        int died = int.Parse(Regex.Matches(before, @"score (\d+), snake 0, coins \d+, running False").Last().Groups[1].Value);
        // After the video the snake is back with 5 balls and running, and its score is not
        // lowered.
        var runs = Regex.Match(after, @"score (\d+), snake 5, coins \d+, running True");
        Assert.True(runs.Success && int.Parse(runs.Groups[1].Value) >= died, after);
        // The second game-over screen offers no revive.
        string second = after.Substring(after.IndexOf("[GameRebornUI]"));
        // Cut at the next score line, so only the second game-over screen is searched.
        Assert.Contains("_btnAgainNoAds", second.Substring(0, second.IndexOf("\nscore ")));
        Assert.DoesNotContain("rebornNum", second);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    [InlineData(2, 2)]
    public void RevivesPerRunAreTheServersReliveTime(int reliveTime, int revives)
    {
        Application.SetDataPath(GameRun.NewData());
        new GameObject("AdManager", typeof(AdManager));
        var go = new GameObject("GameManager", typeof(GameManager));
        var game = go.GetComponent<GameManager>();
        Network.DealWithAdConfigs((Hashtable)JSON.JsonDecode("{\"code\":200,\"message\":\"\",\"data\":{\"GameInterval\":3,\"TimeInterval\":60,\"BannerEnable\":true,\"ReliveTime\":" + reliveTime + "}}"));
        // Two runs, so ResetRebornTime must give the full count back.
        for (int run = 0; run < 2; run++)
        {
            int n = 0;
            // Revives until CanReborn says no; n is the count used.
            for (; game.CanReborn(); n++) game.RebornSuccess();
            Assert.Equal(revives, n);
            game.ResetRebornTime();
        }
        Object.DestroyImmediate(go);
    }

    [Fact]
    public void EachSkinVideoCountsForItsSkinAndTheLastUnlocksIt()
    {
        const string Node = "click UI_Canvas/UISkin(Clone)/_content/UISkinCell(Clone)/_content/UISkinNode(Clone)/_btnSkin#3";
        string play = GameRun.Play(GameRun.NewData(true), "click UI_Canvas/GameStartUI/_btnSkin", "wait 1", "screen",
            Node, "wait 1", "screen", Node, "wait 1", "screen");
        // Splitting on the click echo gives three parts: before the first tap, between the taps,
        // after the second.
        string[] screens = play.Split("clicked UI_Canvas/UISkin(Clone)/_content/UISkinCell(Clone)/_content/UISkinNode(Clone)/_btnSkin#3");
        Assert.Equal(3, screens.Length);
        Assert.Contains("_videoTime=\"2\"", screens[0]);
        Assert.Contains("_videoTime=\"1\"", screens[1]);
        Assert.Equal(2, Regex.Matches(play, @"\[ad\] rewarded video shown").Count);
        // The second video unlocks the skin, so no video count is left and the skin count goes to
        // 2/3.
        Assert.DoesNotContain("_videoTime=", screens[2]);
        Assert.Contains("_txtSkinCount=\"2/3\"", screens[2]);
        Assert.Contains("upload_skin_info device=", screens[2]);
        Assert.Matches("upload_skin_info .*skins=1,3", play);
    }
}
