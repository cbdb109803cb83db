// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Time, Input (state set by the host), Debug, Application, SystemInfo, Screen and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Game time advanced by Engine.Step: Engine.FrameStep (times timeScale) a frame.</summary>
    public static class Time
    {
        static float _time, _unscaledTime, _deltaTime, _unscaledDeltaTime;
        static int _frameCount;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        /// <summary>Simulated: the unscaled game time (frames times FrameStep), so runs are repeatable.</summary>
        public static float realtimeSinceStartup { get { return _unscaledTime; } }
        public static float timeSinceLevelLoad { get { return _time; } }
        public static float fixedTime { get { return _time; } }
        public static float fixedDeltaTime { get { return Engine.FrameStep; } set { } }
        public static float smoothDeltaTime { get { return _deltaTime; } }
        public static int frameCount { get { return _frameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void BeginFrame(float step)
        {
            _frameCount++;
            _unscaledDeltaTime = step;
            _unscaledTime += step;
            _deltaTime = Math.Min(step, maximumDeltaTime) * timeScale;
            _time += _deltaTime;
        }

        internal static void ResetTime()
        {
            _time = _unscaledTime = _deltaTime = _unscaledDeltaTime = 0f;
            _frameCount = 0;
            timeScale = 1f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    /// <summary>Input state. The host sets it (SetMouse, PressKey, SetKey) before Engine.Step;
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

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        /// <summary>The key goes down for the next frame (GetKeyDown and GetKey true) and is released after it (GetKeyUp the frame after).</summary>
        public static void PressKey(KeyCode key)
        {
            if (!_held.Contains(key)) _down.Add(key);
            _held.Add(key);
            _releaseAtEndOfFrame.Add(key);
        }

        /// <summary>Holds or releases a key until changed.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && !_held.Contains(key)) { _down.Add(key); _held.Add(key); }
            else if (!held && _held.Contains(key)) { _up.Add(key); _held.Remove(key); }
            _releaseAtEndOfFrame.Remove(key);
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

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
        public static bool anyKey { get { return _held.Count > 0 || _mouseHeld[0] || _mouseHeld[1] || _mouseHeld[2]; } }
        public static bool anyKeyDown { get { return _down.Count > 0 || _mouseDown[0] || _mouseDown[1] || _mouseDown[2]; } }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Prints to the console; Debug.Enabled = false silences it. Logged also raises Debug.Logged.</summary>
    public static class Debug
    {
        public static bool Enabled = true;
        public static event Action<LogType, string> Logged;
        public static bool isDebugBuild { get { return true; } }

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
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18,
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>Application facts (settable by the host) and a record of OpenURL/Quit calls.</summary>
    public static class Application
    {
        public static string version = "1.0";
        public static string bundleIdentifier = "com.example.rummi";
        public static string identifier { get { return bundleIdentifier; } }
        public static string productName = "Rummi";
        public static string companyName = "Example";
        public static string unityVersion = "5.6.0f3";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor = false;
        public static bool isMobilePlatform = false;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static bool runInBackground = true;
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }

        public static string persistentDataPath { get { return Engine.DataFolder; } }
        public static string dataPath { get { return System.IO.Directory.GetCurrentDirectory(); } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }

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
        public static string deviceName = "stand-in";
        public static DeviceType deviceType = DeviceType.Desktop;
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static int systemMemorySize = 8192;
        public static int processorCount = Environment.ProcessorCount;
        public static string graphicsDeviceName = "None";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool fullScreen = false;
        public static ScreenOrientation orientation = ScreenOrientation.Landscape;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
