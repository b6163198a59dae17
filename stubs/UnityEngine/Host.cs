// Stand-in for the Unity engine: scene loading, and the host-side surface through which the
// program that plays the game (Host/) and the tests do the Unity player's part: build scenes,
// make prefabs, run frames, deliver touches, clicks and application events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { buildIndex = -1, name = "" };
        private static int? _pending;
        private static bool _initialized;
        internal static readonly Dictionary<int, Action> Builders = new Dictionary<int, Action>();

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// Carried out at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            _pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (_pending is int index)
            {
                _pending = null;
                Load(index);
            }
        }

        internal static void Reset()
        {
            _pending = null;
            _initialized = false;
            _active = new Scene { buildIndex = -1, name = "" };
            Builders.Clear();
        }

        /// <summary>
        /// Removes what DontDestroyOnLoad does not keep, builds the scene and wakes it; at the first
        /// load the [RuntimeInitializeOnLoadMethod] methods run after Awake and before Start.
        /// </summary>
        internal static void Load(int index)
        {
            Engine.Clear(true);
            EngineHost.Build(Builders[index]);
            if (!_initialized)
            {
                _initialized = true;
                RunInitializeOnLoadMethods();
            }

            Scene previous = _active;
            _active = new Scene { buildIndex = index, name = "Scene " + index };
            activeSceneChanged?.Invoke(previous, _active);
        }

        private static void RunInitializeOnLoadMethods()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"));
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    /// <summary>
    /// What the Unity player does for a game, for the host program and the tests.
    /// </summary>
    public static class EngineHost
    {
        public static RuntimePlatform Platform
        {
            get => Application.platform;
            set => Application.platform = value;
        }

        public static void RegisterScene(int buildIndex, Action build)
        {
            SceneManager.Builders[buildIndex] = build;
        }

        public static void LoadScene(int buildIndex) => SceneManager.Load(buildIndex);

        /// <summary>
        /// Runs build, then wakes what it made: Awake and OnEnable come once every object and
        /// field is in place, as when Unity loads a scene.
        /// </summary>
        public static void Build(Action build)
        {
            Engine.Suspended++;
            try
            {
                build();
            }
            finally
            {
                Engine.Suspended--;
            }

            foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null).ToList())
            {
                Engine.WakeOrEnable(go, false);
            }
        }

        /// <summary>
        /// An object outside the scene, for Instantiate to copy; children set under it belong to it.
        /// </summary>
        public static GameObject MakePrefab(string name) => new GameObject(name) { _prefab = true };

        public static IEnumerable<GameObject> Roots =>
            Engine.Objects.Where(o => o.transform.parent == null && Engine.InScene(o)).ToList();

        public static void Frame(float step) => Engine.Frame(step);

        public static void Run(float seconds, float step = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step)
            {
                Engine.Frame(step);
            }
        }

        /// <summary>
        /// Runs each pending Start, as Unity does before input reaches a scene.
        /// </summary>
        public static void RunStarts() => Engine.RunStarts();

        public static void Press(GameObject target)
        {
            foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
            {
                Deliver(() => handler.OnPointerDown(new PointerEventData()));
            }
        }

        public static void Release(GameObject target)
        {
            foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
            {
                Deliver(() => handler.OnPointerUp(new PointerEventData()));
            }
        }

        /// <summary>
        /// As the event system does, a button that is not interactable, or not active, does nothing.
        /// </summary>
        public static bool Click(GameObject target)
        {
            var button = target.GetComponent<UI.Button>();
            if (button == null || !button.interactable || !button.isActiveAndEnabled)
            {
                return false;
            }

            Deliver(button.onClick.Invoke);
            return true;
        }

        /// <summary>
        /// As Unity's event system, an exception in a handler is logged and play goes on.
        /// </summary>
        private static void Deliver(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void Pause(bool paused) => Engine.SendToAll("OnApplicationPause", paused);

        public static void Quit() => Engine.SendToAll("OnApplicationQuit");

        /// <summary>
        /// Drops every object, restarts the clock and opens the given PlayerPrefs file (null: the
        /// default one).
        /// </summary>
        public static void Reset(string prefsPath)
        {
            Engine.Clear(false);
            SceneManager.Reset();
            Physics.Reset();
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
            Time.frameCount = 0;
            Application.platform = Application.MachinePlatform;
            AudioListener.volume = 1f;
            PlayerPrefs.Open(prefsPath);
        }
    }
}
