// Stand-in for the game's server: answers the endpoints the game calls on http://127.0.0.1:PORT/ with {code, message, data}, keeping each device's state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

public static class GameServer
{
    // What the server keeps for one device id.
    private class Device
    {
        public int Coins = NewPlayerCoins;
        public SortedSet<int> Skins = new SortedSet<int> { 1 };
        public int BuySkinTimes;
        public int DailyTaken;             // daily rewards taken in all
        public DateTime LastDailyDate;     // the day the last one was taken
        public string Archive;             // the last uploaded challenge state (JSON object)
        public List<string> Records = new List<string>(); // orders, event reports, logs
    }

    private const int NewPlayerCoins = 100;

    // Days 1..5 of the daily reward: {num, type}; type 1 is coins, any other a skin lottery.
    private static readonly int[][] _dailyRewards = { new[] { 50, 1 }, new[] { 100, 1 }, new[] { 150, 1 }, new[] { 200, 1 }, new[] { 1, 2 } };

    // The challenge config: no entry overrides the shipped challenge table; the limits equal challengeSettings.txt.
    private static readonly JsonArray _achievements = new JsonArray();
    private static int _rewardLowerLimit = 10;
    private static int _rewardUpperLimit = 20;

    // The ad config (AdManager's defaults, and one revive per game).
    private static int _gameInterval = 3;
    private static int _timeInterval = 60;
    private static bool _bannerEnable = true;
    private static int _reliveTime = 1;

    private static readonly Dictionary<string, Device> _devices = new Dictionary<string, Device>();
    private static int _orderCount;

    // Fields every request carries; left out of the printed summaries.
    private static readonly HashSet<string> _common = new HashSet<string> { "app_id", "device_id", "market", "platform", "version", "signature", "APIVersion" };

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string prefix = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("listening on " + prefix);
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> failed: " + e.Message);
            }
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath.Trim('/');
        Dictionary<string, string> fields = new Dictionary<string, string>();
        int code = 200;
        string message = "ok";
        JsonObject data = new JsonObject();
        string summary;
        string deviceId = "";
        try
        {
            ReadFields(request, fields);
            fields.TryGetValue("device_id", out deviceId);
            deviceId = deviceId ?? "";
            Device device = GetDevice(deviceId);
            summary = Answer(path, fields, device, ref code, ref message, data);
        }
        catch (Exception e)
        {
            code = 400;
            message = e.Message;
            summary = "bad request: " + e.Message;
        }

        JsonObject reply = new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data };
        byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
        context.Response.StatusCode = code == 404 ? 404 : 200;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();

        Console.WriteLine(request.HttpMethod + " /" + path + (deviceId == "" ? "" : " device=" + deviceId) + " -> " + code + " " + summary);
    }

    // Fills data and returns the printed summary.
    private static string Answer(string path, Dictionary<string, string> fields, Device device, ref int code, ref string message, JsonObject data)
    {
        switch (path)
        {
            case "user/get_user_info":
                data["user_skin"] = new JsonArray(device.Skins.Select(id => (JsonNode)new JsonObject { ["skin_id"] = id }).ToArray());
                data["user_currency"] = new JsonObject { ["coin"] = device.Coins };
                data["user_extra"] = new JsonObject { ["buy_skin_times"] = device.BuySkinTimes };
                if (device.Archive != null)
                {
                    data["user_archive"] = JsonNode.Parse(device.Archive);
                }
                return "coins=" + device.Coins + " skins=" + string.Join(",", device.Skins) + " buy_skin_times=" + device.BuySkinTimes + (device.Archive != null ? " archive" : "");

            case "user/daily_reward_state":
            {
                JsonArray list = new JsonArray();
                for (int i = 0; i < _dailyRewards.Length; i++)
                {
                    list.Add(new JsonObject { ["days"] = i + 1, ["num"] = _dailyRewards[i][0], ["type"] = _dailyRewards[i][1] });
                }
                int state = device.LastDailyDate == DateTime.Today ? 1 : 0;
                data["days"] = device.DailyTaken % _dailyRewards.Length;
                data["state"] = state;
                data["reward_list"] = list;
                return "days=" + data["days"] + " state=" + state;
            }

            case "user/get_daily_reward":
            {
                if (device.LastDailyDate == DateTime.Today)
                {
                    code = 303;
                    message = "already taken today";
                    return "already taken today";
                }
                int[] reward = _dailyRewards[device.DailyTaken % _dailyRewards.Length];
                device.DailyTaken++;
                device.LastDailyDate = DateTime.Today;
                if (reward[1] == 1)
                {
                    device.Coins += reward[0];
                }
                data["days"] = device.DailyTaken % _dailyRewards.Length;
                data["remain"] = device.Coins;
                return "day " + device.DailyTaken + (reward[1] == 1 ? " +" + reward[0] + " coins" : " skin lottery") + " coins=" + device.Coins;
            }

            case "user/get_skin":
            {
                int cost = int.Parse(fields["cost"]);
                int skinId = int.Parse(fields["skin_id"]);
                data["remain"] = device.Coins;
                if (device.Coins < cost)
                {
                    code = 302;
                    message = "not enough coins";
                    return "skin " + skinId + " cost=" + cost + " not enough coins (" + device.Coins + ")";
                }
                device.Coins -= cost;
                device.Skins.Add(skinId);
                device.BuySkinTimes++;
                data["remain"] = device.Coins;
                data["buy_skin_times"] = device.BuySkinTimes;
                return "skin " + skinId + " cost=" + cost + " coins=" + device.Coins + " buy_skin_times=" + device.BuySkinTimes;
            }

            case "user/upload_skin_info":
                foreach (JsonNode skin in JsonNode.Parse(Base64(fields["skin_list"])).AsArray())
                {
                    device.Skins.Add(int.Parse(skin["skin_id"].ToString()));
                }
                return "skins=" + string.Join(",", device.Skins);

            case "user/upload_achieve_info":
            {
                JsonObject archive = JsonNode.Parse(Base64(fields["achievement"])).AsObject();
                device.Archive = archive.ToJsonString();
                return "archive order_id=" + archive["order_id"] + " state=" + archive["state"] + " progress=" + archive["progress"];
            }

            case "user/achieve_complete":
            {
                int coin = int.Parse(fields["coin"]);
                device.Coins += coin;
                data["remain"] = device.Coins;
                return "+" + coin + " coins=" + device.Coins;
            }

            case "config/get_achievement_config":
                data["achievement"] = _achievements.DeepClone();
                data["rewardLowerLimit"] = _rewardLowerLimit;
                data["rewardUpperLimit"] = _rewardUpperLimit;
                return "achievements=" + _achievements.Count + " reward=" + _rewardLowerLimit + "-" + _rewardUpperLimit;

            case "order/create_order":
                _orderCount++;
                data["order_id"] = "order-" + _orderCount;
                return Record(device, path, fields, "order-" + _orderCount + " recorded, nothing granted");

            case "order/apple_verify":
                return Record(device, path, fields, "recorded, nothing granted");
        }

        if (path.StartsWith("config/get_ad_config/"))
        {
            data["GameInterval"] = _gameInterval;
            data["TimeInterval"] = _timeInterval;
            data["BannerEnable"] = _bannerEnable;
            data["ReliveTime"] = _reliveTime;
            return "GameInterval=" + _gameInterval + " TimeInterval=" + _timeInterval + " BannerEnable=" + _bannerEnable + " ReliveTime=" + _reliveTime;
        }
        if (path.StartsWith("upload_api/") || (path.StartsWith("logstores/") && path.EndsWith("/track")))
        {
            return Record(device, path, fields, "recorded");
        }
        code = 404;
        message = "not found";
        return "not found";
    }

    private static string Record(Device device, string path, Dictionary<string, string> fields, string result)
    {
        string line = string.Join(" ", fields.Where(f => !_common.Contains(f.Key)).Select(f => f.Key + "=" + f.Value));
        device.Records.Add(path + " " + line);
        return result + (line == "" ? "" : ": " + line);
    }

    private static Device GetDevice(string deviceId)
    {
        Device device;
        if (!_devices.TryGetValue(deviceId, out device))
        {
            device = new Device();
            _devices[deviceId] = device;
        }
        return device;
    }

    // The Base64 of the game's JSON fields; a '+' that came through unescaped reads as a space.
    private static string Base64(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text.Replace(' ', '+')));
    }

    // Query string, then the body: urlencoded or multipart form fields.
    private static void ReadFields(HttpListenerRequest request, Dictionary<string, string> fields)
    {
        ReadUrlEncoded(request.Url.Query.TrimStart('?'), fields);
        if (!request.HasEntityBody)
        {
            return;
        }
        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        string type = request.ContentType ?? "";
        int at = type.IndexOf("boundary=");
        if (type.StartsWith("multipart/form-data") && at >= 0)
        {
            ReadMultipart(body, type.Substring(at + 9).Split(';')[0].Trim('"'), fields);
        }
        else
        {
            ReadUrlEncoded(body, fields);
        }
    }

    private static void ReadUrlEncoded(string text, Dictionary<string, string> fields)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            fields[Unescape(key)] = Unescape(value);
        }
    }

    private static string Unescape(string text)
    {
        return Uri.UnescapeDataString(text.Replace('+', ' '));
    }

    private static void ReadMultipart(string body, string boundary, Dictionary<string, string> fields)
    {
        foreach (string part in body.Split("--" + boundary))
        {
            int split = part.IndexOf("\r\n\r\n");
            int name = part.IndexOf("name=\"");
            if (split < 0 || name < 0 || name > split)
            {
                continue;
            }
            name += 6;
            string value = part.Substring(split + 4);
            fields[part.Substring(name, part.IndexOf('"', name) - name)] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
        }
    }
}
