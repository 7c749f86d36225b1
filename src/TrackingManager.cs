/*
 * Lazy singleton, not a component, for analytics events. RecordEvent calls a static trackEvent
 * method on an Android Java class. The two one-time methods set a PlayerPrefs flag per enum value,
 * so each fires at most once while that flag stays stored. RecordEventOneTime runs only for
 * mainland users and TenjinEvent only for everyone else.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TrackingManager
{
    public static TrackingManager _instance = null;

    public enum AdTrackingType
    {
        SCORE_50 = 1,
        SCORE_100 = 2,
        SCORE_200 = 3,
        SCORE_500 = 4,
    }

    public enum TenjinEventType
    {
        SCORE_50 = 1,
    }

    public TrackingManager()
    {

    }

    public static TrackingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TrackingManager();
            }
            return _instance;
        }
    }

    private AndroidJavaObject jo;

    public void RecordEvent(string eventId, string paramName, string value)
    {
        // The using block releases the Java class reference right after the call. AndroidJavaClass
        // only works in an Android player.
        using (AndroidJavaClass bridge = new AndroidJavaClass("com.torlatia.jumpball.UnityBridge"))
        {
            bridge.CallStatic("trackEvent", eventId, paramName, value);
        }

    }

    public void RecordEventOneTime(AdTrackingType type)
    {
        if (!GameManager.GetInstance().IsMainLandUser())
        {
            return;
        }

        // The key joins a prefix with the enum's number, so SCORE_100 uses "AdTrackingType_2". A
        // first call only logs and sets the flag.
        if (PlayerPrefs.GetInt("AdTrackingType_" + (int) type, 0) == 0)
        {
            Debug.LogWarning("AdTrackingType_RecordEventOneTime:" + type);

            PlayerPrefs.SetInt("AdTrackingType_" + (int) type, 1);
        }
    }

    public void TenjinEvent(TenjinEventType type)
    {
        if (GameManager.GetInstance().IsMainLandUser())
        {
            return;
        }

        if (PlayerPrefs.GetInt("TenginEventType_" + (int) type, 0) == 0)
        {
            // The flag is set before the event is sent, so a failed send is not retried.
            PlayerPrefs.SetInt("TenginEventType_" + (int) type, 1);

            BaseTenjin tenjin = Tenjin.getInstance(Configs.Instance.TENJIN_APP_ID);
            // Sends a fixed "score"/"50" event whatever the type argument is.
            tenjin.SendEvent("score", "50");

        }
    }




}
