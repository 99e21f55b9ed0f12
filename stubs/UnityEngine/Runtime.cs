// Stand-in for the Unity engine: Debug, Time, Application, PlayerPrefs, Screen, SystemInfo and Input of a desktop player with no window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class UnityException : SystemException
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Writes to the console: Log and LogWarning to standard output, LogError and LogException to standard error, the
    /// process's own streams, so that a game that redirects Console into the log doesn't get each line back.
    /// </summary>
    public static class Debug
    {
        static readonly object consoleLock = new object();
        static readonly System.IO.TextWriter standardOutput = new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        static readonly System.IO.TextWriter standardError = new System.IO.StreamWriter(Console.OpenStandardError()) { AutoFlush = true };

        /// <summary>
        /// Always true here, where Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(LogType type, string message, string stackTrace)
        {
            lock (consoleLock)
            {
                switch (type)
                {
                    case LogType.Log:
                        standardOutput.WriteLine(message);
                        break;
                    case LogType.Warning:
                        standardOutput.WriteLine("Warning: " + message);
                        break;
                    default:
                        standardError.WriteLine(type + ": " + message);
                        if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) standardError.WriteLine(stackTrace);
                        break;
                }
            }
            Application.RaiseLogMessage(message, stackTrace ?? "", type);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message), null);
        /// <summary>
        /// The context object is ignored in every overload that takes one; Unity uses it in the
        /// editor to highlight that object from the console entry.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Text(message), null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// The three DrawLine overloads draw nothing, where Unity draws the line in the editor's
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>Time of the frame loop: advanced by <see cref="EngineLoop.Step"/> by the real time between frames.</summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrameStart;
        const double FrameSeconds = 1.0 / 60.0;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        const float maximumDeltaTime = 1f / 3f;

        /// <summary>Waits for the frame's turn (~60 fps) and advances the clocks.</summary>
        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The pace is always 60 frames a second: Application.targetFrameRate is stored but
            // never read here, where Unity paces frames by it.
            if (frameCount > 0 && now < lastFrameStart + FrameSeconds)
            {
                Thread.Sleep(TimeSpan.FromSeconds(lastFrameStart + FrameSeconds - now));
                now = clock.Elapsed.TotalSeconds;
            }
            float dt = frameCount == 0 ? (float)FrameSeconds : (float)Math.Min(now - lastFrameStart, maximumDeltaTime);
            lastFrameStart = now;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            timeSinceLevelLoad += deltaTime;
            frameCount++;
        }

        internal static void SceneLoaded() => timeSinceLevelLoad = 0f;

        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }

    /// <summary>A desktop player (not the editor) on this machine: persistentDataPath is a folder under
    /// <see cref="EngineLoop.DataFolder"/>; dataPath is the game's folder.</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        /// <summary>As in the engine, only messages logged on the frame loop's thread reach logMessageReceived.</summary>
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (EngineLoop.MainThreadId != 0 && EngineLoop.MainThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId) return;
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            try { handlers(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
        }

        public static bool isEditor => false;

        public static bool isPlaying => true;

        /// <summary>
        /// Fixed at true, where Unity reports whether the player's window has focus.
        /// </summary>
        public static bool isFocused => true;

        public static bool runInBackground { get; set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// version, productName and identifier are fixed values, where Unity returns the ones set
        /// in the Player Settings.
        /// </summary>
        public static string version => "1.0";

        public static string productName => "Pepe";

        public static string identifier => "com.braneviapepe.pepe";

        /// <summary>
        /// Always English, where Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>The device's network: reachable until a test takes it away (EngineLoop.Reset gives it back); without it no HTTP request connects.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        static string Folder(string name)
        {
            string path = Path.Combine(EngineLoop.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Created on each read; Unity instead gives a per-user folder chosen by the platform.
        /// </summary>
        public static string persistentDataPath => Folder("persistent");

        static string projectFolder;

        /// <summary>The game's folder, as the project's Assets folder is in the editor: 001_BraneviaPepe, found by walking up from
        /// the current directory and from the program's directory (else DataFolder/data). Resources and StreamingAssets are in it.</summary>
        public static string dataPath
        {
            get
            {
                if (projectFolder != null) return projectFolder;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        string candidate = Path.Combine(dir.FullName, "001_BraneviaPepe");
                        if (Directory.Exists(candidate)) return projectFolder = candidate;
                    }
                return Folder("data");
            }
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>
        /// Only logs the address, where Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// <summary>
        /// Sends OnApplicationQuit and logs, but leaves the process running, where Unity closes the
        /// player.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.Broadcast("OnApplicationQuit", null);
            Debug.Log("Application.Quit");
        }

        /// <summary>A desktop has no advertising identifier: the request is not supported.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;
    }

    /// <summary>Kept in DataFolder/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object gate = new object();

        static string FilePath => Path.Combine(EngineLoop.DataFolder, "PlayerPrefs.json");

        internal static void ResetCache()
        {
            lock (gate) values = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                    if (stored != null)
                        foreach (var pair in stored)
                            values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
                }
                return values;
            }
        }

        /// <summary>
        /// Each change is written to the file at once, where Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values[key] = value;
                Save();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static string GetString(string key) => Get(key, "");
        // As the engine does, a string comes back never null: a null default reads as "".
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (gate) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Values.Remove(key)) Save();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Directory.CreateDirectory(EngineLoop.DataFolder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
        }
    }

    /// <summary>A window-less screen of a fixed size.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>What this machine is.</summary>
    public static class SystemInfo
    {
        public static string deviceModel => "Desktop";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// processorFrequency and graphicsMemorySize are fixed at 0 and the graphics device names
        /// at None, where Unity reports the machine's hardware.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVendor => "None";
        public static float batteryLevel => -1f;

        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>No keyboard, mouse or touch screen: nothing is ever pressed or touched.</summary>
    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetButtonDown(string buttonName) => false;
    }
}
