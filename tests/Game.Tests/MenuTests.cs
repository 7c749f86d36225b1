// The start menu's other jobs: settings, leaderboard, share, remove ads, shop, rating prompt, tutorial, languages.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Path prefix of the settings dialog's controls under the UI canvas; a control name is
    /// appended to it to form both click commands and the "clicked ..." markers searched for in the
    /// output.
    /// </summary>
    private const string Settings = "UI_Canvas/SettingUI/";

    // A player's data folder with these PlayerPrefs ints already saved.
    private static string DataWith(params (string key, int value)[] prefs)
    {
        // Each call gets a new folder, so prefs written here cannot leak between tests.
        string data = GameRun.NewData();
        // The data path is switched before any int is written, so the writes below happen while
        // this folder is current and a later GameRun.Play on it starts with them.
        Application.SetDataPath(data);
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        return data;
    }

    // The output after the first line that starts with the marker.
    private static string After(string output, string marker)
    {
        // Ordinal matching compares the raw characters, independent of culture, which matters
        // because the output carries Chinese texts.
        int i = output.IndexOf(marker, StringComparison.Ordinal);
        // Without this check a missing marker gives -1, and Substring(-1 + marker.Length) would
        // silently return output from a wrong position instead of failing.
        Assert.True(i >= 0, "missing: " + marker);
        // The marker itself is skipped, so the result starts right after it and holds only what
        // the game printed after that click.
        return output.Substring(i + marker.Length);
    }

    [Fact]
    public void SettingsMuteTheEffectsKeepItAfterARestartAndRestoreFindsNothing()
    {
        string data = GameRun.NewData();
        // The commands run in order: open settings, take a screen, toggle sound and restore
        // purchases, take a screen, close the dialog, take a final screen.
        string run = GameRun.Play(data, "click UI_Canvas/GameStartUI/_btnSetting", "wait 0.5", "screen",
            "click " + Settings + "_toggleSound", "click " + Settings + "_restorePurchases", "wait 0.2", "screen",
            "click " + Settings + "_btnDarkClose", "wait 0.2", "screen");
        // Only the first screen, taken before any toggle, can show both toggles on, so this checks
        // the default state.
        Assert.Contains("_toggleSound=on _toggleMusic=on", run);
        // Searching only after the toggle click keeps the first screen's "on" state out of the
        // checks below.
        string toggled = After(run, "clicked " + Settings + "_toggleSound");
        Assert.Contains("_toggleSound=off _toggleMusic=on", toggled);
        Assert.Contains("effects muted, music on", toggled);
        Assert.Contains("[store] restore purchases: nothing was bought", toggled);
        // Restoring purchases must not leave the loading spinner showing on the screen after it.
        Assert.DoesNotContain("[UILoadProgress", toggled);
        Assert.DoesNotContain("[SettingUI]", After(run, "clicked " + Settings + "_btnDarkClose"));

        // A second run on the same data folder acts as a restart; its first screen is taken before
        // settings are opened.
        string again = GameRun.Play(data, "screen", "click UI_Canvas/GameStartUI/_btnSetting", "wait 0.5", "screen");
        // In a screen's status block the running, skin and effects lines follow one another, so
        // this matches the restarted menu's own screen with any skin name.
        Assert.Matches("running False\nskin .*\neffects muted, music on", again);
        Assert.Contains("_toggleSound=off _toggleMusic=on", again);
    }

    [Fact]
    public void SettingsTogglesSaveTheirStateAndSoundManagerAppliesItAtStart()
    {
        // This test runs in this process without the host program, on a fresh data folder.
        Application.SetDataPath(GameRun.NewData());
        var sound = NewSoundManager();
        var settings = new GameObject("settings").AddComponent<UISettings>();
        settings.ChangeSoundState(false);
        settings.ChangeMusicState(true);
        // The defaults passed are the opposite of the expected values (1 for SoundOn, 0 for
        // MusicOn), so the check passes only if both ints were really written.
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("SoundOn", 1), PlayerPrefs.GetInt("MusicOn", 0)));
        // The manager created before the settings component, and never handed to it, still has
        // both effect sources muted.
        Assert.True(sound._effectSource.mute && sound._hitSource.mute);
        Assert.False(sound._bgmSource.mute);

        // A new manager starts with its sources unmuted; only Init can mute them, from the saved
        // prefs.
        var next = NewSoundManager();
        next.Init();
        Assert.True(next._effectSource.mute && next._hitSource.mute);
        Assert.False(next._bgmSource.mute);
    }

    /// <summary>
    /// Builds a SoundManager with its three AudioSources on one object, set by hand since no scene
    /// wires them here.
    /// </summary>
    private static SoundManager NewSoundManager()
    {
        var go = new GameObject("sound");
        var sound = go.AddComponent<SoundManager>();
        sound._bgmSource = go.AddComponent<AudioSource>();
        sound._effectSource = go.AddComponent<AudioSource>();
        sound._hitSource = go.AddComponent<AudioSource>();
        return sound;
    }

    [Fact]
    public void RankSignsInAndShowsTheBestScoreAndAFailedSignInClosesTheSpinner()
    {
        // The best score is saved under the key "HightScore", as spelled here.
        string data = DataWith(("HightScore", 512));
        string board = GameRun.Play(data, "click UI_Canvas/GameStartUI/_btnRank", "wait 0.2", "screen");
        Assert.Contains("[leaderboard] snake_rank: 512", board);
        Assert.DoesNotContain("[UILoadProgress", board);

        // GAME_CENTER=off makes the host's sign-in fail; the script clicks rank, closes the
        // message box, then clicks rank again.
        string failed = GameRun.PlayWith("GAME_CENTER=off", data, "click UI_Canvas/GameStartUI/_btnRank", "wait 0.2", "screen",
            "click UI_Canvas/UIMessageBox(Clone)/_btnDarkClose", "click UI_Canvas/GameStartUI/_btnRank", "wait 0.2", "screen");
        Assert.DoesNotContain("[leaderboard]", failed);
        // The refusal shows after the first rank click and, checked on the next line, again after
        // the retry.
        Assert.Contains("_message=\"请先打开GameCenter功能\"", After(failed, "clicked UI_Canvas/GameStartUI/_btnRank"));
        Assert.Contains("_message=\"请先打开GameCenter功能\"", After(failed, "clicked UI_Canvas/UIMessageBox(Clone)/_btnDarkClose"));
        // Both failures must close the loading spinner that a rank click opens.
        Assert.DoesNotContain("[UILoadProgress", failed);
    }

    [Fact]
    public void ShareRemoveAdsShopAndRechargeEachAnswer()
    {
        // One script: share, remove ads, open the shop and buy its first pack, close the message,
        // close the shop, then press the recharge button.
        string run = GameRun.Play(GameRun.NewData(), "click UI_Canvas/GameStartUI/_btnShare", "click UI_Canvas/GameStartUI/_btnRemoveAd",
            "wait 0.2", "screen", "click UI_Canvas/UIMessageBox(Clone)/_btnDarkClose", "click UI_Canvas/GameStartUI/_btnShop", "wait 0.2",
            "click UI_Canvas/UICharge/_content/UIChargeCell/_btnIAP", "wait 0.2", "screen", "click UI_Canvas/UIMessageBox(Clone)/_btnDarkClose",
            "click UI_Canvas/UICharge/_btnClose", "click UI_Canvas/GameStartUI/_btnPurchase", "wait 0.2", "screen");
        Assert.Contains("[share] 只有1%的人能玩到1000分", run);
        Assert.Contains("_message=\"You have purchased this product!\"", run);
        Assert.DoesNotContain("[UILoadProgress", run);
        // Screens after the pack's purchase button still show the shop, with the
        // unavailable-recharge message over it.
        string pack = After(run, "clicked UI_Canvas/UICharge/_content/UIChargeCell/_btnIAP");
        Assert.Contains("[UICharge]", pack);
        Assert.Contains("_message=\"充值功能暂未开放\"", pack);
        // After the shop closes, the recharge button on the menu answers with the same message.
        string closed = After(run, "clicked UI_Canvas/UICharge/_btnClose");
        Assert.DoesNotContain("[UICharge]", closed);
        Assert.Contains("_message=\"充值功能暂未开放\"", closed);
    }

    [Fact]
    public void AShareAnswerReachesTheCallerOnce()
    {
        int answers = 0;
        string target = null;
        ShareManager.Instance.Init();
        ShareManager.Instance._onShareSuccess = t =>
        {
            answers++;
            target = t;
        };
        ShareManager.Instance.NativeShare("hello");
        // Exactly one answer, carrying the target name "share sheet".
        Assert.Equal((1, "share sheet"), (answers, target));
    }

    [Fact]
    public void TheRatingPromptShowsOnALaterMenuAndANeverIsNotAskedAgain()
    {
        string data = DataWith(("HightScore", 512));
        // Goes to the skin screen and back, which returns to the menu a second time and takes a
        // screen there.
        string[] toMenu = { "click UI_Canvas/GameStartUI/_btnSkin", "wait 1", "click UI_Canvas/UISkin(Clone)/_btnBack", "wait 1", "screen" };
        // The first menu screen, a return to the menu, a refusal of the prompt, then another
        // return.
        string run = GameRun.Play(data, "screen", toMenu[0], toMenu[1], toMenu[2], toMenu[3], toMenu[4],
            "click UI_Canvas/UIComment(Clone)/_btnRefuse", "wait 0.5", "screen", toMenu[0], toMenu[1], toMenu[2], toMenu[3], toMenu[4]);
        // The first menu, before the skin click, must not ask.
        Assert.DoesNotContain("[UIComment", run.Substring(0, run.IndexOf("clicked UI_Canvas/GameStartUI/_btnSkin")));
        string later = After(run, "clicked UI_Canvas/UISkin(Clone)/_btnBack");
        // The prompt shows on the return to the menu and before the refusal click.
        Assert.Contains("[UIComment(Clone)]", later.Substring(0, later.IndexOf("clicked UI_Canvas/UIComment(Clone)/_btnRefuse")));
        // The server logs on its own thread, so its line may come before the click's.
        Assert.Contains("GET /logstores/comment_log/track device=", run);
        // Refusing records comment status 3.
        Assert.Contains("recorded: comment_status=3", run);
        // After the refusal, no screen, including the next return to the menu, shows the prompt
        // again.
        Assert.DoesNotContain("[UIComment", After(run, "clicked UI_Canvas/UIComment(Clone)/_btnRefuse"));
    }

    /// <summary>
    /// Rows read as: best score, NeedToShowComment, times already shown, login days, whether to
    /// ask. A best of 400 is too low and 401 is enough. NeedToShowComment 0 never asks. One day
    /// suffices after no showing, two after one showing, five after two.
    /// </summary>
    [Theory]
    [InlineData(401, 1, 0, 1, true)]
    [InlineData(400, 1, 0, 1, false)]
    [InlineData(500, 0, 0, 1, false)]
    [InlineData(500, 1, 1, 1, false)]
    [InlineData(500, 1, 1, 2, true)]
    [InlineData(500, 1, 2, 4, false)]
    [InlineData(500, 1, 2, 5, true)]
    public void TheRatingPromptAsksAboveScore400UntilANeverAndLessOftenEachTime(int best, int need, int shown, int days, bool asks)
    {
        Application.SetDataPath(GameRun.NewData());
        PlayerPrefs.SetInt("HightScore", best);
        PlayerPrefs.SetInt("NeedToShowComment", need);
        PlayerPrefs.SetInt("CommentShowTime", shown);
        PlayerPrefs.SetInt("LoginDays", days);
        Assert.Equal(asks, CommentManager.Instance.NeedToShowCommentDialog());
    }

    [Fact]
    public void TheTutorialPausesForItsTipsAndStopsActingWhenTheRunEnds()
    {
        var commands = new List<string> { "click UI_Canvas/GameStartUI/_btnStart", "wait 1.2", "screen", "wait 1", "drag 0", "release", "screen" };
        for (int i = 0; i < 60; i++) commands.AddRange(new[] { "wait 1.1", "screen", "drag 0", "release" });
        // Each screen's running line comes just before its effects line, so splitting at
        // "\neffects " puts screen i's dialogs and running state in piece i.
        string[] screens = GameRun.Play(GameRun.NewData(), commands.ToArray()).Split("\neffects ");
        // The first screen, taken 1.2 s after start, shows the first tip with the game paused.
        Assert.Contains("[GuideUI] Tip=\"Slide your finger to steer the snake\"", screens[0]);
        Assert.Contains("running False", screens[0]);
        // The tap after the first screen dismisses the tip and the game runs.
        Assert.DoesNotContain("Tip=", screens[1]);
        Assert.Contains("running True", screens[1]);
        // The pieces are joined back so later tips can be searched anywhere in the run.
        string run = string.Join("\n", screens);
        Assert.Contains("Tip=\"Collect balls to grow longer\"", run);
        Assert.Contains("Tip=\"Hitting blocks makes the snake shorter\"", run);
        // Taps on the game-over screen no longer start the game.
        Assert.DoesNotContain("running True", After(run, "[GameRebornUI]"));
    }

    [Fact]
    public void TheTutorialShowsOnlyUntilItHasEnded()
    {
        // FirstStartGame 0 marks the tutorial as ended, so the run starts at once without the
        // guide.
        string run = GameRun.Play(DataWith(("FirstStartGame", 0)), "click UI_Canvas/GameStartUI/_btnStart", "wait 1.5", "screen");
        Assert.Contains("running True", run);
        Assert.DoesNotContain("[GuideUI]", run);
    }

    [Fact]
    public void ChineseSystemsGetTheChineseTexts()
    {
        // LANG=zh_CN.UTF-8 selects the Chinese texts; the first screen is the menu with its first
        // challenge, the second the tutorial tip.
        string run = GameRun.PlayWith("LANG=zh_CN.UTF-8", GameRun.NewData(), "screen", "click UI_Canvas/GameStartUI/_btnStart", "wait 1.2", "screen");
        Assert.Contains("headerText=\"新挑战 1\" detailText=\"完成1局游戏\"", run);
        Assert.Contains("[GuideUI] Tip=\"滑动手指控制一条灵活的蛇\"", run);
    }
}
