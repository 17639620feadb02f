// Stand-in for Unity's Application, Debug, Screen, SystemInfo, Input and friends: folders from the host, state the host sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        MetroPlayerX86 = 21, MetroPlayerX64 = 22, MetroPlayerARM = 23, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public static class Application
    {
        internal static string s_persistent = Path.Combine(Path.GetTempPath(), "unity-persistent"), s_streaming = "StreamingAssets";
        public static string persistentDataPath { get { Directory.CreateDirectory(s_persistent); return s_persistent; } }
        public static string streamingAssetsPath => s_streaming;
        public static string dataPath => Path.GetFullPath(Core.s_dataRoot);
        public static string temporaryCachePath { get { string p = Path.Combine(s_persistent, "Cache"); Directory.CreateDirectory(p); return p; } }
        // The game is built for Android (UNITY_ANDROID): its player reports that platform.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate = -1;
        public static bool isPlaying => true;
        public static string loadedLevelName => Core.s_sceneName;
        public static void Quit() => EngineLoop.QuitRequested = true;
        /// <summary>
        /// OpenURL only logs the URL, and only when UNITY_LOG is 1, where Unity opens it;
        /// CaptureScreenshot below likewise writes no file.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void CaptureScreenshot(string filename) => Debug.Log("CaptureScreenshot " + filename + " (no screen)");
        public static void LoadLevel(string name) => Core.RequestLoad(name, null);
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Core.RequestLoad(name, op); return op; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogWarning print only when UNITY_LOG is 1, unlike Unity, which always logs them;
        /// LogError and LogException always print.
        /// </summary>
        static readonly bool s_verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        public static void Log(object message) { if (s_verbose) Console.Error.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) { if (s_verbose) Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields, not Unity's read-only screen size.
        /// </summary>
        public static int width = 1280, height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        // Same on every run on one machine: a SHA-1 of the machine id (else the machine name), in hex; setting
        // GAME_DEVICE_ID names another phone (a second player's host on this machine).
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DEVICE_ID")) ? Environment.GetEnvironmentVariable("GAME_DEVICE_ID")
                    : File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string graphicsDeviceName => "Null Device";
        /// <summary>
        /// This is always 0 here, where Unity reports the device's graphics memory.
        /// </summary>
        public static int graphicsMemorySize => 0;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    // Keys, mouse, touches and axes are set by the host; the down/up edges clear at the end of each frame.
    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>(), s_down = new HashSet<string>(), s_up = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static string[] joystickNames = new string[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static string[] GetJoystickNames() => joystickNames;
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        public static bool GetKey(KeyCode key) => s_held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key.ToString());
        public static bool GetKey(string name) => s_held.Contains(name);
        public static bool GetKeyDown(string name) => s_down.Contains(name);
        public static bool GetKeyUp(string name) => s_up.Contains(name);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static void SetKey(KeyCode key, bool held) => SetKey(key.ToString(), held);
        // name: a KeyCode name or a Unity key name such as "joystick button 0".
        public static void SetKey(string name, bool held)
        {
            if (held && s_held.Add(name)) s_down.Add(name);
            else if (!held && s_held.Remove(name)) s_up.Add(name);
        }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
        internal static void Reset() { EndFrame(); s_held.Clear(); s_axes.Clear(); touches = new Touch[0]; mousePosition = Vector3.zero; joystickNames = new string[0]; }
    }

    public static class Caching
    {
        public static bool ready => true;
        public static bool IsVersionCached(string url, int version) => false;
        /// <summary>
        /// CleanCache deletes nothing and still answers true.
        /// </summary>
        public static bool CleanCache() => true;
    }

    public static class RenderSettings { public static bool fog; }
}
