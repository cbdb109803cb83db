/*
 * Runs timed interpolations of position, rotation and material colour from one static list, driven
 * by a single component's Update. Each tween waits out its delay, captures the target's current
 * value as its start when it begins, lerps toward its end each frame, and is snapped to its end
 * and dropped once past EndTime. The AddTween overloads append and re-sort by end time; KillTweens
 * snaps and drops every tween with an id and needs the component to have run Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class RummiTweener : MonoBehaviour
{
    private static RummiTweener _instance;

    private class RummiTween
    {
        internal float StartTime;
        internal float EndTime;
        internal RummiTweenType Type;
        internal bool Running;
        /// <summary>
        /// Caller-chosen key grouping tweens for KillTweens.
        /// </summary>
        internal int ID;
    }

    private class RummiTweenPosition : RummiTween
    {
        internal Vector3 StartPosition;
        internal Vector3 EndPosition;
        internal Transform Transform;
    }
    private class RummiTweenRotation : RummiTween
    {
        internal Quaternion StartRotation;
        internal Quaternion EndRotation;
        internal Transform Transform;
    }
    private class RummiTweenColor : RummiTween
    {
        internal Color StartColor;
        internal Color EndColor;
        internal Material Material;
    }

    internal enum RummiTweenType
    {
        Position,
        Rotation,
        Color
    }


    private static List<RummiTween> _tweens = new List<RummiTween>();


    private void Awake()
    {
        _instance = this;
    }

    private void Update()
    {
        float timeNow = Time.time;

        // The index advances only when nothing was removed at it.
        for (int i = 0; i < _tweens.Count;)
        {
            if (timeNow > _tweens[i].EndTime)
            {
                // Applied at EndTime, so progress is 1 and a tween that never reached Running
                // still lands exactly on its end value.
                ApplyTween(_tweens[i], _tweens[i].EndTime);
                _tweens.RemoveAt(i);
            }
            else
            {
                if (_tweens[i].Running)
                    ApplyTween(_tweens[i], timeNow);
                else
                {
                    // The start value is read on the frame the delay ends, not when the tween is
                    // added; that frame moves nothing.
                    if (timeNow > _tweens[i].StartTime)
                    {
                        _tweens[i].Running = true;
                        RunTween(_tweens[i]);
                    }
                }
                i++;
            }

        }
    }

    /// <summary>
    /// Duration and delay are seconds of Time.time; the start value is filled in later by RunTween.
    /// </summary>
    public static void AddTween(int id, Transform transform, Vector3 endPosition, float duration, float delay = 0)
    {
        var timeNow = Time.time;

        _tweens.Add(new RummiTweenPosition()
        {
            ID = id,
            Transform = transform,
            EndPosition = endPosition,
            StartTime = timeNow + delay,
            EndTime = timeNow + delay + duration,
            Type = RummiTweenType.Position
        });

        SortTweens();
    }

    public static void AddTween(int id, Transform transform, Quaternion endRotation, float duration, float delay = 0)
    {
        var timeNow = Time.time;

        _tweens.Add(new RummiTweenRotation()
        {
            ID = id,
            Transform = transform,
            EndRotation = endRotation,
            StartTime = timeNow + delay,
            EndTime = timeNow + delay + duration,
            Type = RummiTweenType.Rotation
        });

        SortTweens();
    }
    public static void AddTween(int id, Material material, Color endColor, float duration, float delay = 0)
    {
        var timeNow = Time.time;

        _tweens.Add(new RummiTweenColor()
        {
            ID = id,
            Material = material,
            EndColor = endColor,
            StartTime = timeNow + delay,
            EndTime = timeNow + delay + duration,
            Type = RummiTweenType.Color
        });

        SortTweens();
    }

    /// <summary>
    /// Ascending EndTime, so within a frame, of tweens on the same target, the one ending later is
    /// applied last and wins.
    /// </summary>
    private static void SortTweens()
    {
        _tweens.Sort(delegate (RummiTween a, RummiTween b)
        {
            return a.EndTime > b.EndTime ? 1 : a.EndTime < b.EndTime ? -1 : 0;
        });
    }

    /// <summary>
    /// Captures the live value of the target as the tween's start.
    /// </summary>
    private void RunTween(RummiTween tween)
    {
        switch (tween.Type)
        {
            case RummiTweenType.Position:
                ((RummiTweenPosition)tween).StartPosition = ((RummiTweenPosition)tween).Transform.position;
                break;
            case RummiTweenType.Rotation:
                ((RummiTweenRotation)tween).StartRotation = ((RummiTweenRotation)tween).Transform.rotation;
                break;
            case RummiTweenType.Color:
                ((RummiTweenColor)tween).StartColor = ((RummiTweenColor)tween).Material.color;
                break;
        }
    }

    /// <summary>
    /// Progress 0..1 across the tween's span; finishing tweens pass EndTime, which is progress 1
    /// even for a zero duration.
    /// </summary>
    private void ApplyTween(RummiTween tween, float time)
    {
        // E.g. start 2, end 4, time 3 gives progress 0.5.
        float progress = time >= tween.EndTime ? 1f : (time - tween.StartTime) / (tween.EndTime - tween.StartTime);

        switch (tween.Type)
        {
            case RummiTweenType.Position:
                ((RummiTweenPosition)tween).Transform.position = Vector3.Lerp(((RummiTweenPosition)tween).StartPosition, ((RummiTweenPosition)tween).EndPosition, progress);
                break;
            case RummiTweenType.Rotation:
                ((RummiTweenRotation)tween).Transform.rotation = Quaternion.Lerp(((RummiTweenRotation)tween).StartRotation, ((RummiTweenRotation)tween).EndRotation, progress);
                break;
            case RummiTweenType.Color:
                ((RummiTweenColor)tween).Material.color = Color.Lerp(((RummiTweenColor)tween).StartColor, ((RummiTweenColor)tween).EndColor, progress);
                break;
        }
    }

    /// <summary>
    /// Finishes every tween with this id at once at its end value, including ones still waiting on
    /// their delay.
    /// </summary>
    internal static void KillTweens(int id)
    {

        for (int i = 0; i < _tweens.Count;)
        {
            if (_tweens[i].ID == id)
            {
                _instance.ApplyTween(_tweens[i], _tweens[i].EndTime);
                _tweens.RemoveAt(i);
            }
            else
                i++;

        }
    }

    /// <summary>
    /// True while any tween is pending, delayed ones included.
    /// </summary>
    public static bool AnyTweensRunning()
    {
        return _tweens.Count > 0;
    }
}
