// Stand-in for Unity's application, device, log and math members (the host, not rebuilt). The paths,
// screen size, platform and isEditor are what the host (the example or a test) sets; the device facts
// are this machine's; the log goes to the console; GUI draws nothing, as there is no renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static readonly object logLock = new object();

        public static string dataPath { get; set; }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static string persistentDataPath { get; set; }

        public static bool isEditor { get; set; }

        /// <summary>
        /// Settable here, like dataPath and persistentDataPath, and nothing reads the real system;
        /// in Unity these are read-only and reported by the running player. The default is
        /// LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; }

        /// <summary>The URL the app was opened with; empty when none.</summary>
        public static string absoluteURL { get; set; } = string.Empty;

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            lock (logLock)
            {
                // Handlers run on whatever thread logged, one at a time under logLock, so a
                // background thread's log reaches them too; Unity raises logMessageReceived only
                // on the main thread.
                Console.WriteLine(type == LogType.Exception ? condition + "\n" + stackTrace : condition);
                var handlers = logMessageReceived;
                if (handlers != null) handlers(condition, stackTrace, type);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message + string.Empty, string.Empty, LogType.Log); }

        public static void LogWarning(object message) { Application.Log(message + string.Empty, string.Empty, LogType.Warning); }

        public static void LogError(object message) { Application.Log(message + string.Empty, string.Empty, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1334;

        public static int height { get; set; } = 750;

        /// <summary>
        /// Mirrors the settable width and height, where Unity's currentResolution is the display's,
        /// which can differ from the window.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }

        public static string deviceModel { get { return ReadOr("/sys/class/dmi/id/product_name", Environment.OSVersion.Platform.ToString()); } }

        public static string deviceUniqueIdentifier { get { return ReadOr("/etc/machine-id", Environment.MachineName); } }

        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }

        /// <summary>In MB, from /proc/meminfo; 0 where there is none.</summary>
        public static int systemMemorySize
        {
            get
            {
                var total = ReadOr("/proc/meminfo", "MemTotal: 0 kB").Split('\n')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return (int)(long.Parse(total[1]) / 1024);
            }
        }

        static string ReadOr(string file, string fallback)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }

    /// <summary>Kept in PlayerPrefs.txt under persistentDataPath, one key and value a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return Prefs.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

        /// <summary>
        /// Only Save writes the file, whereas Unity also saves PlayerPrefs when the application
        /// quits, which nothing here does.
        /// </summary>
        public static void Save() { File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "\t" + p.Value)); }
    }

    public static class Mathf
    {
        public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }

        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class GUI
    {
        public static void Label(Rect position, Texture image) { }

        public static void Label(Rect position, string text) { }

        public static void Box(Rect position, string text) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
