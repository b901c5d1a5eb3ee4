// Stand-in for UnityEngine's services (Unity is not here): Debug (prints to the console), Application, SystemInfo,
// Screen (a fixed size), Input (no device: nothing is touched; the start and the tests tap with the mouse) and their enums, RectTransformUtility.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        // A release player, not a development build.
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public static class Application
    {
        // A desktop run: the code takes its plain paths (neither the Android nor the iPhone nor the macOS ones).
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0.0"; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets"); } }

        // UNITY_PERSISTENT_DATA_PATH when set, else ~/.local/share/poker-client; read on each use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "poker-client");
                }
                return path;
            }
        }

        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        // No browser here: the address is printed and kept (the last one opened).
        public static string openedURL { get; private set; }
        public static void OpenURL(string url) { openedURL = url; Console.Out.WriteLine("OpenURL: " + url); }

        public static void Quit() { Engine.RequestQuit(); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 pointer = Vector3.zero;
        static long downFrame = -1, upFrame = -1;

        /// <summary>There is no device: the start and the tests tap. The left button goes down at this screen point in
        /// the next frame and up in the one after.</summary>
        public static void Tap(Vector3 position)
        {
            pointer = position;
            downFrame = Engine.frame + 1;
            upFrame = Engine.frame + 2;
        }

        internal static void Clear() => downFrame = upFrame = -1;

        public static Vector3 mousePosition { get { return pointer; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.frame == downFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.frame == upFrame; }
    }

    public static class RectTransformUtility
    {
        // Screen and world are one space here (see Camera.ScreenToWorldPoint).
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
    }
}
