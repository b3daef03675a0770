// Stand-in for the engine's platform services: Time, Input, Debug, Application, PlayerPrefs
// (kept in a file), Profiler, and AndroidJavaClass for the device's Java side, where the ad SDK
// (class edu.Ka, method showKds) counts a video as watched and calls back by UnitySendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float frameDeltaTime;

        /// <summary>
        /// Scaled frame time; inside FixedUpdate, the fixed step.
        /// </summary>
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : frameDeltaTime;

        internal static void Advance(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            frameDeltaTime = unscaled * timeScale;
            time += frameDeltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f; time = 0; unscaledTime = 0; unscaledDeltaTime = 0; frameDeltaTime = 0; fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode
    {
        None, Escape, Space, Return,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// True during the frame in which the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// The host presses a key for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        internal static void EndFrame() => down.Clear();
        internal static void Reset() => down.Clear();
    }

    /// <summary>
    /// Log lines go to standard error.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        /// <summary>
        /// Lines drawn in the scene view this frame, kept in place of drawing.
        /// </summary>
        public static readonly List<(Vector3 start, Vector3 end, Color color)> drawnLines = new List<(Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 start, Vector3 end, Color color) => drawnLines.Add((start, end, color));
    }

    public static class Application
    {
        /// <summary>
        /// From the setting BUNDLE_IDENTIFIER.
        /// </summary>
        public static string bundleIdentifier => Environment.GetEnvironmentVariable("BUNDLE_IDENTIFIER") ?? "com.gamemaveric.example";

        public static void OpenURL(string url) => Console.Out.WriteLine("open " + url);

        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>
    /// Kept in the file named by the setting PLAYERPREFS_FILE (playerprefs.json by default),
    /// read at first use and written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        internal static void Reset() => store = null;

        static void Remove(string key)
        {
            Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Remove(key);
        public static void DeleteAll() => store = new Store();

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }

    /// <summary>
    /// The device's Java side. Only the ad SDK answers; every other call is logged.
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log($"AndroidJavaClass {className}.{methodName}({string.Join(", ", args)})");
            // A rewarded video: "Object,Method,Argument" names the callback of a watched video.
            if (className == "edu.Ka" && methodName == "showKds" && args.Length > 0 && (args[0] as string) == "video"
                && args.Last() is string callback && callback.Split(',').Length == 3)
            {
                var parts = callback.Split(',');
                var target = GameObject.Find(parts[0]);
                if (target) target.SendMessage(parts[1], parts[2]);
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log($"AndroidJavaClass {className}.{methodName}({string.Join(", ", args)})");
            return default;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }
}
