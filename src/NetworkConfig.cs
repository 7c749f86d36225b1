/// <summary>
/// Holds the signing keys, base URLs and endpoint paths that Network combines into request URLs.
/// Each base-URL method picks a host by dev/release setting or Network's IPv6 flag, then passes it
/// through Host. Host substitutes GAME_SERVER_URL whenever that environment variable is set. Paths
/// are relative and are appended to a base ending in "/".
/// </summary>
public class NetworkConfig
{
    public NetworkConfig()
    {
    }

    /// <summary>
    /// Signs the ad-report requests sent to AdReportUrl: ad click, ad completion, active time and
    /// order event.
    /// </summary>
    public static string ROAS_SIGN_KEY = "YOUR_ROAS_SIGN_KEY";    // 广告接口的加密

    /// <summary>
    /// Signs every form request sent to AdReleaseConfigUrl.
    /// </summary>
    public static string SIGN_KEY = "YOUR_SIGN_KEY";         // 附近的人的加密秘钥

    // A game server's base address from the environment (e.g. "http://127.0.0.1:5080/"); when set it replaces the scheme and host of every URL below.
    public static string GAME_SERVER_URL = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");

    private static string Host(string url)
    {
        return string.IsNullOrEmpty(GAME_SERVER_URL) ? url : GAME_SERVER_URL;
    }

    public static string CommUrl()
    {
        // Configs.Instance.IsDevServer selects the dev base; CDNUrl and PayUrl follow the same
        // rule.
        if (Configs.Instance.IsDevServer)
        {
            return Host("http://dev.game-server.example/");
        }
        return Host("http://game-server.example/");
    }

    public static string CDNUrl()
    {
        if (Configs.Instance.IsDevServer)
        {
            return Host("http://dev.game-server.example/");
        }
        return Host("http://cdn.game-server.example/");
    }

    public static string PayUrl()
    {
        if (Configs.Instance.IsDevServer)
        {
            return Host("http://dev.game-server.example/");
        }
        return Host("http://pay.game-server.example/");
    }

    /// <summary>
    /// http广告接口
    /// </summary>
    public static string AdReportUrl()
    {
        return Host("http://ad-report.example/");
    }

    /// <summary>
    /// http广告接口配置
    /// </summary>
    public static string AdConfigUrl()
    {
        return Host("http://203.0.113.10:8015/");
    }

    public static string AdReleaseConfigUrl()
    {
        // Read on each call, so a CheckIpv6 result applies to every later request.
        if (Network.Instance.IsIpv6Network)
        {
            return Host("https://api-v6.game-server.example/");
        }
        return Host("https://api.game-server.example/");
    }

    /// <summary>
    /// ========= 从3.1.0版http接口开始，都启用https接口
    /// </summary>

     public static string VISITOR_LOGIN = "login_api/visitor_login";

     public static string TOTAL_LIST = "top_list_api/get_top_list";

     public static string PROVINCE_LIST = "top_list_api/get_province_top_list";

     public static string CITY_LIST = "top_list_api/get_city_top_list";

     public static string UPLOAD_SKIN = "user_api/upload_skin_info";

     public static string UPLOAD_ACHIEVEMENT = "user_api/upload_achieve_info";

     public static string UPLOAD_SCORE = "user_api/update_score";

     public static string REPORT_ORDER = "upload_api/order_event";

     public static string GET_CHALLENGE_REWARD = "reward_api/get_challenge_reward";

    public static string GET_AD_CONFIG = "config/get_ad_config";

    /// <summary>
    /// Evaluated once when NetworkConfig's static fields are initialized. It keeps the version code
    /// of that moment and needs GameManager.GetInstance() to be usable then.
    /// </summary>
    public static string PLATFORM_CONFIG = "config_api/ios/" + GameManager.GetInstance().VersionCode;

    public static string REPORT_AD_COMPLETE = "upload_api/ad_event";        // 上报广告完成

    public static string REPORT_AD_CLICK = "upload_api/ad_click_event";     // 上报广告点击

    public static string REPORT_ACTIVE_TIME = "upload_api/active_event";    // 上报活跃时长

    public static string REPORT_ORDER_EVENT = "upload_api/order_event";     // 上报订单事件
    // ======小游戏========
    public static string CREATE_ORDER = "order/create_order";               // 创建订单
    public static string APPLE_VERIFY = "order/apple_verify";               // iOS订单验收

    public static string UPLOAD_ACHIEVE_INFO = "user/upload_achieve_info";  // 提交成就信息

    public static string GET_USER_INFO = "user/get_user_info";              // 获取用户信息

    public static string UPLOAD_USER_SKIN = "user/upload_skin_info";        // 上报用户皮肤

    public static string GET_DAILY_REWARD = "user/get_daily_reward";        // 领取每日奖励

    public static string GET_DAILY_REWARD_STATE = "user/daily_reward_state";// 每日奖励领取状态

    public static string GET_SKIN = "user/get_skin";                        // 抽取皮肤

    public static string GET_ACHIEVEMENT_CONFIG = "config/get_achievement_config";   // 获取成就系统配置

    public static string ACHIEVE_COMPLETE = "user/achieve_complete";        // 成就系统完成事件


    // ==========log==========

    public static string REPORT_API_URL { get { return Host("http://logs.game-server.example/") + "logstores/checkout_log/track?APIVersion=0.6.0"; } }   // 上报游戏log

    /// <summary>
    /// These log URLs are properties rebuilt on each access, so the Host override applies. Each
    /// already carries a query string, so callers append parameters with "&amp;".
    /// </summary>
    public static string REPORT_COMMENT_URL { get { return Host("http://logs.game-server.example/") + "logstores/comment_log/track?APIVersion=0.6.0"; } }     // 上报游戏评论状况

    public static string REPORT_AD_LOG_URL { get { return Host("http://logs.game-server.example/") + "logstores/ad_log/track?APIVersion=0.6.0"; } }            // 上报广告log
}
