// Stand-in for the Unity engine: the platform services the scripts call (Application, SystemInfo,
// Network, Debug, PlayerPrefs kept in a JSON file, Resources read from JSON files, JsonUtility
// and WWW).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Platform services map onto the host machine: the console for logs, the file system for
    /// preferences and resources, Newtonsoft.Json for serialization and HttpClient for requests.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static RuntimePlatform MachinePlatform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static RuntimePlatform platform { get; internal set; } = MachinePlatform;
        /// <summary>
        /// This is fixed here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// There is no browser here: the address it would open is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[Application] OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(machine))).ToLowerInvariant();
            }
        }

        public static string operatingSystem => RuntimeInformation.OSDescription;

        /// <summary>
        /// Nothing renders here.
        /// </summary>
        public static bool supportsImageEffects => false;
    }

    public struct NetworkPlayer
    {
        public string ipAddress
        {
            get
            {
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                return address?.Address.ToString() ?? "127.0.0.1";
            }
        }
    }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);

        /// <summary>
        /// This draws nothing; in the editor, Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    /// <summary>
    /// Kept in a JSON file, written at each change, so that the next start finds the values. The
    /// path comes from UNITY_PLAYERPREFS, by default playerprefs.json in the working directory.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string _path;
        private static Dictionary<string, object> _values;

        internal static void Open(string path)
        {
            _path = path ?? Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ??
                Path.Combine(Environment.CurrentDirectory, "playerprefs.json");
            _values = new Dictionary<string, object>();
            if (!File.Exists(_path))
            {
                return;
            }

            foreach (var property in JObject.Parse(File.ReadAllText(_path)).Properties())
            {
                _values[property.Name] = property.Value.Type switch
                {
                    JTokenType.Integer => (object) property.Value.Value<int>(),
                    JTokenType.Float => property.Value.Value<float>(),
                    _ => property.Value.Value<string>()
                };
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    Open(null);
                }

                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Writing on each Set differs from Unity, which writes to disk on Save or when the
            // application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/{path}.json beside the program into a new T, as Unity's serializer
        /// fills an asset: public and [SerializeField] fields, nested objects.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }

            var asset = (T) Activator.CreateInstance(typeof(T), true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            return asset;
        }

        internal class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                        {
                            JsonProperty property = CreateProperty(field, MemberSerialization.Fields);
                            property.Readable = property.Writable = true;
                            property.Ignored = false;
                            properties.Add(property);
                        }
                    }
                }

                return properties;
            }
        }
    }

    /// <summary>
    /// An object's public and [SerializeField] fields as JSON, by the rules Resources reads an
    /// asset with.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Fields = new JsonSerializerSettings { ContractResolver = new Resources.SerializedFieldsResolver() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Fields);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Fields);
    }

    /// <summary>
    /// A GET, or a POST of the given body, sent when the WWW is made; the answer is there when a
    /// coroutine that yields it resumes.
    /// </summary>
    public class WWW : YieldInstruction
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }

                using HttpResponseMessage response = _client.Send(request);
                using var stream = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(stream);
                bytes = stream.ToArray();
                if (!response.IsSuccessStatusCode)
                {
                    error = $"{(int) response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                bytes = new byte[0];
                error = e.Message;
            }
        }

        public string url { get; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public string error { get; }
        /// <summary>
        /// This is always true, since the constructor waits for the answer; Unity's isDone stays
        /// false until the download ends.
        /// </summary>
        public bool isDone => true;
    }
}
