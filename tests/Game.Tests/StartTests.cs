/*
 * Starts the game on fresh data and checks the first screen: the user-info request, the start
 * menu, 100 coins and the challenge text.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMenuWithTheServersCoinsAndTheChallenge()
    {
        string screen = GameRun.Play(GameRun.NewData(), "screen");
        Assert.Contains("POST /user/get_user_info", screen);
        Assert.Contains("[GameStartUI]", screen);
        Assert.Contains("_txtCoin=\"100\"", screen);
        Assert.Contains("detailText=\"Finish 1 game\"", screen);
    }
}
