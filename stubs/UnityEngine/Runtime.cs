// Stand-ins for UnityEngine's Time, Input, Application, PlayerPrefs, Debug and Screen: only what
// the scripts call, plus the setters the start needs to host them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Space, P, LeftArrow, RightArrow, Alpha1, Alpha2, Alpha3 }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();

        static string Name(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Space: return "space";
                case KeyCode.P: return "p";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.Alpha1: return "1";
                case KeyCode.Alpha2: return "2";
                case KeyCode.Alpha3: return "3";
                default: return "";
            }
        }

        /// <summary>For the host: presses (true) or releases (false) a key before the next frame.</summary>
        public static void SetKey(string name, bool pressed)
        {
            if (pressed && held.Add(name))
                down.Add(name);
            else if (!pressed && held.Remove(name))
                up.Add(name);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
        }

        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyUp(string name) { return up.Contains(name); }
        public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
        public static bool GetKeyUp(KeyCode key) { return GetKeyUp(Name(key)); }

        /// <summary>"Horizontal" is the right arrow less the left one.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName != "Horizontal")
                return 0f;
            return (GetKey("right") ? 1f : 0f) - (GetKey("left") ? 1f : 0f);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    /// <summary>One scene, built by the start, stands for every level; loading only renames it.</summary>
    public static class Application
    {
        public static string loadedLevelName { get; set; } = "";

        public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }

        public static float GetStreamProgressForLevel(string levelName) { return 1f; }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            loadedLevelName = levelName;
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        /// <summary>There is no browser here: the script is printed.</summary>
        public static void ExternalEval(string script)
        {
            Console.WriteLine("browser: " + script);
        }
    }

    /// <summary>Kept in a text file of "key=value" lines: playerprefs.txt in the working directory, or
    /// the file that PLAYERPREFS_FILE names. Read on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
                                values[line.Substring(0, eq)] = v;
                        }
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in Values)
                lines.Add(kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>For the host and tests: forget what was read, so the file is read again.</summary>
        public static void Reload() { values = null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }

        /// <summary>Logged with its stack and counted; the frame goes on.</summary>
        public static void LogException(Exception exception)
        {
            Engine.ExceptionCount++;
            Console.Error.WriteLine("exception: " + exception);
        }
    }

    public static class Screen
    {
        public static int width { get { return 760; } }
        public static int height { get { return 570; } }
    }
}
