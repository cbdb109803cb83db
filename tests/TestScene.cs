using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The engine stand-in is static: tests that start a scene run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scene on a fresh data folder, as a fresh install would.</summary>
public static class TestScene
{
    public static SceneBuilder Start(string dataFolder = null)
    {
        Engine.Reset();
        Debug.Enabled = false;
        PhotonNetwork.Server.Clear();
        PhotonNetwork.NetworkAvailable = true;
        Engine.DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "rummi-" + Guid.NewGuid().ToString("N"));
        Parse.ParseClient.ResetForTests();
        // Statics that a second scene in this process would inherit, set as a fresh process has them.
        DebugAndTest.Initialized = false;
        typeof(TranslateUtil).GetField("_languages", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<TranslateUtil.LanguageName, Dictionary<string, string>>());
        typeof(TranslateUtil).GetField("ELanguageChanged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SceneBuilder scene = SceneBuilder.Build();
        Engine.Run(3f);
        return scene;
    }
}
