/*
 * Sets the global usings of the test files and the GameTest base they share. Each test gets its
 * own temporary folder for its prefs file, a reset engine and game flags, and loses the folder on
 * Dispose; one local HTTP server for the whole run keeps every POST body and answers each request
 * with Reply. Tests run one at a time because this state is static.
 */
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Reflection;
global using Assets.Core.HyperEngine.Scripts.Engine;
global using Assets.Core.HyperEngine.Scripts.Engine.Config;
global using Assets.Core.HyperEngine.Scripts.Meta;
global using Assets.Game.Scripts.Entities;
global using Assets.Game.Scripts.Gameplay;
global using Assets.Game.Scripts.Logic;
global using Host;
global using Newtonsoft.Json;
global using Newtonsoft.Json.Linq;
global using UnityEngine;
global using UnityEngine.UI;
global using Xunit;
global using static Host.Program;
global using static UnityEngine.EngineHost;
global using Object = UnityEngine.Object;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine with its own PlayerPrefs file; a local server keeps the
/// events posted to Url and answers a GET with Reply.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Filled on the listener thread and read by Events; cleared for each test.
    /// </summary>
    private static readonly ConcurrentQueue<string> Posted = new ConcurrentQueue<string>();
    /// <summary>
    /// Returned for every request, so tests set it to shape a download.
    /// </summary>
    protected static string Reply = "{}";
    protected static readonly string Url = Serve();
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    static GameTest()
    {
        // NotificationManager hooks the plug-in only when its class starts on a phone.
        Platform = RuntimePlatform.Android;
        RuntimeHelpers.RunClassConstructor(typeof(NotificationManager).TypeHandle);
    }

    protected GameTest()
    {
        Restart();
        // Cleared after Restart so nothing sent during the reset counts; the fixed seed and
        // invariant culture keep random draws and number formatting the same on every run.
        Posted.Clear();
        GameManager.GameIsLive = false;
        GameConfiguration.DebugMode = false;
        PlayerName.InGameNames = null;
        UnityEngine.Random.InitState(7);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    protected string Prefs => Path.Combine(_folder, "prefs.json");

    public void Dispose() => Directory.Delete(_folder, true);

    protected static PlayerProgressData Progress => PlayerProgression.GetPlayerProgress();

    protected static Oponent[] Bots => Object.FindObjectsOfType<Oponent>();

    protected static PlayerProgressData Saved => PlayerProgression.GetPlayerProgress(false);

    /// <summary>
    /// As the next start: the engine reset on the same prefs, the cached progress read again.
    /// </summary>
    protected void Restart()
    {
        Reset(Prefs);
        // The progress object outlives the reset, so its fields are overwritten in place from the
        // saved copy; Replace makes its lists replaced rather than appended to.
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(PlayerProgression.GetPlayerProgress(false)), Progress,
            new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }

    protected static Settings Local(bool debug = false) => new Settings { EventsUrl = Url, UseSqs = false, DebugMode = debug };

    protected static void Launch(Settings settings = null) => Build(() => Scenes.Persistent(settings ?? Local()));

    protected static void StartGame(Settings settings = null)
    {
        Launch(settings);
        RegisterScene(SceneConsts.Game, Scenes.Game);
        LoadScene(SceneConsts.Game);
        // One frame after loading lets the game scene's objects start.
        Frame(1 / 60f);
    }

    /// <summary>
    /// Searches inactive objects under every root; null if no name matches.
    /// </summary>
    protected static GameObject Find(string name) =>
        Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name == name)?.gameObject;

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static Text PlayerTag =>
        Object.FindObjectsOfType<NicknameOverlay>().Single(t => !t.Target.IsBot).GetComponent<Text>();

    /// <summary>
    /// Finds only private fields declared on the object's own type, not those of a base class.
    /// </summary>
    protected static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected static List<JObject> Events => Posted.Select(Decode).ToList();

    protected static List<JObject> Sent(string name) =>
        Events.Where(e => (string) e["event"] == name).Select(e => (JObject) e["properties"]).ToList();

    /// <summary>
    /// Looks each key up at the top level, then in properties; a key in neither gives an empty
    /// part.
    /// </summary>
    protected static string Brief(JObject e, params string[] keys) => string.Join(":", keys.Select(k => e[k] ?? e["properties"][k]));

    protected static JObject Decode(string base64) => JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));

    protected static int FreePort()
    {
        // Port 0 lets the system choose; the port is released for the caller to bind or leave
        // closed.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint) probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static string Serve()
    {
        string url = $"http://127.0.0.1:{FreePort()}/";
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // A background thread, so it never keeps the process alive; it serves one request at a
        // time.
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext call = http.GetContext();
                string body = new StreamReader(call.Request.InputStream).ReadToEnd();
                if (call.Request.HttpMethod == "POST")
                {
                    Posted.Enqueue(body);
                }

                call.Response.OutputStream.Write(Encoding.UTF8.GetBytes(Reply));
                call.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return url;
    }
}
