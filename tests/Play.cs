using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh start of the game in this process: its own PlayerPrefs file, the game's static
    /// state as a new process has it, and a new host on the scene.
    /// </summary>
    sealed class Play : IDisposable
    {
        readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        public Host Host { get; private set; }
        public string Output { get; private set; } = string.Empty;

        public Play(string scene = "menu", Action<Play> before = null)
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
            UnityEngine.Random.InitState(7);
            before?.Invoke(this);
            Start(scene);
        }

        /// <summary>
        /// Starts the game again, as a new run of the host reading the same saved data.
        /// </summary>
        public void Start(string scene)
        {
            if (Host != null) PlayerPrefs.Save();
            ReloadStatics();
            Host = new Host(scene);
        }

        /// <summary>
        /// The game's static fields as a new process starts with them, read before any play.
        /// </summary>
        static readonly (FieldInfo field, object value)[] initial = typeof(StaticData).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => (f, f.GetValue(null))).ToArray();

        static void ReloadStatics()
        {
            foreach (var (field, value) in initial) field.SetValue(null, value is Array a ? a.Clone() : value);
        }

        /// <summary>
        /// Runs the commands, one a line, and returns what they print.
        /// </summary>
        public string Do(params string[] commands)
        {
            var text = string.Concat(commands.Select(c => Host.Execute(c)));
            Output += text;
            return text;
        }

        public string Screen() => Do("show");

        /// <summary>
        /// The screen's lines.
        /// </summary>
        public string[] Lines() => Screen().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

        /// <summary>
        /// The line of the screen that starts with the given words.
        /// </summary>
        public string Line(string start) => Lines().FirstOrDefault(l => l.StartsWith(start));

        /// <summary>
        /// What the action writes to standard output (or error), where OpenURL and the log go.
        /// </summary>
        public static string Capture(Action action, bool error = false)
        {
            var old = error ? Console.Error : Console.Out;
            var writer = new StringWriter();
            if (error) Console.SetError(writer); else Console.SetOut(writer);
            try { action(); }
            finally { if (error) Console.SetError(old); else Console.SetOut(old); }
            return writer.ToString();
        }

        public static T Find<T>(string name) where T : Component =>
            Engine.AllObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
            if (File.Exists(prefs)) File.Delete(prefs);
        }
    }
}
