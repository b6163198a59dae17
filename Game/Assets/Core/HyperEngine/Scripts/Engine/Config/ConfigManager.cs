/*
 * Resolves the single active game configuration at startup from the engine config in Resources.
 * The built-in configuration becomes active at once. When a remote URL is set, a copy stored in
 * player prefs replaces it immediately, and a later download replaces it again and is stored for
 * next time. Readers get whatever is active at that moment, or null if loading failed.
 */
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;
using JellyTools.Utils;
using System.Reflection;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    public static class ConfigManager
    {
        private static BaseGameConfiguration _loadedConfig;

        static ConfigManager()
        {
            LoadConfig();
        }

        [RuntimeInitializeOnLoadMethod]
        private static void LoadConfig()
        {
            // Both the static constructor and the runtime load hook call this; after a successful
            // load the guard makes the second call do nothing.
            if (_loadedConfig != null)
            {
                return;
            }

            var engineConfig = Resources.Load<HyperEngineConfig>(HyperEngineConfig.Filename);

            if (engineConfig == null)
            {
                Debug.LogError("[HyperEngine] Failed to find engine config file!");
                return;
            }

            if (engineConfig.Configuration == null)
            {
                Debug.LogError("[HyperEngine] No game configuration set up!");
                return;
            }

            _loadedConfig = engineConfig.Configuration;

            // Reflection calls the generic method with the asset's runtime type, so T is the
            // concrete subclass and the stored and downloaded copies use that type.
            var method = typeof(ConfigManager).GetMethod("LoadConfigInternal", BindingFlags.NonPublic | BindingFlags.Static);
            var generic = method.MakeGenericMethod(engineConfig.Configuration.GetType());
            generic.Invoke(null, new object[] { engineConfig.RemoteConfigUrl, engineConfig.Configuration });
        }

        private static void LoadConfigInternal<T>(string url, T builtInConfig) where T : BaseGameConfiguration, new()
        {
            if (StringUtil.IsNullOrEmpty(url))
            {
                _loadedConfig = builtInConfig;
                return;
            }

            var defaultConfig = ScriptableObject.CreateInstance<T>();
            var storedConfig = new ScriptableObjectPlayerPrefField<T>(typeof(T).ToString());
            if (storedConfig.Value != null)
            {
                _loadedConfig = storedConfig.Value;
            }

            WWWUtil.LoadData(url, defaultConfig: defaultConfig).Done(loadedConfig =>
            {
                // A null result keeps the stored copy or falls back to the built-in one; a
                // non-null result is saved and used.
                if (loadedConfig == null)
                {
                    loadedConfig = storedConfig.Value ?? builtInConfig;
                }
                else
                {
                    storedConfig.Value = loadedConfig;
                }
                _loadedConfig = loadedConfig;
            });
        }

        public static BaseGameConfiguration GetLoadedBaseConfig()
        {
            return _loadedConfig;
        }

        public static T GetLoadedConfig<T>() where T : BaseGameConfiguration
        {
            // Returns null when the active config is not a T.
            return _loadedConfig as T;
        }
    }
}
