// Stand-in for the LeanTween tween library: scale and value tweens with the eases the game uses, run
// each frame on game time from a behaviour on a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the five eases the game uses; the real LeanTweenType has many more, and its members come in
/// another order, so their int values differ from these.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInOutSine,
    easeOutSine,
    easeOutBack,
    easeOutElastic,
}

/// <summary>
/// A tween here takes only an ease, a ping-pong loop, an update handler and a complete handler; the
/// real LTDescr also offers setters such as delays, loop counts and time-scale options, which this
/// stub lacks.
/// </summary>
public class LTDescr
{
    private readonly GameObject _gameObject;
    private readonly bool _hasGameObject;
    private readonly float _time;
    private readonly Action<LTDescr, float> _apply;
    private float _passed;
    private bool _backward;
    private bool _pingPong;
    private LeanTweenType _ease = LeanTweenType.linear;
    private Action<float> _onUpdate;
    private Action _onComplete;

    public LTDescr(GameObject gameObject, float time, Action<LTDescr, float> apply)
    {
        _gameObject = gameObject;
        _hasGameObject = !ReferenceEquals(gameObject, null);
        _time = time;
        _apply = apply;
    }

    public GameObject gameObject => _gameObject;

    public LTDescr setEase(LeanTweenType ease)
    {
        _ease = ease;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    internal void OnUpdate(float value)
    {
        _onUpdate?.Invoke(value);
    }

    /// <summary>
    /// Advances the tween by deltaTime; true once it is over (done, or its object destroyed).
    /// </summary>
    internal bool Advance(float deltaTime)
    {
        if (_hasGameObject && _gameObject == null)
        {
            return true;
        }

        _passed += deltaTime;
        float ratio = _time > 0 ? Mathf.Clamp01(_passed / _time) : 1;
        _apply(this, Ease(_ease, _backward ? 1 - ratio : ratio));
        if (ratio < 1)
        {
            return false;
        }

        if (_pingPong)
        {
            _backward = !_backward;
            _passed -= _time;
            return false;
        }

        _onComplete?.Invoke();
        return true;
    }

    private static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInOutSine:
                return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeOutBack:
                const float back = 1.70158f;
                return 1 + (back + 1) * Mathf.Pow(t - 1, 3) + back * Mathf.Pow(t - 1, 2);
            case LeanTweenType.easeOutElastic:
                if (t <= 0)
                {
                    return 0;
                }
                if (t >= 1)
                {
                    return 1;
                }
                return Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static Runner _runner;

    /// <summary>
    /// Eases the object's localScale from its scale now to the target.
    /// </summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.localScale;
        return Add(new LTDescr(gameObject, time, (tween, t) => gameObject.transform.localScale = from + (to - from) * t));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, time, (tween, t) => tween.OnUpdate(from + (to - from) * t)));
    }

    public static LTDescr value(float from, float to, float time)
    {
        return value(null, from, to, time);
    }

    /// <summary>
    /// Drops the object's tweens without completing them.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(tween => ReferenceEquals(tween.gameObject, gameObject));
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            var runnerObject = new GameObject(nameof(LeanTween));
            runnerObject.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<Runner>();
        }
        _tweens.Add(tween);
        return tween;
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            // A copy, since callbacks may add or cancel tweens.
            foreach (var tween in _tweens.ToArray())
            {
                if (_tweens.Contains(tween) && tween.Advance(Time.deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
        }
    }
}
