// The boot sync with the server stand-in and the daily reward: through the host program, and DailyRewardManager's rules in-process.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Scripts.GameLogic.Managers;
using Scripts.Utils;
using UnityEngine;
using Xunit;

public class ServerDailyRewardTests
{
    /// <summary>
    /// The get-reward button of the daily reward dialog's cell.
    /// </summary>
    private const string Cell = "click UI_Canvas/UIDailyReward(Clone)/_content/UIDailyRewardCell(Clone)/_btnGetReward";
    private const string Close = "click UI_Canvas/UIDailyReward(Clone)/_btnDarkClose";

    // One server stand-in for these tests, on a free loopback port, shared by several runs.
    private static readonly Lazy<string> _server = new Lazy<string>(Program.StartServer);

    // Posts "key=value" fields for a device to the server stand-in and returns its answer.
    private static string Post(string path, string device, params string[] fields)
    {
        // Each field splits at "=" into key and value; a key given twice makes ToDictionary throw.
        var form = fields.Select(f => f.Split('=')).ToDictionary(kv => kv[0], kv => kv[1]);
        // Set after the fields, so the device id always wins.
        form["device_id"] = device;
        using (var client = new HttpClient())
        {
            // Blocks on the request and its body synchronously.
            return client.PostAsync(_server.Value + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }
    }

    [Fact]
    public void AnotherDevicesCoinsAndSkinsOnTheServerShowOnTheMenu()
    {
        // The same player on a new install: the server holds 500 coins, skin 6 and one lottery.
        string device = Guid.NewGuid().ToString("N");
        // The new device starts with 100 coins; 100 + 400 gives the 500 checked below.
        Post("user/achieve_complete", device, "coin=400");
        Post("user/get_skin", device, "cost=0", "skin_id=6");
        string data = GameRun.NewData();
        // The host reads this file as its device id, so the new install belongs to the same
        // device.
        File.WriteAllText(Path.Combine(data, "device-id"), device);

        // The 30 s wait lets the boot sync finish before the first screen.
        string output = GameRun.Play(data + " --server " + _server.Value, "wait 30", "screen", "click UI_Canvas/GameStartUI/_btnSkin", "wait 3", "screen");
        Assert.Contains("_txtCoin=\"500\"", output);
        Assert.Contains("_txtSkinCost=\"150\"", output);
        Assert.Contains("_title=\"花纹\" _txtSkinCount=\"1/2\"", output);
    }

    [Fact]
    public void TodaysRewardIsTakenAndAddsItsCoinsOnTheMenuAndTheServer()
    {
        string output = GameRun.Play(GameRun.NewData(), "wait 30", "screen", Cell, "wait 20", "screen", Close, "wait 1", "screen");
        // Splitting at "clicked " gives three pieces: before the reward click, after it, and after
        // the close click.
        string[] screens = output.Split("clicked ");
        Assert.Equal(3, screens.Length);
        // The first screen shows all five days.
        for (int day = 1; day <= 5; day++)
        {
            Assert.Contains("_dayCount=\"" + day + "\"", screens[0]);
        }
        // Exactly one get-reward button is showing, today's.
        Assert.Equal(2, screens[0].Split("/_btnGetReward").Length);
        Assert.Contains("POST /user/get_daily_reward", output);
        // 100 + 50 = 150 coins.
        Assert.Contains("+50 coins coins=150", output);
        Assert.Contains("_txtCoin=\"150\"", screens[1]);
        Assert.DoesNotContain("[UIDailyReward(Clone)]", screens[2]);
    }

    // A running host program driven one command at a time.
    private sealed class Live : IDisposable
    {
        private readonly Process _process;

        public Live(string data)
        {
            // Starts the host program on the given data folder and the shared server, in English.
            var start = new ProcessStartInfo("dotnet", "Example.dll --data " + data + " --server " + _server.Value)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["LANG"] = "en_US.UTF-8";
            _process = Process.Start(start);
            // Standard error is read and dropped so the process cannot stall on a full error pipe.
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginErrorReadLine();
        }

        // Runs the command, then returns the screen.
        public string Do(string command)
        {
            // A screen after every command ends each answer with the status line starting "score
            // ".
            _process.StandardInput.WriteLine(command + "\nscreen");
            var sb = new System.Text.StringBuilder();
            string line;
            // Reading stops at the status line or when the process closes its output.
            while ((line = _process.StandardOutput.ReadLine()) != null)
            {
                sb.AppendLine(line);
                if (line.StartsWith("score ")) break;
            }
            return sb.ToString();
        }

        // Waits (in game time) until the screen shows the text.
        public string Until(string text)
        {
            // Up to 101 screens, one game second apart; the last one is returned even if the text
            // never appeared, so the caller's check fails.
            string screen = Do("wait 1");
            for (int i = 0; i < 100 && !screen.Contains(text); i++)
            {
                screen = Do("wait 1");
            }
            return screen;
        }

        public void Dispose()
        {
            // Asks the host to quit and waits up to 30 s before releasing it.
            _process.StandardInput.WriteLine("quit");
            _process.WaitForExit(30000);
            _process.Dispose();
        }
    }

    [Fact]
    public void ASecondTryTheSameDayIsRefusedAndAddsNothing()
    {
        string data = GameRun.NewData();
        using (var first = new Live(data))
        {
            // The same device shows the dialog twice before either takes the reward.
            Assert.Contains("_btnGetReward", first.Until("_btnGetReward"));
            // Same data folder, so the same device id.
            using var second = new Live(data);
            Assert.Contains("_btnGetReward", second.Until("_btnGetReward"));
            // The first process takes the reward: 100 + 50 = 150.
            Assert.Contains("coins 150", first.Do(Cell) + first.Until("coins 150"));
            // The second still has the dialog open and is refused; its coins stay at 100.
            string refused = second.Do(Cell) + second.Until("您已经签过到！");
            Assert.Contains("[UIMessageBox(Clone)] _message=\"您已经签过到！\"", refused);
            Assert.Contains("coins 100", refused);
            Assert.DoesNotContain("[UIDailyReward(Clone)]", second.Do(Close));
        }
        string device = File.ReadAllText(Path.Combine(data, "device-id"));
        // The server added the reward only once.
        Assert.Contains("\"coin\":150", Post("user/get_user_info", device));

        // A restart the same day: the server says taken, so the dialog stays shut.
        string restart = GameRun.Play(data + " --server " + _server.Value, "wait 30", "screen");
        Assert.Contains("_txtCoin=\"150\"", restart);
        Assert.DoesNotContain("[UIDailyReward", restart);
    }

    /// <summary>
    /// Builds the server's daily reward answer: day i pays 50 * i, and type 2 marks day 5.
    /// </summary>
    private static Hashtable DailyState(int days, int state)
    {
        var list = new ArrayList();
        for (int i = 1; i <= 5; i++)
        {
            list.Add(new Hashtable { ["days"] = i, ["num"] = 50 * i, ["type"] = i == 5 ? 2 : 1 });
        }
        return new Hashtable { ["code"] = 200, ["data"] = new Hashtable { ["days"] = days, ["state"] = state, ["reward_list"] = list } };
    }

    [Theory]
    [InlineData(0, 0, true, 0, 1)]
    [InlineData(3, 0, true, 3, 4)]
    [InlineData(2, 1, false, 2, 3)]
    [InlineData(7, 0, true, 2, 3)]
    public void TheServersStateSetsTodaysDayAndWhetherItCanBeTaken(int days, int state, bool canSign, int taken, int target)
    {
        Application.SetDataPath(GameRun.NewData());
        Network.DealWithDailyRewardConfig(DailyState(days, state));
        var manager = DailyRewardManager.Instance;
        Assert.Equal(canSign, manager.NeedShowDailyReward());
        Assert.Equal(taken, manager.TakenProgress);
        Assert.Equal(target, manager.TargetProgress);
        Assert.Equal(5, manager.dailyInfos.Count);
        // Only the fifth day's cell is the snake cell.
        Assert.Equal(new[] { false, false, false, false, true }, manager.dailyInfos.Select(c => c.isSnakeCell));
        // Day 3 pays 50 * 3 = 150.
        Assert.Equal(150, manager.dailyInfos[2].reward);
    }

    [Fact]
    public void TakingARewardCountsItAndStoresTheLoginDay()
    {
        Application.SetDataPath(GameRun.NewData());
        // Saving twice on one day still counts one login day.
        TimeUtil.SaveDateTime();
        TimeUtil.SaveDateTime();
        Assert.Equal(1, TimeUtil.DaysToLogin());
        Network.DealWithDailyRewardConfig(DailyState(2, 0));
        // With two days taken, taking today's makes 3, saved to prefs, and the login day is
        // stored.
        DailyRewardManager.Instance.TakenReward();
        Assert.Equal(3, DailyRewardManager.Instance.TakenProgress);
        Assert.Equal(3, PlayerPrefs.GetInt("TakenProgress", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("LastRewardDate", 0));
    }
}
