// Stands in for Unity's UnityEngine.Application, Screen, Handheld and SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string sPersistentDataPath;

        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// The folder from the UNITY_PERSISTENT_DATA_PATH environment variable, by default
        /// ~/.local/share/playlink-app; created on first use.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "playlink-app");
                    Directory.CreateDirectory(path);
                    sPersistentDataPath = path;
                }
                return sPersistentDataPath;
            }
        }

        public static event Action lowMemory;

        /// <summary>Asks the frame loop to end; the host stops after the current frame.</summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        /// <summary>
        /// Does nothing here; in Unity it sets which stack traces are logged for messages of that
        /// log type.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }

        internal static void Reset()
        {
            sPersistentDataPath = null;
            lowMemory = null;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; }

        internal static void Reset()
        {
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = false;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
            sleepTimeout = 0;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static class Handheld
    {
        /// <summary>There is no screen to play on: the movie ends at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }

        /// <summary>
        /// Does nothing here; on a phone Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always false here; Unity reports whether the device can vibrate.
        /// </summary>
        public static bool supportsVibration { get { return false; } }
    }
}
