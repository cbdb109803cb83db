// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Time, Input (state set by the host), Debug, Application, SystemInfo, Screen and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Game time advanced by Engine.Step: Engine.FrameStep (times timeScale) a frame.</summary>
    public static class Time
    {
        static float _time, _unscaledTime, _deltaTime;
        static int _frameCount;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        /// <summary>Simulated: the unscaled game time (frames times FrameStep), so runs are repeatable.</summary>
        public static float realtimeSinceStartup { get { return _unscaledTime; } }
        public static int frameCount { get { return _frameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void BeginFrame(float step)
        {
            _frameCount++;
            _unscaledTime += step;
            _deltaTime = Math.Min(step, maximumDeltaTime) * timeScale;
            _time += _deltaTime;
        }

        internal static void ResetTime()
        {
            _time = _unscaledTime = _deltaTime = 0f;
            _frameCount = 0;
            timeScale = 1f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public enum KeyCode
    {
        Escape = 27, A = 97, D = 100, F = 102, S = 115, LeftControl = 306,
    }

    /// <summary>Input state. The host sets it (SetMouse, PressKey) before Engine.Step;
    /// the "Down"/"Up" states last for the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _releaseAtEndOfFrame = new HashSet<KeyCode>();
        static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        /// <summary>The object under the mouse: it receives OnMouseDown, then OnMouseDrag/OnMouseUp while the
        /// button stays down (set by the host; null = nothing under the mouse).</summary>
        public static GameObject MouseTarget { get; set; }

        // ---- host API ----

        /// <summary>Moves the mouse and sets the button's state; a change makes GetMouseButtonDown/Up true for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool down, int button = 0)
        {
            mousePosition = position;
            if (down && !_mouseHeld[button]) _mouseDown[button] = true;
            if (!down && _mouseHeld[button]) _mouseUp[button] = true;
            _mouseHeld[button] = down;
        }

        /// <summary>The key goes down for the next frame (GetKeyDown and GetKey true) and is released after it (GetKeyUp the frame after).</summary>
        public static void PressKey(KeyCode key)
        {
            if (!_held.Contains(key)) _down.Add(key);
            _held.Add(key);
            _releaseAtEndOfFrame.Add(key);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (var k in _releaseAtEndOfFrame) { _held.Remove(k); _up.Add(k); }
            _releaseAtEndOfFrame.Clear();
            for (int i = 0; i < 3; i++) { _mouseDown[i] = false; _mouseUp[i] = false; }
        }

        internal static void ResetState()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _releaseAtEndOfFrame.Clear();
            for (int i = 0; i < 3; i++) { _mouseHeld[i] = _mouseDown[i] = _mouseUp[i] = false; }
            mousePosition = Vector3.zero;
            MouseTarget = null;
        }

        // ---- Unity API ----
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Prints to the console; Debug.Enabled = false silences it. Logged also raises Debug.Logged.</summary>
    public static class Debug
    {
        public static bool Enabled = true;
        public static event Action<LogType, string> Logged;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Logged?.Invoke(type, text);
            if (!Enabled) return;
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
            else Console.Error.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    public enum DeviceType { Desktop }

    /// <summary>Application facts (settable by the host) and a record of OpenURL/Quit calls.</summary>
    public static class Application
    {
        public static string version = "1.0";
        public static string bundleIdentifier = "com.example.rummi";

        /// <summary>Every URL passed to OpenURL, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>Set by Quit(); the host should stop its loop.</summary>
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Engine.Post(Engine.ApplicationQuit);
        }

        internal static void ResetState()
        {
            OpenedURLs.Clear();
            QuitRequested = false;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "stand-in-device-0001";
        public static string deviceModel = "Stand-in PC";
        public static DeviceType deviceType = DeviceType.Desktop;
        public static string operatingSystem = Environment.OSVersion.ToString();
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.Serialization
{
}
