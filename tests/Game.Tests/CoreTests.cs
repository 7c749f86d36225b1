/*
 * Each test drives one part of the framework through its public calls: the message hub, the
 * localization table, the challenge-state JSON, lazily created manager singletons, and table
 * copying. The singleton test restores the static fields it clears.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Scripts.Core.Message;
using UnityEngine;
using Xunit;

// The game's own framework parts, through the code that calls them.
public class CoreTests
{
    [Fact]
    public void MessageReachesItsListenerWithItsArguments()
    {
        object[] got = null;
        DelegateDef.Handler handler = args => got = args;
        MessageHandler.Instance.addListener<int>(Messages.BUY_SKIN_COST_UPDATE, handler);
        MessageHandler.Instance.notify(Messages.BUY_SKIN_COST_UPDATE, 7);
        // After removal, the second notify must not reach the handler, so got still holds only the
        // 7.
        MessageHandler.Instance.removeListener<int>(Messages.BUY_SKIN_COST_UPDATE, handler);
        MessageHandler.Instance.notify(Messages.BUY_SKIN_COST_UPDATE, 8);
        Assert.Equal(new object[] { 7 }, got);
    }

    [Fact]
    public void LocalizationReadsTheShippedTableByLanguage()
    {
        var localization = new GameObject("Localization", typeof(LocalizationManager)).GetComponent<LocalizationManager>();
        localization.Init();
        localization.Language = LocalizationManager.SystemLanguage.Chinese;
        // With Chinese selected the key itself comes back; Others gives the English text, and an
        // unknown key gives an empty string.
        Assert.Equal("完成1局游戏", localization.LocalizationString("完成1局游戏"));
        localization.Language = LocalizationManager.SystemLanguage.Others;
        Assert.Equal("Finish 1 game", localization.LocalizationString("完成1局游戏"));
        Assert.Equal(string.Empty, localization.LocalizationString("no such key"));
    }

    [Fact]
    public void ChallengeStateSurvivesItsJsonRoundTrip()
    {
        var info = new ChallengeSystemPersistentInfo
        {
            currentGroupId = 2,
            currentChallengeSequence = new[] { 11, 12, 13 },
            currentChallengeIndex = 1,
            currentChallengePersistentInfo = new ChallengePersistentInfo { orderId = 5, progress = 3, challengeState = ChallengeState.Completed, customInfo = "{\"n\":1}" },
        };
        var back = ChallengeHelper.DeserializeChallengeSystemPersistentInfo(ChallengeHelper.SerializeChallengeSystemPersistentInfo(info));
        Assert.Equal(info.currentChallengeSequence, back.currentChallengeSequence);
        Assert.Equal((2, 1, 5, 3, ChallengeState.Completed, "{\"n\":1}"), (back.currentGroupId, back.currentChallengeIndex,
            back.currentChallengePersistentInfo.orderId, back.currentChallengePersistentInfo.progress,
            back.currentChallengePersistentInfo.challengeState, back.currentChallengePersistentInfo.customInfo));
    }

    [Fact]
    public void ManagersAskedForBeforeTheSceneMadeThemKeepOneInstance()
    {
        // The private static _instance fields of three managers are saved and cleared, so each
        // Instance is first requested with no scene object made. The fields are restored in
        // finally for later tests.
        var fields = new[] { typeof(GameCenterManager), typeof(LocalizationManager), typeof(DeviceManager) }
            .Select(t => t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
        var kept = fields.Select(f => f.GetValue(null)).ToArray();
        foreach (var f in fields) f.SetValue(null, null);
        try
        {
            LocalizationManager.Instance.Init();
            LocalizationManager.Instance.Language = LocalizationManager.SystemLanguage.Others;
            Assert.Equal("Finish 1 game", LocalizationManager.Instance.LocalizationString("完成1局游戏"));
            // Asking twice must return the same object, not a new one per call.
            Assert.Same(GameCenterManager.Instance, GameCenterManager.Instance);
            Assert.Same(DeviceManager.Instance, DeviceManager.Instance);
        }
        finally
        {
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, kept[i]);
        }
    }

    [Fact]
    public void ATableWhoseSourceCannotBeReadIsNotCopiedEmpty()
    {
        Application.SetDataPath(GameRun.NewData());
        // Copying a table that is missing from the shipped data must not leave an empty file in
        // the data folder.
        ConfigurationUtils.InitFile("/Tables/missing.txt");
        Assert.False(File.Exists(ConfigurationUtils.GetFilePath("/Tables/missing.txt")));
    }
}
