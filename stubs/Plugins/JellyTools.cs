// Stand-in for the studio toolkit's helpers: a random pick from a list, string and JSON utilities,
// a JSON download that resolves a promise, and a hidden helper behaviour kept across scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using RSG;
using UnityEngine;

namespace JellyTools.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// default where the list is empty.
        /// </summary>
        public static T GetRandom<T>(this List<T> list)
        {
            return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}

namespace JellyTools.Utils
{
    public static class StringUtil
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    public static class JsonUtil
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class WWWUtil
    {
        /// <summary>
        /// GETs url on the helper object. The JSON answer is read over defaultConfig (a new T where
        /// it is null), so fields it lacks keep their values; the promise resolves with null where
        /// the request fails or the body is not JSON.
        /// </summary>
        public static IPromise<T> LoadData<T>(string url, T defaultConfig = null) where T : class, new()
        {
            var promise = new Promise<T>();
            JBMonoHelper.HelperGameObject.StartCoroutine(Load(url, defaultConfig, promise));
            return promise;
        }

        private static IEnumerator Load<T>(string url, T defaultConfig, Promise<T> promise) where T : class, new()
        {
            var www = new WWW(url);
            yield return www;

            if (www.error != null)
            {
                Debug.LogWarning(string.Format("Failed to load {0}: {1}", url, www.error));
                promise.Resolve(null);
                yield break;
            }

            var data = defaultConfig ?? new T();
            try
            {
                JsonConvert.PopulateObject(www.text, data);
            }
            catch (JsonException e)
            {
                Debug.LogWarning(string.Format("Failed to read {0}: {1}", url, e.Message));
                data = null;
            }
            promise.Resolve(data);
        }
    }

    public class JBMonoHelper : MonoBehaviour
    {
        private static JBMonoHelper _helper;
        private static Action<bool> _applicationPause;

        /// <summary>
        /// Made on first use (again where the kept one has been destroyed), hidden and kept across
        /// scene loads.
        /// </summary>
        public static JBMonoHelper HelperGameObject
        {
            get
            {
                if (_helper == null)
                {
                    var helperObject = new GameObject(nameof(JBMonoHelper));
                    helperObject.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(helperObject);
                    _helper = helperObject.AddComponent<JBMonoHelper>();
                }
                return _helper;
            }
        }

        /// <summary>
        /// The listeners are kept with the class, so a helper made again still has them.
        /// </summary>
        public event Action<bool> ApplicationPause
        {
            add { _applicationPause += value; }
            remove { _applicationPause -= value; }
        }

        private void OnApplicationPause(bool paused)
        {
            _applicationPause.SafeInvoke(paused, true);
        }
    }
}
