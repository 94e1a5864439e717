// Stand-in for Unity's UnityEngine.Application and its enums (engine not available here).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Portuguese = 28, Unknown = 42 }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH, else ".data/" under the current folder (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                var path = Path.GetFullPath(string.IsNullOrEmpty(env) ? ".data" : env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        /// <summary>
        /// This is fixed to Android on any host, while Unity reports the platform actually running.
        /// isEditor, isMobilePlatform, version, systemLanguage and installMode below are fixed the
        /// same way.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.pelnerix.dofuspets"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Pelnerix"; } }
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }

        public static NetworkReachability internetReachability
        {
            get { return Engine.NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// This only prints the address to the host's output, where Unity opens it in the browser
        /// or a matching app.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("[url] " + url); }

        /// <summary>The host ends after the current command.</summary>
        public static void Quit() { Engine.RequestQuit(); }
        /// <summary>
        /// The exit code is ignored here, while Unity hands it to the operating system as the
        /// process's exit status on desktop players.
        /// </summary>
        public static void Quit(int exitCode) { Engine.RequestQuit(); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1080 by 1920 pixels, where Unity reports the real screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        /// <summary>Made once and kept in the persistent data folder, so it is stable per player.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device_id");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }

        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceModel { get { return "StandIn Phone"; } }
        public static string deviceName { get { return "StandIn Phone"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static bool supportsGyroscope { get { return true; } }
        public static bool supportsAccelerometer { get { return true; } }
    }
}
