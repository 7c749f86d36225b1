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
        for (int i = 0; i < 120; i++) commands.AddRange(new[] { "wait 1", "screen", "click UI_Canvas/GameRebornUI/_btnRebornClick" });
        string play = GameRun.Play(GameRun.NewData(true), commands.ToArray());
        int ad = play.IndexOf("[ad] rewarded video shown");
        Assert.True(ad > 0, play);
        Assert.Single(Regex.Matches(play, @"\[ad\]"));
        string before = play.Substring(0, ad), after = play.Substring(ad);
        Assert.Contains("rebornNum=\"", before);
        Assert.Matches(@"GameRebornUI/_btnAgain\s", before);
        // The run goes on with the score it had and a new snake.
        int died = int.Parse(Regex.Matches(before, @"score (\d+), snake 0, coins \d+, running False").Last().Groups[1].Value);
        var runs = Regex.Match(after, @"score (\d+), snake 5, coins \d+, running True");
        Assert.True(runs.Success && int.Parse(runs.Groups[1].Value) >= died, after);
        // The second game-over screen offers no revive.
        string second = after.Substring(after.IndexOf("[GameRebornUI]"));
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
        for (int run = 0; run < 2; run++)
        {
            int n = 0;
            for (; game.CanReborn(); n++) game.RebornSuccess();
            Assert.Equal(revives, n);
            game.ResetRebornTime();
        }
        Object.DestroyImmediate(go);
    }

    [Fact]
    public void EachSkinVideoCountsForItsSkinAndTheLastUnlocksIt()
    {
        Application.SetDataPath(GameRun.NewData());
        NetworkConfig.GAME_SERVER_URL = "http://127.0.0.1:9/";
        var skins = new GameObject("SkinManager", typeof(SkinManager)).GetComponent<SkinManager>();
        skins.Init();
        new GameObject("AdManager", typeof(AdManager));
        var nodeObject = new GameObject("UISkinNode");
        nodeObject.SetActive(false);
        var node = nodeObject.AddComponent<UISkinNode>();
        node._skinId = 3;
        var heard = new List<Messages>();
        DelegateDef.Handler revive = o => heard.Add(Messages.REWARD_AD_SUCCESS);
        // What UISkin does on the message.
        DelegateDef.Handler skin = o =>
        {
            heard.Add(Messages.WATCH_VIDEO_SKIN_SUCCESS);
            skins.AddWatchVideoTime(skins.CurrentVideoSkinId);
        };
        MessageHandler.Instance.addListener(Messages.REWARD_AD_SUCCESS, revive);
        MessageHandler.Instance.addListener(Messages.WATCH_VIDEO_SKIN_SUCCESS, skin);
        Assert.Equal(2, skins.GetNeedWatchVideoTime(3));
        node.SkinBtnClicked();
        Engine.Step(0.02f);
        Assert.Equal(1, skins.GetNeedWatchVideoTime(3));
        Assert.False(skins.HasThisSkin(3));
        node.SkinBtnClicked();
        Engine.Step(0.02f);
        Assert.True(skins.HasThisSkin(3));
        Assert.Equal(new[] { Messages.WATCH_VIDEO_SKIN_SUCCESS, Messages.WATCH_VIDEO_SKIN_SUCCESS }, heard);
        MessageHandler.Instance.removeListener(Messages.REWARD_AD_SUCCESS, revive);
        MessageHandler.Instance.removeListener(Messages.WATCH_VIDEO_SKIN_SUCCESS, skin);
        Object.DestroyImmediate(nodeObject);
    }
}
