using System;
using System.IO;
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
        SceneBuilder scene = SceneBuilder.Build();
        Engine.Run(3f);
        return scene;
    }
}
