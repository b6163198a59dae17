// Stand-in for the studio toolkit's PlayerPrefs fields: a value kept in UnityEngine.PlayerPrefs under
// a key (a bool as an int, a struct and a ScriptableObject as JSON).
using JellyTools.Utils;

namespace Assets.Core.JellyTools.External_Utils.PlayerPrefs
{
    public class BooleanPlayerPrefField
    {
        private readonly string _key;
        private readonly bool _defaultValue;

        public BooleanPlayerPrefField(string key, bool defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        public bool Value
        {
            get { return UnityEngine.PlayerPrefs.GetInt(_key, _defaultValue ? 1 : 0) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt(_key, value ? 1 : 0); }
        }
    }

    public class StructPlayerPrefField<T> where T : struct
    {
        private readonly string _key;
        private readonly T _defaultValue;

        public StructPlayerPrefField(string key, T defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        public T Value
        {
            get
            {
                return UnityEngine.PlayerPrefs.HasKey(_key)
                    ? JsonUtil.Deserialize<T>(UnityEngine.PlayerPrefs.GetString(_key))
                    : _defaultValue;
            }
            set { UnityEngine.PlayerPrefs.SetString(_key, JsonUtil.Serialize(value)); }
        }
    }

    public class ScriptableObjectPlayerPrefField<T> where T : UnityEngine.ScriptableObject
    {
        private readonly string _key;

        public ScriptableObjectPlayerPrefField(string key)
        {
            _key = key;
        }

        /// <summary>
        /// null while nothing is stored.
        /// </summary>
        public T Value
        {
            get
            {
                return UnityEngine.PlayerPrefs.HasKey(_key)
                    ? JsonUtil.Deserialize<T>(UnityEngine.PlayerPrefs.GetString(_key))
                    : null;
            }
            set { UnityEngine.PlayerPrefs.SetString(_key, JsonUtil.Serialize(value)); }
        }
    }
}
