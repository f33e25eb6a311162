// Stand-in for the game engine's application, device and time classes (Application, Screen, Input,
// Gyroscope, Time, QualitySettings, Handheld, Debug). The device's values come from Host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese,
        English,
        Japanese,
        Korean,
        ChineseSimplified,
        ChineseTraditional,
        Unknown,
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get { return Host.SystemLanguage; } }

        /// <summary>The save folder: the setting GAME_PERSISTENT_DATA_PATH, else a folder in the home.</summary>
        public static string persistentDataPath { get { return Folder("GAME_PERSISTENT_DATA_PATH", "data"); } }

        /// <summary>The cache folder: the setting GAME_TEMPORARY_CACHE_PATH, else a folder in the home.</summary>
        public static string temporaryCachePath { get { return Folder("GAME_TEMPORARY_CACHE_PATH", "cache"); } }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        private static string Folder(string setting, string name)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tilt-maze", name);
            }
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { Host.QuitRequested = true; }

        /// <summary>
        /// Prints the URL where the engine opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
    }

    public class Gyroscope
    {
        private bool m_Enabled;

        // Stays off on a device that has no gyroscope.
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value && Host.HasGyro; } }

        public Quaternion attitude { get { return Host.GyroAttitude; } }
    }

    public static class Input
    {
        public static Gyroscope gyro { get; internal set; } = new Gyroscope();

        public static Vector3 acceleration { get { return Host.Acceleration; } }

        public static bool GetKeyDown(KeyCode key) { return Host.s_Keys.Contains(key); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Not smoothed here: the engine averages recent frames, this gives the last deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Empty here; the engine vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled) Console.WriteLine(message);
        }
    }
}
