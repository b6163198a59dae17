// Stand-ins for the ad and attribution SDKs (ad services are not rebuilt): the ad network's callbacks
// are methods for the host to call, attribution events are logged, and the ad id is a tracking-off one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace JellyTools.Appsflyer
{
    public enum AdTypes
    {
        Interstitial,
        Rewarded,
    }

    public class IronSourceManager : MonoSingleton<IronSourceManager>
    {
        public static event Action AdShown;
        public static event Action AdClicked;
        public static event Action RVShown;
        public static event Action RVCompleted;

        /// <summary>
        /// Time.realtimeSinceStartup of the last interstitial shown; far in the past until one is.
        /// </summary>
        public float LastAdShowTime = float.NegativeInfinity;

        public void OnInterstitialAdShown()
        {
            LastAdShowTime = Time.realtimeSinceStartup;
            AdShown.SafeInvoke();
        }

        public void OnInterstitialAdClicked()
        {
            AdClicked.SafeInvoke();
        }

        public void OnRewardedVideoAdShown()
        {
            RVShown.SafeInvoke();
        }

        public void OnRewardedVideoAdCompleted()
        {
            RVCompleted.SafeInvoke();
        }
    }

    public class AppsflyerExecuter : MonoBehaviour
    {
        private const string AppsFlyerIDKey = "AppsFlyerID";

        public static AppsflyerExecuter instance;

        public string LastEventName { get; private set; }
        public Dictionary<string, string> LastEventValues { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }

        public void SendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            LastEventName = eventName;
            LastEventValues = eventValues;
            Debug.Log(string.Format("[AppsFlyer] {0} {1}", eventName, JsonConvert.SerializeObject(eventValues)));
        }

        /// <summary>
        /// Made once and kept in PlayerPrefs.
        /// </summary>
        public string GetAppsFlyerID()
        {
            if (!PlayerPrefs.HasKey(AppsFlyerIDKey))
            {
                PlayerPrefs.SetString(AppsFlyerIDKey, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(AppsFlyerIDKey);
        }
    }
}

namespace JellyTools.JellyAdIdentifier
{
    public static class JellyAdIdentifierUtil
    {
        /// <summary>
        /// What a device with ad tracking off answers.
        /// </summary>
        public static string GetAdvertisingIdentifier()
        {
            return "00000000-0000-0000-0000-000000000000";
        }
    }
}
