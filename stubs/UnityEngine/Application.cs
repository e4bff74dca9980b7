// Stands in for UnityEngine.Application: a desktop player that never reaches the network, data under GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        // The folder named by GAME_DATA_DIR, else data/ under the working folder; created on use.
        public static string persistentDataPath
        {
            get
            {
                string lPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(lPath))
                    lPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(lPath);
                return lPath;
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed here, whereas Unity returns the product name set in the player settings.
        /// </summary>
        public static string productName { get { return "Game"; } }
        public static string version { get { return "1.0"; } }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.SendApplicationQuit();
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL, whereas Unity hands it to the operating system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }
}
