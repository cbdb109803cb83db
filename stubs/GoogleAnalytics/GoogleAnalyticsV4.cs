// Stand-in for the Google Analytics V4 plugin for Unity: the component records each hit it is given in
// Hits (nothing is sent anywhere), so tests can read what the game reported.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;

    /// <summary>Every hit logged so far, oldest first.</summary>
    public readonly List<AnalyticsHit> Hits = new List<AnalyticsHit>();

    public void LogEvent(EventHitBuilder builder)
    {
        Hits.Add(new AnalyticsHit("event", bundleVersion, builder)
        {
            Category = builder.Category,
            Action = builder.Action,
            Label = builder.Label,
            Value = builder.Value,
        });
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Hits.Add(new AnalyticsHit("screenview", bundleVersion, builder) { ScreenName = builder.ScreenName });
    }
}

/// <summary>One recorded hit: an event (Category/Action/Label/Value) or a screen view (ScreenName).</summary>
public class AnalyticsHit
{
    internal AnalyticsHit(string type, string appVersion, HitBuilder builder)
    {
        Type = type;
        AppVersion = appVersion;
        CustomDimensions = new Dictionary<int, string>(builder.CustomDimensions);
    }

    public string Type;
    public string AppVersion;
    public string Category;
    public string Action;
    public string Label;
    public long Value;
    public string ScreenName;
    public Dictionary<int, string> CustomDimensions;
}

public abstract class HitBuilder
{
    internal readonly Dictionary<int, string> CustomDimensions = new Dictionary<int, string>();
}

public class EventHitBuilder : HitBuilder
{
    internal string Category, Action, Label;
    internal long Value;

    public EventHitBuilder SetEventCategory(string category) { Category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { Action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { Label = label; return this; }
    public EventHitBuilder SetEventValue(long value) { Value = value; return this; }
    public EventHitBuilder SetCustomDimension(int index, string value) { CustomDimensions[index] = value; return this; }
}

public class AppViewHitBuilder : HitBuilder
{
    internal string ScreenName;

    public AppViewHitBuilder SetScreenName(string screenName) { ScreenName = screenName; return this; }
    public AppViewHitBuilder SetCustomDimension(int index, string value) { CustomDimensions[index] = value; return this; }
}
