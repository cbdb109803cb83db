// Stand-in for LeanTween (third-party tween library): value tweens and delayed calls that a hidden
// MonoBehaviour advances on the UnityEngine frame loop by Time.deltaTime. Only the members src uses.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear
}

// One running tween. Every setter returns the tween, so calls chain.
public class LTDescr
{
    public int id;
    public int uniqueId;

    internal GameObject target;          // null for delayedCall
    internal Action<float> apply;        // gets the eased progress 0..1; null for delayedCall
    internal float time;                 // duration in seconds
    internal float delay;                // seconds still to wait before the tween starts
    internal float passed;               // seconds run since the start
    internal bool started;
    internal Action onStart;
    internal Action onComplete;
    internal AnimationCurve curve;       // null: linear

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        curve = null; // linear is the only type offered
        return this;
    }

    public LTDescr setEase(AnimationCurve curve)
    {
        this.curve = curve;
        return this;
    }

    // Advances by dt; returns true when the tween has finished.
    internal bool Advance(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0f)
                return false;
            started = true;
            if (onStart != null)
                onStart();
            dt = -delay; // the part of this frame left after the delay ran out
            delay = 0f;
        }
        passed += dt;
        float t = time <= 0f ? 1f : Math.Min(1f, passed / time);
        if (apply != null)
            apply(curve != null ? curve.Evaluate(t) : t);
        return t >= 1f;
    }
}

public static class LeanTween
{
    // Hidden frame-loop hook; Update advances every tween.
    private class Driver : MonoBehaviour
    {
        private void Update()
        {
            LeanTween.Update(Time.deltaTime);
        }
    }

    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;
    private static Driver driver;

    // Makes sure the hidden driver exists (the count is not enforced here). Engine.Reset forgets all
    // objects, so a lost driver is recreated and the tweens of the forgotten world are dropped.
    public static void init(int maxSimultaneousTweens)
    {
        EnsureDriver();
    }

    private static void EnsureDriver()
    {
        CheckReset();
        if (!(driver is null))
            return;
        GameObject go = new GameObject("~LeanTween");
        UnityEngine.Object.DontDestroyOnLoad(go);
        driver = go.AddComponent<Driver>();
    }

    private static void CheckReset()
    {
        if (driver is null || driver != null)
            return; // never started, or still alive
        driver = null;
        tweens.Clear();
    }

    private static LTDescr Add(GameObject target, Action<float> apply, float time)
    {
        EnsureDriver();
        lastId++;
        LTDescr d = new LTDescr { id = lastId, uniqueId = lastId, target = target, apply = apply, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, t => callOnUpdate(from + (to - from) * t), time);
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        return Add(gameObject, t => callOnUpdate(new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t)), time);
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
    {
        return Add(gameObject, t => callOnUpdate(new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t)), time);
    }

    // Only the Action overload: src passes `delegate { ... }`, which an Action<object> overload would make ambiguous.
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, null, delayTime).setOnComplete(callback);
    }

    public static bool isTweening(int uniqueId)
    {
        CheckReset();
        return tweens.Exists(d => d.uniqueId == uniqueId);
    }

    // Stops the tween without calling its onComplete.
    public static void cancel(int uniqueId)
    {
        tweens.RemoveAll(d => d.uniqueId == uniqueId);
    }

    // Stops every tween on the object without calling their onComplete.
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject));
    }

    private static void Update(float dt)
    {
        // A copy, because callbacks may start or cancel tweens.
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
                continue; // cancelled by an earlier callback this frame
            if (!ReferenceEquals(d.target, null) && d.target == null)
            {
                tweens.Remove(d); // its object was destroyed
                continue;
            }
            if (d.Advance(dt))
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                    d.onComplete();
            }
        }
    }
}
