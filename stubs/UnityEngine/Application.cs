// Stand-in for UnityEngine.Debug, Application and Screen: logs go to the console and to
// Application.logMessageReceived; OpenURL and Quit are recorded (Quit saves PlayerPrefs, as Unity does). Own code, no Unity source.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { Android }

    public static class Debug
    {
        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it only to link the message to
        /// that object in the Editor console.
        /// </summary>
        static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, context);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, context);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, context);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception, null);
        }

        /// <summary>No renderer: lines are not drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The URLs passed to OpenURL, oldest first. // host hook</summary>
        public static readonly List<string> OpenedUrls = new List<string>(); // host hook

        /// <summary>How often Quit was called. // host hook</summary>
        public static int QuitCount { get; private set; } // host hook

        static Application()
        {
            EngineLoop.OnReset(() =>
            {
                OpenedUrls.Clear();
                QuitCount = 0;
                internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                logMessageReceived = null;
            });
        }

        /// <summary>Settable by the host, which plays the device's network. // host hook</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork; // host hook

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string version
        {
            // A fixed string in this stub; Unity returns the version set in the Player Settings.
            get { return "1.0"; }
        }

        /// <summary>PERSISTENT_DATA_PATH when set, else a folder under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HorseGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitCount++;
            EngineLoop.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string text, LogType type)
        {
            // The stack trace passed is always empty here, unlike Unity, which passes the captured
            // trace when stack trace logging is on for that log type.
            logMessageReceived?.Invoke(text, "", type);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen flag is ignored and width and height change at once; Unity applies a new
        /// resolution only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
