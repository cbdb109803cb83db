using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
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
        // The game's statics start again as in a fresh process (e.g. DebugAndTest.Initialized, TranslateUtil's languages and event).
        foreach (Type type in typeof(FlowMaster).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            if (type.TypeInitializer != null)
            {
                // ConstructorInfo.Invoke does not run a type initializer twice; a call from IL does.
                DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, type.Module, true);
                rerun.GetILGenerator().Emit(OpCodes.Call, type.TypeInitializer);
                rerun.GetILGenerator().Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }
        SceneBuilder scene = SceneBuilder.Build();
        Engine.Run(3f);
        return scene;
    }
}
