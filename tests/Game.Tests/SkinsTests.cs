/*
 * Drives the game through scripted runs and direct component calls to check the skin screen, the
 * skin lottery, the saving of owned and selected skins, and the lottery price. The end-to-end test
 * reuses one data directory across three GameRun.Play calls, so coins, owned skins and the
 * selection carry from one run to the next. The other tests build a SkinManager or GameManager on
 * a fresh data path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Scripts.Core.Message;
using UnityEngine;
using Xunit;

public class SkinsTests
{
    /// <summary>
    /// Click on one skin's button in the skin screen, without the skin id; callers append the id to
    /// choose which skin to press.
    /// </summary>
    private const string Node = "click UI_Canvas/UISkin(Clone)/_content/UISkinCell(Clone)/_content/UISkinNode(Clone)/_btnSkin#";

    // The main ball's look for each skin of skin.txt (a gradual skin's main ball takes the start colour).
    private static readonly Dictionary<int, string> Balls = new Dictionary<int, string>
    {
        { 1, "#FFFFFF" }, { 2, "#FF5050" }, { 3, "#50A0FF" }, { 4, "#FFC800" }, { 5, "#00DCFF" }, { 6, "skins0" }, { 7, "skins1" },
    };

    [Fact]
    public void SkinScreenListsTheTableDrawsSelectsAndKeepsASkin()
    {
        string data = GameRun.NewData();
        string play = GameRun.Play(data, "click UI_Canvas/GameStartUI/_btnSkin", "wait 1", "screen",
            "click UI_Canvas/UISkin(Clone)/_btnGetSkin", "wait 7", "screen", "click UI_Canvas/UILottery(Clone)/_btnClose",
            "click UI_Canvas/UISkin(Clone)/_btnGetSkin", "wait 1", "screen", Node + "1", "wait 2", "screen");
        // The first screen shows three skin groups with their owned/total counts and 100 coins
        // against a cost of 100, so exactly one draw is affordable.
        Assert.Contains("_title=\"纯色\" _txtSkinCount=\"1/3\" _title=\"渐变\" _txtSkinCount=\"0/2\" _title=\"花纹\" _txtSkinCount=\"0/2\" _txtCoin=\"100\" _txtCost=\"100\"", play);
        // The draw spends all 100 coins; the captured digit is the skin won, and the test uses it
        // to look up that skin's ball in Balls.
        var won = Regex.Match(play, @"/user/get_skin .*-> 200 skin (\d) cost=100 coins=0");
        Assert.True(won.Success, play);
        int id = int.Parse(won.Groups[1].Value);
        // The lottery adds and selects the skin, and shows the new coins and cost.
        Assert.Contains("_txtCoin=\"0\" _txtCost=\"150\"", play);
        Assert.Contains("skin " + id + ", ball " + Balls[id], play);
        // Too few coins for the second: the box, and nothing asked of the server.
        Assert.Contains("[UIConfirmBox(Clone)] _title=\"金币不足\"", play);
        // Only one get_skin request appears in the whole run, which shows the second attempt
        // stopped on the client.
        Assert.Single(Regex.Matches(play, "/user/get_skin"));
        // Only the text after the last click on skin 1 is searched, so this checks that pressing
        // it switched the selection back to skin 1.
        Assert.Contains("skin 1, ball #FFFFFF", play.Substring(play.LastIndexOf("_btnSkin#1")));

        // Select it, go back to the menu and play.
        play = GameRun.Play(data, "click UI_Canvas/GameStartUI/_btnSkin", "wait 1", Node + id, "wait 2", "screen",
            "click UI_Canvas/UISkin(Clone)/_btnBack", "wait 1", "screen", "click UI_Canvas/GameStartUI/_btnStart", "wait 2");
        Assert.Contains("skin " + id + ", ball " + Balls[id], play);
        // Only output after the back click is searched, so the start menu must reappear after
        // leaving the skin screen.
        Assert.Contains("[GameStartUI]", play.Substring(play.IndexOf("_btnBack")));
        Assert.DoesNotContain("Exception", play);
        // After a restart the snake of a new game wears it.
        play = GameRun.Play(data, "click UI_Canvas/GameStartUI/_btnStart", "wait 1", "screen");
        Assert.Contains("skin " + id + ", ball " + Balls[id], play);
    }

    /// <summary>
    /// Seeds the owned-skins preference with a comma list before Init runs; with owned left null,
    /// the saved state in data is used as it is.
    /// </summary>
    private static SkinManager Skins(string data, string owned = null)
    {
        Application.SetDataPath(data);
        if (owned != null) PlayerPrefs.SetString("CurrentSkins", owned);
        var skins = new GameObject("SkinManager", typeof(SkinManager)).GetComponent<SkinManager>();
        skins.Init();
        return skins;
    }

    [Theory]
    [InlineData("1", "2,3,4,5,6,7")]
    [InlineData("1,2,3,4,5", "6,7")]
    [InlineData("1,2,3,6,7", "4,5")]
    [InlineData("1,4,5,6,7", "2,3")]
    [InlineData("1,2,3,4,5,6,7", "-1")]
    public void LotteryDrawsEverySkinThePlayerLacksAndNoOther(string owned, string lacking)
    {
        var skins = Skins(GameRun.NewData(), owned);
        var drawn = new HashSet<int>();
        // Duplicates collapse in the set, so only the distinct ids drawn are compared; when all
        // seven skins are owned, the only value drawn is -1.
        for (int i = 0; i < 400; i++) drawn.Add(skins.GetRandomSkin());
        Assert.Equal(lacking, string.Join(",", drawn.OrderBy(x => x)));
    }

    [Fact]
    public void OwnedAndSelectedSkinsAreSavedAndReadBack()
    {
        string data = GameRun.NewData();
        var skins = Skins(data);
        Assert.Equal(1, skins.SelectedSkinId);
        Assert.Equal(new[] { 1 }, skins.GetCurrentSkins().Select(s => s.id));
        skins.AddSkin(6);
        Engine.Step(0.02f);
        // Stands for choosing skin 6 after it was added; the next Skins call on the same data must
        // read both the ownership and the selection back.
        MessageHandler.Instance.notify(Messages.SKIN_CHANGED, 6);

        skins = Skins(data);
        Assert.Equal(new[] { 1, 6 }, skins.GetCurrentSkins().Select(s => s.id));
        Assert.Equal(6, skins.SelectedSkinId);
        Assert.True(skins.HasThisSkin(6));
        // Type 3 still reports skin 1 here, even though skin 6 is owned and selected.
        Assert.Equal(1, skins.GetActiveSkinByType(3));
    }

    [Theory]
    [InlineData(0, 100)]
    [InlineData(3, 250)]
    public void LotteryCostGrowsBy50ForEachSkinBought(int bought, int cost)
    {
        Application.SetDataPath(GameRun.NewData());
        var game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        game.BuySkinTime = bought;
        // The cost is 100 plus 50 per skin bought: 0 bought gives 100, and 3 bought gives 100 + 3
        // × 50 = 250.
        Assert.Equal(cost, game.GetCurrentLotteryCost());
        Object.DestroyImmediate(game.gameObject);
    }
}
