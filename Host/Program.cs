using System;
using System.Globalization;
using System.Linq;
using System.Text;
using JellyTools.Appsflyer;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: does the Unity player's part for the game. It builds the scenes, runs the frames
    /// and turns typed lines into the touches, clicks and app events a device would deliver.
    /// </summary>
    public static class Program
    {
        private const string Commands =
            "Commands: wait SECONDS | press | release | click NAME | name TEXT | pause | resume | " +
            "ad shown | ad clicked | rv shown | rv completed | notification ID | show | quit";

        public static void Main()
        {
            var settings = Settings.FromEnvironment();
            EngineHost.Reset(settings.PlayerPrefsPath);
            if (settings.Platform != null)
            {
                EngineHost.Platform = settings.Platform.Value;
            }

            EngineHost.Build(() => Scenes.Persistent(settings));
            EngineHost.RegisterScene(SceneConsts.Game, Scenes.Game);
            EngineHost.LoadScene(SceneConsts.Game);
            Console.WriteLine(Commands);

            string line;
            while ((line = Console.ReadLine()) != null && Run(line.Trim()))
            {
            }

            EngineHost.Quit();
        }

        /// <summary>
        /// Carries out one typed line; false for quit.
        /// </summary>
        public static bool Run(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1] : "";
            if (words.FirstOrDefault() is "press" or "release" or "click" or "name")
            {
                EngineHost.RunStarts();
            }

            switch (words.FirstOrDefault())
            {
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    EngineHost.Run(seconds);
                    break;
                case "press":
                    EngineHost.Press(Find("ControlPad"));
                    break;
                case "release":
                    EngineHost.Release(Find("ControlPad"));
                    break;
                case "click":
                    GameObject target = Find(argument);
                    Console.WriteLine(target != null && EngineHost.Click(target) ? "clicked " + argument : "nothing to click: " + argument);
                    break;
                case "name":
                    var panel = UnityEngine.Object.FindObjectOfType<UpgradesPanel>();
                    panel.OnPlayerNameChange(argument);
                    panel.OnPlayerNameSet(argument);
                    break;
                case "pause":
                case "resume":
                    EngineHost.Pause(words[0] == "pause");
                    break;
                case "ad" when argument == "shown":
                    IronSourceManager.instance.OnInterstitialAdShown();
                    break;
                case "ad" when argument == "clicked":
                    IronSourceManager.instance.OnInterstitialAdClicked();
                    break;
                case "rv" when argument == "shown":
                    IronSourceManager.instance.OnRewardedVideoAdShown();
                    break;
                case "rv" when argument == "completed":
                    IronSourceManager.instance.OnRewardedVideoAdCompleted();
                    break;
                case "notification" when int.TryParse(argument, out int id):
                    Console.WriteLine(UTNotifications.Manager.Instance.Tap(id) ? "tapped notification " + id : "no notification " + id);
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine(Commands);
                    break;
            }

            return true;
        }

        /// <summary>
        /// The first active object named name, or whose path ends with it ("MassBar/Buy").
        /// </summary>
        private static GameObject Find(string name) =>
            EngineHost.Roots.SelectMany(root => root.GetComponentsInChildren<Transform>())
                .FirstOrDefault(t => ("/" + Path(t)).EndsWith("/" + name))?.gameObject;

        private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        /// <summary>
        /// What a screen would show: each active object under its parent, with its position and
        /// what its components show.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            foreach (GameObject root in EngineHost.Roots.Where(r => (r.hideFlags & HideFlags.HideInHierarchy) == 0))
            {
                Show(root, 0, text);
            }

            return text.ToString();
        }

        private static void Show(GameObject go, int depth, StringBuilder text)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }

            text.Append(' ', depth * 2).Append(go.name).Append(" at ").Append(go.transform.position);
            if (go.transform.localScale != Vector3.one)
            {
                text.Append(" scale ").Append(go.transform.localScale);
            }

            foreach (Component component in go.GetComponents<Component>())
            {
                string shown = component switch
                {
                    Text label => $"text \"{label.text}\" {label.color}",
                    Image image => $"image {image.sprite?.name} {image.color}",
                    SpriteRenderer sprite => $"sprite {sprite.sprite?.name}",
                    Animator animator => $"animator {animator.LastTrigger}",
                    Button button => button.interactable ? "button" : "button (not interactable)",
                    Renderer renderer when renderer.material != null =>
                        $"material {renderer.material.name}{renderer.material.mainTexture?.name} {renderer.material.GetColor("_Color")}",
                    Rigidbody body => $"velocity {body.velocity}",
                    _ => null
                };
                if (shown != null)
                {
                    text.Append(" | ").Append(shown);
                }
            }

            text.AppendLine();
            foreach (Transform child in go.transform)
            {
                Show(child.gameObject, depth + 1, text);
            }
        }
    }

    /// <summary>
    /// The start's settings, from environment variables (see the README). Nothing points away
    /// from this machine by default.
    /// </summary>
    public class Settings
    {
        public string EventsUrl = "http://127.0.0.1:8765/";
        public bool? UseSqs;
        public string SqsServiceUrl = "http://127.0.0.1:5000";
        public string SqsQueue = "analytics-events";
        public RuntimePlatform? Platform;
        public bool DebugMode;
        public string PlayerPrefsPath;

        public static Settings FromEnvironment()
        {
            string Read(string name) => Environment.GetEnvironmentVariable(name);
            var settings = new Settings();
            settings.EventsUrl = Read("GAME_EVENTS_URL") ?? settings.EventsUrl;
            settings.UseSqs = Read("GAME_USE_SQS") is string sqs ? bool.Parse(sqs) : (bool?) null;
            settings.SqsServiceUrl = Read("GAME_SQS_URL") ?? settings.SqsServiceUrl;
            settings.SqsQueue = Read("GAME_SQS_QUEUE") ?? settings.SqsQueue;
            settings.Platform = Read("GAME_PLATFORM") is string platform ? Enum.Parse<RuntimePlatform>(platform) : (RuntimePlatform?) null;
            settings.DebugMode = Read("GAME_DEBUG") is string debug && bool.Parse(debug);
            settings.PlayerPrefsPath = Read("UNITY_PLAYERPREFS");
            return settings;
        }
    }
}
