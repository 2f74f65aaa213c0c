// Part of the stand-in for the Unity engine: the application, as the Android player shows it.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Always Android, unlike Unity, which reports the platform it is running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath { get { return Directory.CreateDirectory(StandIn.DataPath).FullName; } }
        public static string dataPath { get { return StandIn.ResourcesPath; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void Quit()
        {
            // The program keeps running after the quit messages, where Unity would shut the player
            // down.
            if (StandIn.HasQuit) return;
            StandIn.HasQuit = true;
            Engine.Broadcast("OnApplicationQuit", false);
            quitting?.Invoke();
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null || reporting) return;
            reporting = true;
            try { handlers(condition, stackTrace, type); } catch (Exception e) { Console.Error.WriteLine(e); }
            finally { reporting = false; }
        }
        [ThreadStatic] static bool reporting;
    }
}
