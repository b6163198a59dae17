/*
 * Static hub that stamps every analytics event with device, build and session data, serialises it
 * and hands it to the sender component. Init, called by the sender, resets the per-session
 * counters, advances the persisted session number and sends a session start. Ad and level methods
 * keep counters and the current level, then also forward a reduced event to the AppsflyerExecuter
 * instance when one exists. PromoteSession closes the current session and prepares the next one;
 * the sender sends that session's start event later, on resume.
 */
using System;
using System.Text;
using JellyTools.Appsflyer;
using JellyTools.JellyAdIdentifier;
using Newtonsoft.Json;
using UnityEngine;

public static class AnalyticsManager
{
    private static string _gameID;
    private static int _playerLevel;
    private static string _UDID;
    private static string _IDFA;
    private static string _version;
    private static string _jellyID;
    private static string _appsFlyerId;

    private static int _eventNumber;
    private static int _interstitialNumber;
    private static int _rvNumber;
    private static string _playerId;
    private static int _sessionLength;
    private static int _sessionNumber;
    private static string _ip;
    private static string _applicationPlatform;
    private static string _OS;
    private static float startTime;


    public static void Init(string gameID)
    {
        _eventNumber = 0;
        _interstitialNumber = 0;
        _rvNumber = 0;

        // The session number persists in PlayerPrefs. With nothing stored, 0 + 1 gives session 1,
        // and each Init or PromoteSession adds one.
        _sessionNumber = PlayerPrefs.GetInt(AnalyticsEventTypes.SessionNumber, 0) + 1;
        PlayerPrefs.SetInt(AnalyticsEventTypes.SessionNumber, _sessionNumber);

        _UDID = SystemInfo.deviceUniqueIdentifier;

        _applicationPlatform = Application.platform.ToString();
        _OS = SystemInfo.operatingSystem;

        _version = Application.version;

        _ip = Network.player.ipAddress;

        _IDFA = JellyAdIdentifierUtil.GetAdvertisingIdentifier();

        _gameID = gameID;

        // Sent after the fields above are set, this start event gets EventID 0 and records
        // startTime, from which the session length is measured.
        SendSessionStartEvent();
    }

    public static void SendAdShownEvent()
    {
        var adShownEvent = new AnalyticsEventAdShown();

        adShownEvent.adType = AdTypes.Interstitial.ToString();

        // Incremented before SendEvent, so the first interstitial of a session reports 1. The
        // count still advances when SendEvent drops the event.
        _interstitialNumber++;
        adShownEvent.adNumber = _interstitialNumber;

        SendEvent(adShownEvent);

        // This secondary event goes out whether or not SendEvent returned early, for example in
        // debug mode.
        if (AppsflyerExecuter.instance != null)
        {
            var appsData = new System.Collections.Generic.Dictionary<string, string>();

            appsData.Add("Interstitial_Number", _interstitialNumber.ToString());
            appsData.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(adShownEvent.adType + " Shown", appsData);
        }
    }

    public static void SendAdClickedEvent()
    {
        var adClickedEvent = new AnalyticsEventAdClicked();

        adClickedEvent.adType = AdTypes.Interstitial.ToString();

        // Not incremented: a click reports the number of the most recent shown interstitial, or 0
        // if none has been shown this session.
        adClickedEvent.adNumber = _interstitialNumber;

        SendEvent(adClickedEvent);

        if (AppsflyerExecuter.instance != null)
        {
            var appsData = new System.Collections.Generic.Dictionary<string, string>();

            appsData.Add("Interstitial_Number", _interstitialNumber.ToString());
            appsData.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(adClickedEvent.adType + "_clicked", appsData);
        }
    }

    public static void SendNotificationClickedEvent(int notificationID, string notificationText)
    {
        SendEvent(new AnalyticsEventNotificationLanding
        {
            notificationID = notificationID,
            text = notificationText
        });
    }

    public static void SendRVShownEvent()
    {
        var rvShownEvent = new AnalyticsEventRVShown();

        rvShownEvent.adType = AdTypes.Rewarded.ToString();

        // Same numbering as interstitials, on a separate counter that is reset with them.
        _rvNumber++;
        rvShownEvent.adNumber = _rvNumber;

        SendEvent(rvShownEvent);

        if (AppsflyerExecuter.instance != null)
        {
            var appsData = new System.Collections.Generic.Dictionary<string, string>();

            appsData.Add("RV_Number", _rvNumber.ToString());
            appsData.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(rvShownEvent.adType + "_shown", appsData);
        }
    }

    public static void SendRVCompletedEvent()
    {
        var rvCompletedEvent = new AnalyticsEventRVCompleted();

        rvCompletedEvent.adType = AdTypes.Rewarded.ToString();

        // Reuses the last shown rewarded number so that completion pairs with its RV_Shown event.
        rvCompletedEvent.adNumber = _rvNumber;

        SendEvent(rvCompletedEvent);

        if (AppsflyerExecuter.instance != null)
        {
            var appsData = new System.Collections.Generic.Dictionary<string, string>();

            appsData.Add("RV_Number", _rvNumber.ToString());
            appsData.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(rvCompletedEvent.adType + "_completed", appsData);
        }
    }

    public static void SendLevelUpEvent(int level)
    {
        // Stored before SendEvent so this event and every later one carry the new level; for
        // example, level 5 also sends Level_Reached_5.
        _playerLevel = level;

        SendEvent(new AnalyticsEventLevelUp {level = level});

        if (AppsflyerExecuter.instance != null)
        {
            var appsData = new System.Collections.Generic.Dictionary<string, string>();

            appsData.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent("Level_Reached" + "_" + level, appsData);
        }
    }

    public static void SendSessionStartEvent()
    {
        startTime = Time.realtimeSinceStartup;
        SendEvent(new AnalyticsEventStartSession());
    }

    public static void PromoteSession(float waitTime = 0)
    {
        // The end event is sent before the counters reset, so it still carries the old session
        // number and the next EventID.
        SendSessionEndEvent(waitTime);

        _eventNumber = 0;
        _interstitialNumber = 0;
        _rvNumber = 0;

        _sessionNumber = PlayerPrefs.GetInt(AnalyticsEventTypes.SessionNumber, 0) + 1;
        PlayerPrefs.SetInt(AnalyticsEventTypes.SessionNumber, _sessionNumber);
    }

    public static void SendSessionEndEvent(float waitTime = 0)
    {
        // Example: startTime 10, an ad pause at 70 and the delayed call at 115 with waitTime 45
        // give 115 - 10 - 45 = 60 seconds.
        var sessionLength = Mathf.RoundToInt(Time.realtimeSinceStartup - startTime - waitTime);
        var sessionEnd = new AnalyticsEventEndSession();
        sessionEnd.SessionLength = sessionLength;

        Debug.Log("Session length: " + sessionLength + " Time of start " + startTime + " Now time: " + Time.realtimeSinceStartup);
       
        SendEvent(sessionEnd);
    }



    public static void SendEvent(AnalyticsEventBase analyticsEvent)
    {
        // Events are dropped when there is no sender instance or in debug mode; _eventNumber then
        // does not advance.
        if (MonoSingleton<AnalyticsEventSender>.instance == null)
            return;

        if (GameConfiguration.DebugMode)
            return;

        analyticsEvent.PlayerLevel = _playerLevel;
        // Post-increment: EventIDs start at 0 in each session and rise by one for each event that
        // passes the checks above.
        analyticsEvent.EventID = _eventNumber++;
        analyticsEvent.SessionID = _sessionNumber;
        analyticsEvent.Version = _version;
        analyticsEvent.IP = _ip;
        analyticsEvent.GameID = _gameID;
        analyticsEvent.OS = _OS;
        analyticsEvent.ApplicationPlatform = _applicationPlatform;

        analyticsEvent.JellyID = _jellyID;
        analyticsEvent.UDID = _UDID;
        analyticsEvent.IDFA = _IDFA;
        if (AppsflyerExecuter.instance != null)
            analyticsEvent.AppsFlyerID = AppsflyerExecuter.instance.GetAppsFlyerID();

        // Data is read only after the properties are set, because the base getter reads their
        // current values into a new dictionary.
        var eventData = analyticsEvent.Data;

        var finalObject = new System.Collections.Generic.Dictionary<string, object>
        {
            {"event", analyticsEvent.EventName},
            {"properties", eventData},
            {"guid", Guid.NewGuid().ToString()},
        };

        string dataString = JsonConvert.SerializeObject(finalObject);

        // The JSON is encoded as UTF-8 and then as Base64. Base64 output is pure ASCII, so the
        // ASCII bytes hold the same text as encodedString.
        var jsonDataBytes = Encoding.UTF8.GetBytes(dataString);
        var encodedString = Convert.ToBase64String(jsonDataBytes);
        var byteArray = Encoding.ASCII.GetBytes(encodedString);

        // With UseAmazonSQS, the Base64 string goes as a queue message; otherwise the bytes are
        // posted over HTTP.
        if (MonoSingleton<AnalyticsEventSender>.instance.UseAmazonSQS)
            MonoSingleton<AnalyticsEventSender>.instance.SendEvent(byteArray, encodedString);
        else
            MonoSingleton<AnalyticsEventSender>.instance.SendEvent(byteArray);
    }
}
