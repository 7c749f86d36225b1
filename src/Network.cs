/*
 * Sends the game's HTTP calls through one lazily created Network instance. Each request method
 * checks reachability and returns silently when offline. Otherwise it builds a WWWForm with fields
 * added in name order, signs "POST&path&body" with one of two keys from NetworkConfig, and hands
 * the request to RequestCallback. RequestCallback decodes the JSON reply and passes the Hashtable
 * to the caller's ProcessData, often one of the static handlers here, which push values into the
 * game's managers. Log reports instead build GET query strings and ignore the reply. CheckIpv6
 * sets the flag NetworkConfig reads to choose the IPv6 API host, so it should run before API
 * requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Scripts.Core.Message;
using Scripts.GameLogic.Managers;
using Scripts.Utils;

public class Network
{
	/// <summary>
	/// Receives the decoded top-level JSON object of a reply. RequestCallback invokes it only after
	/// the JSON parsed and its "code" field parsed as an integer.
	/// </summary>
	public delegate void ProcessData(Hashtable response);

    /// <summary>
    /// Private, so Instance is the only way to get a Network. The IPv6 flag starts false until
    /// CheckIpv6 runs.
    /// </summary>
    private Network() { IsIpv6Network = false; }

    private static Network _instance = null;

    /// <summary>
    /// Creates the single instance on first access and returns the same one after that. A flag set
    /// through it is therefore seen by every later caller, including
    /// NetworkConfig.AdReleaseConfigUrl.
    /// </summary>
    public static Network Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Network();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Read by NetworkConfig.AdReleaseConfigUrl on every call to pick the IPv6 or IPv4 API host.
    /// Only the constructor and CheckIpv6 write it.
    /// </summary>
    public bool IsIpv6Network;

    /// <summary>
    /// Encodes the string as UTF-8 and then Base64; for example "ab" gives "YWI=". Used for the
    /// skin-list JSON and the achievement info so each travels as one plain form value.
    /// </summary>
    public string Base64Encode(string message)
    {
        byte[] buffer = System.Text.Encoding.GetEncoding("utf-8").GetBytes(message);
        return Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// True for any reachability other than NotReachable, that is carrier data or local network.
    /// Every request method returns early when this is false, and then no callback runs, so a
    /// caller waiting on a reply gets nothing.
    /// </summary>
    public bool HasNetworkConnected()
    {
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    public void GetUserInfo(ProcessData callback)
    {
    }

    /// <summary>
    /// 获取随机字符串
    /// </summary>
    /// <param name="length"></param>
    /// <param name="useLow"></param>
    /// <param name="custom"></param>
    /// <returns></returns>
    public static string GetRandomString(int length, bool useLow, string custom)
    {
        // Seeds System.Random from four cryptographically random bytes, so each call starts a
        // different sequence. The characters themselves still come from System.Random.
        byte[] buffer = new byte[4];
        using (var rng = new RNGCryptoServiceProvider())
        {
            rng.GetBytes(buffer);
        }
        System.Random ran = new System.Random(BitConverter.ToInt32(buffer, 0));

        // Starts as null and grows by concatenation, so a length of 0 or less returns null rather
        // than an empty string.
        string result = null;

        // The alphabet is custom followed, when useLow is set, by the 26 lowercase letters. A null
        // custom then yields just the letters, since concatenation treats null as empty. With
        // useLow false, custom must be non-empty.
        string str = custom;
        if (useLow)
        {
            str += "abcdefghijklmnopqrstuvwxyz";
        }
        for (int i = 0; i < length; i++)
        {
            // Next(0, Length) excludes Length, so each pick is a valid index. For example, custom
            // "AB" with useLow true gives a 28-character alphabet and indices 0 to 27.
            result += str.Substring(ran.Next(0, str.Length), 1);
        }
        return result;
    }


    /// <summary>
    /// Numbered from 1 (RewardVideo 1, Interstitial 2, Banner 3); this integer is what goes in the
    /// ad_type field.
    /// </summary>
    public enum AdType
    {
        RewardVideo = 1,
        Interstitial,
        Banner,
    };

    public void ReportAdClickEvent(AdType adType, string adPlatform)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        // Fields are added in name order. The signature below covers the form body as built up to
        // that point, so a new field must be added before signing, in its place in that order.
        WWWForm form = new WWWForm();
        form.AddField("ad_platform", adPlatform);
        form.AddField("ad_type", (int)adType);
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        // form.data is the URL-encoded body, and unescaping it gives text such as
        // "ad_platform=x&ad_type=1&app_id=...". The signed string then becomes
        // "POST&upload_api/ad_click_event&ad_platform=x&ad_type=1&...". The signature field is
        // appended only afterwards, so it is not part of what it signs.
        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.REPORT_AD_CLICK + "&" + postString, NetworkConfig.ROAS_SIGN_KEY);
        form.AddField("signature", sign);

        // Ad reports go to AdReportUrl and are signed with ROAS_SIGN_KEY. The reply is decoded and
        // logged, but no handler is given.
        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReportUrl() + NetworkConfig.REPORT_AD_CLICK, form);
        this.RequestCallback(request, null);
    }

    /// <summary>
    /// Same form and signing as ReportAdClickEvent. Only the path differs, and REPORT_AD_COMPLETE
    /// goes into both the signed string and the URL.
    /// </summary>
    public void ReportAdEvent(AdType adType, string adPlatform)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("ad_platform", adPlatform);
        form.AddField("ad_type", (int)adType);
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.REPORT_AD_COMPLETE + "&" + postString, NetworkConfig.ROAS_SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReportUrl() + NetworkConfig.REPORT_AD_COMPLETE, form);
        this.RequestCallback(request, null);
    }

    public void ReportGameTime()
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        // Sends GameManager's BeginTime and EndTime with the usual identity fields, still in name
        // order, signed with ROAS_SIGN_KEY.
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("begin_time", GameManager.GetInstance().BeginTime);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("end_time", GameManager.GetInstance().EndTime);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.REPORT_ACTIVE_TIME + "&" + postString, NetworkConfig.ROAS_SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReportUrl() + NetworkConfig.REPORT_ACTIVE_TIME, form);
        this.RequestCallback(request, null);
    }
    /// <summary>
    /// 请求创建订单信息
    /// </summary>
    /// <param name="callback"></param>
    public void RequestCreateOrder(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        // goods_id and pay_platform are fixed at 1. The order goes to the API host and is signed
        // with SIGN_KEY rather than the ad key.
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("goods_id", 1);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("pay_platform", 1);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.CREATE_ORDER + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.CREATE_ORDER, form);
        this.RequestCallback(request, callback);
    }

    /// <summary>
    /// Sends and discards the reply. Used by the GET log reports, whose responses are not read.
    /// </summary>
    public void RequestNoCallback(UnityHTTP.Request someRequest)
    {
        someRequest.Send((request) =>
        {
            return;
        });
    }

    /// <summary>
    /// Handles the reply of every request routed through it: logs the raw text, decodes it, and
    /// calls callback only if decoding succeeded and "code" parses as an integer.
    /// </summary>
    public void RequestCallback(UnityHTTP.Request someRequest, ProcessData callback = null)
    {
        someRequest.Send((request) =>
        {
            bool success = false;
            try
            {
                Debug.LogWarning(request.response.Text);
                // JsonDecode reports failure through success. A reply whose decoded top level is
                // not a Hashtable makes the cast throw and ends in the catch instead.
                Hashtable response = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);

                if (!success)
                {
                    Debug.LogWarning("Could not parse JSON response!");
                    return;
                }
                else
                {
                    string message = (string)response["message"];
                    // A missing "code" key makes ToString throw, and a non-numeric one makes
                    // int.Parse throw. Both end in the catch, so the callback never runs for such
                    // replies.
                    int code = int.Parse(response["code"].ToString());
                    if (callback != null)
                    {
                        callback(response);
                    }
                }
            }
            catch (Exception)
            {
                // Also catches exceptions thrown inside callback. A failing handler is logged as a
                // parse failure, and the rest of that handler does not run.
                Debug.LogWarning("parse fail!");
            }
        });
    }

    public static void DealWithAdConfigs(Hashtable response)
    {
        // GameInterval and ReliveTime are unboxed straight to int, so they must arrive as boxed
        // ints, while TimeInterval goes through Convert.ToSingle and accepts any numeric value. A
        // missing key or other type throws, leaving the fields after it unchanged.
        Hashtable data = (Hashtable)response["data"];
        AdManager.GetInstance().GameInterval = (int)data["GameInterval"];
        AdManager.GetInstance().TimeInterval = Convert.ToSingle(data["TimeInterval"]);
        AdManager.GetInstance().BannerEnable = (bool)data["BannerEnable"];
        AdManager.GetInstance().ReliveTime = (int)data["ReliveTime"];
    }

    public static void CreateOrderCallback(Hashtable response)
    {
        Hashtable data = (Hashtable)response["data"];
    }

    public static void OrderVerifyCallback(Hashtable response)
    {
    }

    public void RequestDailyRewardConfig(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.GET_DAILY_REWARD_STATE + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_DAILY_REWARD_STATE, form);
        this.RequestCallback(request, callback);
    }

    public static void DealWithDailyRewardConfig(Hashtable response)
    {
        Hashtable data = (Hashtable)response["data"];
        ArrayList rewardList = (ArrayList)data["reward_list"];
        // Progress is set from "days" before the reward list is installed, and today is signable
        // only when "state" is 0; any other state gives false.
        int days = int.Parse(data["days"].ToString());
        DailyRewardManager.Instance.InitCurrentProgress(days);

        int state = int.Parse (data["state"].ToString ());
        DailyRewardManager.Instance.CanSignToday = (state == 0? true: false);

        List<DailyCellInfo> cellInfos = new List<DailyCellInfo>();
        for (int i = 0; i < rewardList.Count; i++)
        {
            Hashtable reward = (Hashtable)rewardList[i];
            DailyCellInfo cellInfo = new DailyCellInfo();
            // Each entry maps directly: for example, {days:3, num:50, type:1} becomes dayCount 3,
            // reward 50 and isSnakeCell false. Any type other than 1, such as 2, marks a snake
            // cell.
            cellInfo.dayCount = int.Parse(reward["days"].ToString());
            cellInfo.reward = int.Parse(reward["num"].ToString());
            int type =  int.Parse(reward["type"].ToString());
            if (type == 1)
            {
                cellInfo.isSnakeCell = false;
            }
            else
            {
                cellInfo.isSnakeCell = true;
            }
            cellInfos.Add(cellInfo);
        }
        DailyRewardManager.Instance.SetDailyRewards(cellInfos);
        // The menu may have asked for the dialog before this answer came.
        if (GameObject.Find("UI_Canvas/GameStartUI") != null)
        {
            WindowManager.Instance.ShowDailyReward();
        }
    }

    //	领取每日奖励
    public static void GetDailyRewardCallback(Hashtable response)
    {
        // Runs first, whatever the code, so the loading indicator is hidden on every reply that
        // reaches this handler.
        WindowManager.Instance.HideLoadingProgress ();


        // Compared as a string, so a JSON "200" and a JSON 200 both match after ToString.
        string code = response["code"].ToString ();


        // On success the local reward state advances first. The cell message goes out before the
        // overall one, and CanSignToday is cleared last.
        if (code == "200")
        {
            DailyRewardManager.Instance.TakenReward();
            
            MessageHandler.Instance.notify(Messages.TAKEN_DAILY_REWARD_CELL);
            MessageHandler.Instance.notify(Messages.TAKEN_DAILY_REWARD);

            DailyRewardManager.Instance.CanSignToday = false;

        }
        else if(code == "303")
        {
            // Code 303 shows the already-signed-in message. Any other code only hides the loading
            // indicator.
            WindowManager.Instance.ShowMessageBox("您已经签过到！");
        }
    }

    public void RequestSkin(int skinId, ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        // Sends GameManager's current lottery cost with the chosen skin id. cost sits between
        // app_id and device_id, and skin_id before version, keeping name order.
        form.AddField("cost", GameManager.GetInstance().GetCurrentLotteryCost());
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("skin_id", skinId);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.GET_SKIN + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_SKIN, form);
        this.RequestCallback(request, callback);
    }

    public static void RequestSkinCallback(Hashtable response)
    {
        WindowManager.Instance.HideLoadingProgress();
        string code = response["code"].ToString();
        Hashtable data = (Hashtable)response["data"];
        // Success needs both code 200 and a "remain" key in data. The skin granted is
        // SkinManager.CurrentLotterySkin, not a value from the reply.
        if (code == "200" && data.Contains("remain"))
        {
            int skinId = SkinManager.Instance.CurrentLotterySkin;
            SkinManager.Instance.AddSkin(skinId);
            SkinManager.Instance.AddClickedSkin(skinId);
            // Uploads the whole owned-skin list, new skin included, right after it is added.
            Network.Instance.UploadUserSkin();
            WindowManager.Instance.ShowLottery(skinId);
            GameManager.GetInstance().AddLotteryTime();

            // Coins and purchase count arrive as values parsed from their string form. TotalCoin
            // is assigned directly, and then ChangeCoin is called with a zero change.
            int totalCoin = int.Parse(data["remain"].ToString());
            int buySkinTime = int.Parse(data["buy_skin_times"].ToString());
            GameManager.GetInstance().BuySkinTime = buySkinTime;
            GameManager.GetInstance().TotalCoin = totalCoin;
            GameManager.GetInstance().ChangeCoin(0);

            MessageHandler.Instance.notify(Messages.BUY_SKIN_COST_UPDATE);
        }
        else if (code == "302")
        {
            // Code 302 shows the insufficient-coins message; other failure codes show nothing
            // beyond hiding the loading indicator.
            WindowManager.Instance.ShowMessageBox("金币不足");
        }
    }

    /// <summary>
    /// 请求领取每日奖励
    /// </summary>
    /// <param name="callback"></param>
    public void RequestGetDailyReward(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.GET_DAILY_REWARD + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_DAILY_REWARD, form);
        this.RequestCallback(request, callback);
    }

    /// <summary>
    /// 请求用户信息
    /// </summary>
    /// <param name="callback"></param>
    public void RequestUserInfo(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        // Only the identity fields are signed here. What happens with the reply depends entirely
        // on the callback passed in.
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.GET_USER_INFO + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_USER_INFO, form);
        this.RequestCallback(request, callback);
    }

    public void UploadUserSkin(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);

        ArrayList skinList = new ArrayList();

        // Each owned skin becomes {"skin_id": id, "time": timestamp}. The time is taken when the
        // upload runs, not when the skin was gained.
        List<Skin> list = SkinManager.Instance.GetCurrentSkins();
        for (int i = 0; i < list.Count; i++)
        {
            Hashtable hash = new Hashtable();
            hash.Add("skin_id", list[i].id);
            hash.Add("time", TimeUtil.GetTimeStamp(true));
            skinList.Add(hash);
        }
        // The list is JSON-encoded and then Base64-encoded into one value. version is added after
        // skin_list to keep name order.
        form.AddField("skin_list", Base64Encode(JSON.JsonEncode(skinList)));
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.UPLOAD_USER_SKIN + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.UPLOAD_USER_SKIN, form);
        this.RequestCallback(request, callback);
    }

    public static void DealWithUserInfo(Hashtable response)
    {
        // Adds every server-held skin as owned and clicked, hands the challenge archive to
        // challengeManager, then sets coins and skin purchase count. The archive is passed as null
        // when the reply has none.
        Hashtable data = (Hashtable)response["data"];
        ArrayList skinList = (ArrayList)data["user_skin"];
        for (int i = 0; i < skinList.Count; i++)
        {
            Hashtable skin = (Hashtable)skinList[i];
            int skinId = int.Parse(skin["skin_id"].ToString());

            SkinManager.Instance.AddSkin(skinId);
            SkinManager.Instance.AddClickedSkin(skinId);
        }
        if (data.ContainsKey("user_archive"))
        {
            GameManager.GetInstance().challengeManager.HandleChallengeSystemStateInfoFromServer((Hashtable)data["user_archive"]);
        }
        else
        {
            GameManager.GetInstance().challengeManager.HandleChallengeSystemStateInfoFromServer(null);
        }
        // Both nested objects are required. If either is missing, the cast yields null and
        // indexing throws, leaving skins and challenge state applied but coins unchanged.
        int totalCoin = int.Parse(((Hashtable)data["user_currency"])["coin"].ToString());
        int buySkinTime = int.Parse(((Hashtable)data["user_extra"])["buy_skin_times"].ToString());
        GameManager.GetInstance().TotalCoin = totalCoin;
        GameManager.GetInstance().BuySkinTime = buySkinTime;
        GameManager.GetInstance().ChangeCoin(0);
        // TotalCoin is set again after ChangeCoin(0), so whatever that call does, the server's
        // coin count is what remains.
        GameManager.GetInstance().TotalCoin = totalCoin;
        MessageHandler.Instance.notify(Messages.BUY_SKIN_COST_UPDATE);
    }

    public void OrderVerify(string productId, string recipt, ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        // productId is sent as order_id and recipt as receipt_data. The request is signed with
        // SIGN_KEY and sent to APPLE_VERIFY on the API host.
        form.AddField("order_id", productId);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("receipt_data", recipt);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.APPLE_VERIFY + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.APPLE_VERIFY, form);
        this.RequestCallback(request, callback);
    }

    /// <summary>
    /// 上传成就信息。当成就系统完成时，将实际完成时间上传服务器
    /// </summary>
    public void UploadAchieveInfo(string achievementInfo ,ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        // achievementInfo is Base64-encoded from UTF-8. "achievement" sorts before "app_id", so it
        // is added first.
        form.AddField("achievement", Base64Encode(achievementInfo));
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform",GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);
        
        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.UPLOAD_ACHIEVE_INFO + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);
        
        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.UPLOAD_ACHIEVE_INFO, form);
        this.RequestCallback(request, callback);
    }

    /// <summary>
    /// 获取服务端成就系统配置
    /// </summary>
    public void GetAchievementConfig(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        // A plain GET with no form and no signature, though the reply still goes through
        // RequestCallback.
        string url = NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_ACHIEVEMENT_CONFIG;
        UnityHTTP.Request request = new UnityHTTP.Request("get", url);
        
        this.RequestCallback(request, callback);
    }

    public static void DealWithAchievementConfigs(Hashtable response)
    {
        // Uses as, so a missing or non-object data hands null to HandleChallengeConfigFromServer
        // instead of throwing here.
        Hashtable data = response["data"] as Hashtable;
        GameManager.GetInstance().challengeManager.HandleChallengeConfigFromServer(data);
    }

    public void ReportAchieveComplete(int coin, ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("app_id", GameManager.GetInstance().AppId);
        // The reward coin count is a signed field placed between app_id and device_id.
        form.AddField("coin", coin);
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.ACHIEVE_COMPLETE + "&" + postString, NetworkConfig.SIGN_KEY);
        form.AddField("signature", sign);

        UnityHTTP.Request request = new UnityHTTP.Request("post", NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.ACHIEVE_COMPLETE, form);
        this.RequestCallback(request, callback);
    }

    public static void AchieveCompleteCallback(Hashtable response)
    {
        string code = response["code"].ToString();
        Hashtable data = (Hashtable)response["data"];
        if (code == "200" && data.Contains("remain"))
        {
            // remain is unboxed directly to int here, unlike RequestSkinCallback, which parses its
            // string form. The decoded value must therefore be a boxed int.
            int totalCoin = (int)(data["remain"]);
            GameManager.GetInstance().TotalCoin = totalCoin;
            GameManager.GetInstance().ChangeCoin(0);
        }
    }

    /// <summary>
    /// /获取全局配置
    /// </summary>
    /// <param name="callback"></param>
    public void GetAdConfig(ProcessData callback = null)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        var market = GameManager.GetInstance().Market;
        var version = GameManager.GetInstance().VersionCode;
        // Market and version go in the path: market "m" and version "10" give
        // ".../config/get_ad_config/m/10". No signature is sent.
        var url = NetworkConfig.AdReleaseConfigUrl() + NetworkConfig.GET_AD_CONFIG + "/" + market + "/" + version;
        UnityHTTP.Request request = new UnityHTTP.Request("get", url);
        this.RequestCallback(request, callback);
    }

    /// <summary>
    /// 上报订单事件
    /// </summary>
    /// <param name="amount"></param>
    public void ReportOrderEvent(int amount)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        // Currency is fixed to CNY. This report goes to the ad-report host with ROAS_SIGN_KEY and
        // no reply handler.
        form.AddField("amount", amount);
        form.AddField("app_id", GameManager.GetInstance().AppId);
        form.AddField("currency", "CNY");
        form.AddField("device_id", DeviceManager.Instance.DeviceId);
        form.AddField("market", GameManager.GetInstance().Market);
        form.AddField("platform", GameManager.GetInstance().Platform);
        form.AddField("version", GameManager.GetInstance().VersionCode);

        string postString = UnityEngine.WWW.UnEscapeURL(System.Text.Encoding.Default.GetString(form.data));
        string sign = NetWorkUtil.GetSign("POST&" + NetworkConfig.REPORT_ORDER_EVENT + "&" + postString, NetworkConfig.ROAS_SIGN_KEY);
        form.AddField("signature", sign);

        var url = NetworkConfig.AdReportUrl() + NetworkConfig.REPORT_ORDER_EVENT;
        UnityHTTP.Request request = new UnityHTTP.Request("post", url, form);
        this.RequestCallback(request, null);
    }

    /// <summary>
    /// 上报游戏分数和游戏时长
    /// </summary>
    public void ReportGameResult(int score, float gametime, int relive)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        string platform = GameManager.GetInstance().Platform;
        string market = GameManager.GetInstance().Market;
        string version = GameManager.GetInstance().VersionCode;
        string deviceId = DeviceManager.Instance.DeviceId;
        // REPORT_API_URL already ends in a query string, so each parameter is appended with "&".
        // Values are joined as they are, and gametime uses float.ToString, so its text follows the
        // current culture.
        string url = NetworkConfig.REPORT_API_URL + "&platform=" + platform + "&market=" + market + "&version=" + version + "&device_id=" + deviceId + "&score=" + score.ToString() + "&gametime=" + gametime.ToString() + "&relive="+ relive.ToString();

        UnityHTTP.Request request = new UnityHTTP.Request("get", url);
        this.RequestNoCallback(request);
    }

    /// <summary>
    /// Numbered from 1, and this integer is sent as comment_status.
    /// </summary>
    public enum CommentStatus
    {
        GotoComment = 1,
        NoThanks,
        NoComment
    };

    /// <summary>
    /// 上报评论状态
    /// </summary>
    /// <param name="status"></param>
    public void ReportComment(CommentStatus status) 
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        string platform = GameManager.GetInstance().Platform;
        string market = GameManager.GetInstance().Market;
        string version = GameManager.GetInstance().VersionCode;
        string deviceId = DeviceManager.Instance.DeviceId;
        // Built like ReportGameResult's URL; the reply is ignored.
        string url = NetworkConfig.REPORT_COMMENT_URL + "&platform=" + platform + "&market=" + market + "&version=" + version + "&device_id=" + deviceId + "&comment_status=" + ((int)status).ToString();
        
        UnityHTTP.Request request = new UnityHTTP.Request("get", url);
        this.RequestNoCallback(request);
    }

    /// <summary>
    /// Numbered from 1, and this integer is sent as log_type.
    /// </summary>
    public enum AdLogType
    {
        Request = 1,
        Show
    };

    /// <summary>
    /// 上报广告Log
    /// </summary>
    public void ReportAdLog(string adPlatform, AdType type, AdLogType logType)
    {
        if (!HasNetworkConnected())
        {
            return;
        }
        WWWForm form = new WWWForm();
        string platform = GameManager.GetInstance().Platform;
        string market = GameManager.GetInstance().Market;
        string version = GameManager.GetInstance().VersionCode;
        string deviceId = DeviceManager.Instance.DeviceId;
        // location is "0" for a mainland user and "1" otherwise.
        string isMainLandUser = GameManager.GetInstance().IsMainLandUser() ? "0" : "1";
        string url = NetworkConfig.REPORT_AD_LOG_URL + "&platform=" + platform + "&market=" + market + "&version=" + version
                        + "&device_id=" + deviceId + "&ad_platform=" + adPlatform + "&ad_type=" + ((int)type).ToString()
                        + "&log_type=" + ((int)logType).ToString() + "&location=" + isMainLandUser;
        
        UnityHTTP.Request request = new UnityHTTP.Request("get", url);
        this.RequestNoCallback(request);
    }

    public void CheckIpv6()
    {
        try
        {
            // Resolves the game server's host, or a fixed fallback host when GAME_SERVER_URL is
            // unset, with a blocking DNS lookup. Only the first address returned is checked.
            string hostname = string.IsNullOrEmpty(NetworkConfig.GAME_SERVER_URL) ? "www.baidu.com" : new Uri(NetworkConfig.GAME_SERVER_URL).Host;
            System.Net.IPAddress[] addrs = System.Net.Dns.GetHostAddresses(hostname);
            // An address of any family other than IPv6 or IPv4 leaves the flag as it was.
            if (addrs[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                IsIpv6Network = true;
            }
            else if (addrs[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                IsIpv6Network = false;
            }
        }
        catch (Exception)
        {
            // Any failure sets the flag to false, including a bad URL, a failed lookup or an empty
            // result.
            IsIpv6Network = false;
        }
    }
}
