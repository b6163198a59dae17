// Stand-in for the Unity engine: the player loop. It keeps the objects, sends the messages by
// name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, ...),
// runs coroutines on a simulated clock, copies objects for Instantiate and carries out Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal MonoBehaviour _owner;
        internal bool _done;
        internal Func<bool> _ready;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(float time, Object obj)> _destroyQueue = new List<(float, Object)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int Suspended;
        private static float _fixedTime;

        internal static bool InScene(GameObject go) => !go._destroyed && !go.IsPrefab;

        internal static IEnumerable<T> Find<T>()
        {
            foreach (GameObject go in Objects.ToList())
            {
                if (!InScene(go) || !go.activeInHierarchy)
                {
                    continue;
                }

                foreach (T component in go.GetComponents<T>())
                {
                    yield return component;
                }
            }
        }

        private static List<Behaviour> LiveBehaviours() =>
            Find<Behaviour>().Where(b => b._awoken).ToList();

        #region Messages

        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (_messages.TryGetValue((type, message), out var found))
            {
                return found;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
                if (found != null)
                {
                    break;
                }
            }

            return _messages[(type, message)] = found;
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                Send(behaviour, message, args);
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable for the behaviours under go that have come alive, unless the
        /// host is still building the scene; with enableAwoken, OnEnable also for those awoken
        /// before (an object activated again).
        /// </summary>
        internal static void WakeOrEnable(GameObject go, bool enableAwoken)
        {
            if (Suspended > 0 || !InScene(go))
            {
                return;
            }

            foreach (Behaviour behaviour in go.GetComponentsInChildren<Behaviour>())
            {
                if (!behaviour._awoken)
                {
                    Wake(behaviour);
                }
                else if (enableAwoken && behaviour.enabled)
                {
                    Send(behaviour, "OnEnable");
                }
            }
        }

        internal static void Wake(Behaviour behaviour)
        {
            if (Suspended > 0 || !InScene(behaviour.gameObject) || !behaviour.gameObject.activeInHierarchy ||
                behaviour._destroyed || behaviour._awoken)
            {
                return;
            }

            behaviour._awoken = true;
            Send(behaviour, "Awake");
            if (behaviour.enabled && !behaviour._destroyed && behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, "OnEnable");
            }
        }

        internal static void SendDisable(GameObject go)
        {
            if (!InScene(go) || !go.activeInHierarchy)
            {
                return;
            }

            foreach (Behaviour behaviour in go.GetComponentsInChildren<Behaviour>())
            {
                if (behaviour._awoken && behaviour.enabled)
                {
                    Send(behaviour, "OnDisable");
                }
            }
        }

        #endregion

        #region Frames

        internal static void Frame(float step)
        {
            Time.frameCount++;
            Time.time += step;
            // The realtime clock advances by the simulated step, not by wall-clock time as in
            // Unity, so WaitForSecondsRealtime also waits on simulated frames.
            Time.realtimeSinceStartup += step;
            Time.deltaTime = step;

            RunStarts();
            _fixedTime += step;
            // Every fixed step that the frame covers is run: a 0.1 step gives five FixedUpdates of
            // 0.02. Unity instead limits the time caught up in one frame with
            // Time.maximumDeltaTime.
            while (_fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunMessage("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.deltaTime = step;
            }

            RunStarts();
            RunMessage("Update");
            RunCoroutines();
            RunMessage("LateUpdate");
            foreach (TrailRenderer trail in Find<TrailRenderer>())
            {
                trail.Record();
            }

            FinishFrame();
        }

        internal static void RunStarts()
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (!behaviour._started && behaviour.enabled && !behaviour._destroyed)
                {
                    behaviour._started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        private static void RunMessage(string message)
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (behaviour._started && behaviour.enabled && !behaviour._destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static void FinishFrame()
        {
            foreach (var entry in _destroyQueue.Where(e => e.time <= Time.time).ToList())
            {
                _destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }

            SceneManager.LoadPending();
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { _owner = owner };
            coroutine._stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            Coroutines.RemoveAll(c => c._owner == owner);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToList())
            {
                if (coroutine._owner == null || !coroutine._owner.gameObject.activeInHierarchy)
                {
                    coroutine._done = true;
                }
                else if (!coroutine._done && coroutine._ready())
                {
                    Advance(coroutine);
                }

                if (coroutine._done)
                {
                    Coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield and sets what it waits for; a wait set in this
        /// frame ends at the earliest in the next one.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (coroutine._stack.Count > 0)
            {
                IEnumerator top = coroutine._stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        coroutine._stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }

                int frame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        coroutine._stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        float until = Time.time + wait._seconds;
                        coroutine._ready = () => Time.frameCount > frame && Time.time >= until - 1e-5f;
                        return;
                    case WaitForSecondsRealtime wait:
                        float realUntil = Time.realtimeSinceStartup + wait._seconds;
                        coroutine._ready = () => Time.frameCount > frame && Time.realtimeSinceStartup >= realUntil - 1e-5f;
                        return;
                    case Coroutine other:
                        coroutine._ready = () => other._done;
                        return;
                    // Every other yielded value, null included, resumes in the next frame's
                    // coroutine pass after Update. In Unity, WaitForFixedUpdate resumes after
                    // FixedUpdate and WaitForEndOfFrame resumes at the end of the frame.
                    default:
                        coroutine._ready = () => Time.frameCount > frame;
                        return;
                }
            }

            coroutine._done = true;
        }

        #endregion

        #region Instantiate and Destroy

        /// <summary>
        /// Copies go with its children and components. Public and [SerializeField] fields of the
        /// game's components, and the engine components' own fields, are copied; references to
        /// objects inside the copied hierarchy point at their copies.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            Suspended++;
            GameObject copy;
            try
            {
                copy = CloneTree(original, parent, map);
                copy.name = original.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                Suspended--;
            }

            WakeOrEnable(copy, false);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent, false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original._components.Where(c => !(c is Transform)))
            {
                var componentCopy = (Component) Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }

            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }

            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(field.FieldType) ||
                        !engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }

                    field.SetValue(to, MapValue(field.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Only UnityEngine objects and arrays of them are remapped. Any other reference, such as a
        /// List or an instance of a [Serializable] class, is shared between the original and the
        /// copy. Unity's Instantiate gives the copy its own serialized lists and nested objects.
        /// </summary>
        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj when map.TryGetValue(obj, out var copy):
                    return copy;
                case Array array when typeof(Object).IsAssignableFrom(array.GetType().GetElementType()):
                    var arrayCopy = (Array) array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        arrayCopy.SetValue(MapValue(array.GetValue(i), map), i);
                    }

                    return arrayCopy;
                default:
                    return value;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add((Time.time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }

            switch (obj)
            {
                case GameObject go:
                    bool wasActive = go.activeInHierarchy && InScene(go);
                    foreach (Transform child in go.transform)
                    {
                        DestroyNow(child.gameObject);
                    }

                    foreach (Component component in go._components.ToList())
                    {
                        DestroyComponent(component, wasActive);
                    }

                    go.transform.Detach();
                    go._destroyed = true;
                    Objects.Remove(go);
                    break;
                case Transform transform:
                    DestroyNow(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component, component.gameObject.activeInHierarchy && InScene(component.gameObject));
                    component.gameObject._components.Remove(component);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (component is Behaviour behaviour && behaviour._awoken && !behaviour._destroyed)
            {
                if (active && behaviour.enabled)
                {
                    Send(behaviour, "OnDisable");
                }

                Send(behaviour, "OnDestroy");
            }

            component._destroyed = true;
            if (component is MonoBehaviour mono)
            {
                StopCoroutines(mono);
            }
        }

        /// <summary>
        /// Removes every object; with keepMarked, those that DontDestroyOnLoad keeps stay.
        /// </summary>
        internal static void Clear(bool keepMarked)
        {
            foreach (GameObject go in Objects.Where(o => o.transform.parent == null && !(keepMarked && o._keep)).ToList())
            {
                DestroyNow(go);
            }

            if (!keepMarked)
            {
                _destroyQueue.Clear();
                Coroutines.Clear();
                _fixedTime = 0;
            }
        }

        #endregion
    }
}
