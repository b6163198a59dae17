/*
 * Unity component that delivers encoded analytics payloads and turns application lifecycle
 * callbacks into session events. InternalInit lowercases the game id and initialises the static
 * manager, which sends the first session start. If SendAdsEvents is set, it also subscribes to ad
 * callbacks that forward to the manager. Payloads go either through the queue helper as a Base64
 * message or by HTTP POST to eventsURL. Pause and resume decide whether a session ends, using the
 * last ad show time so that a pause caused by an ad does not split the session.
 */
using System.Collections;
using AWSSDK.Examples;
using JellyTools.Appsflyer;
using UnityEngine;

public class AnalyticsEventSender : MonoSingleton<AnalyticsEventSender>
{
    public string eventsURL;
    public bool SendAdsEvents = true;
    public string gameID;
    public bool UseAmazonSQS = true;

    private float _lastPause;
    private bool _pausedForAd;

    protected override void InternalInit()
    {
        gameID = gameID.ToLower();
        AnalyticsManager.Init(gameID);

        if (SendAdsEvents)
        {
            IronSourceManager.AdShown += OnAdShown;
            IronSourceManager.AdClicked += OnAdClicked;
            IronSourceManager.RVShown += OnRVShown;
            IronSourceManager.RVCompleted += OnRVCompleted;
        }
    }

    /// <summary>
    /// Chooses the route by SQSMessage. A non-empty message goes through the queue helper, delayed
    /// 1.3 seconds when less than one second has passed since startup; otherwise the raw bytes are
    /// posted to eventsURL.
    /// </summary>
    public void SendEvent(byte[] data, string SQSMessage = null)
    {
        if (!string.IsNullOrEmpty(SQSMessage))
        {
            if (Time.realtimeSinceStartup < 1f)
            {
                StartCoroutine(SendSQSEventCoroutine(SQSMessage));
            }
            else
                SQSExample.instance.SendMessageViaAnalytics(SQSMessage);
        }
        else
            StartCoroutine(SendEventCoroutine(eventsURL, data));
    }

    private IEnumerator SendSQSEventCoroutine(string msg)
    {
        yield return new WaitForSeconds(1.3f);
        SQSExample.instance.SendMessageViaAnalytics(msg);
    }

    private static IEnumerator SendEventCoroutine(string url, byte[] data)
    {
        // WWW with a body issues a POST; a failure is only logged and the event is not retried.
        var www = new WWW(url, data);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(string.Format("Failed to send event to {0} with error {1}", url, www.error));
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // A pause within 2 seconds of an ad showing is treated as the ad taking focus: the
            // session stays open and is only ended if the app is still paused 45 seconds later.
            if (Time.realtimeSinceStartup - IronSourceManager.instance.LastAdShowTime < 2f)
            {
                _pausedForAd = true;

                StartCoroutine(WaitTestForQuitAfterAd());
            }
            else
            {
                _pausedForAd = false;
                AnalyticsManager.PromoteSession();
            }
        }

        else
        {
            // Resuming starts a new session unless the pause was for an ad. After an ad pause that
            // outlasted the 45-second wait, the flag is already cleared, so a start is sent.
            if (!_pausedForAd)
                AnalyticsManager.SendSessionStartEvent();
            _pausedForAd = false;
        }
    }

    IEnumerator WaitTestForQuitAfterAd()
    {
        float waitTime = 45;
        yield return new WaitForSecondsRealtime(waitTime);

        if (_pausedForAd)
        {
            AnalyticsManager.PromoteSession(waitTime);
            _pausedForAd = false;
        }
    }

    private void OnApplicationQuit()
    {
        AnalyticsManager.SendSessionEndEvent();
    }

    private void OnAdShown()
    {
        AnalyticsManager.SendAdShownEvent();
    }

    private void OnAdClicked()
    {
        AnalyticsManager.SendAdClickedEvent();
    }

    private void OnRVShown()
    {
        AnalyticsManager.SendRVShownEvent();
    }

    private void OnRVCompleted()
    {
        AnalyticsManager.SendRVCompletedEvent();
    }

    protected override void InternalOnDestroy()
    {
        if (SendAdsEvents)
        {
            IronSourceManager.AdShown -= OnAdShown;
            IronSourceManager.AdClicked -= OnAdClicked;
            IronSourceManager.RVShown -= OnRVShown;
            IronSourceManager.RVCompleted -= OnRVCompleted;
        }
    }
}
