// Stand-in for Unity: Application (paths under the checkout's Assets/, Quit), Debug (to standard error), Screen, SystemInfo, LayerMask, SortingLayer.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistent;

        public static string dataPath { get { return Path.Combine(StandIn.projectRoot, "Assets").Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>A writable folder outside the checkout; tests may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistent == null) s_persistent = Path.Combine(Path.GetTempPath(), "GameStandIn", "persistent").Replace('\\', '/');
                Directory.CreateDirectory(s_persistent);
                return s_persistent;
            }
            // Unity's persistentDataPath is read-only; this setter lets tests move the folder.
            set { s_persistent = value; }
        }
        /// <summary>
        /// Unity closes the player here; this only sets a flag and returns.
        /// </summary>
        public static void Quit() { StandIn.quitRequested = true; }
        /// <summary>
        /// Unity hands the link to the system; this only writes it to standard error.
        /// </summary>
        public static void OpenURL(string url) { Console.Error.WriteLine("OpenURL: " + url); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger s_logger = new Logger();
        public static ILogger logger { get { return s_logger; } }

        static void write(string kind, object message)
        {
            if (s_logger.logEnabled) Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { write("", message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { write("Warning: ", message); }
        public static void LogError(object message) { write("Error: ", message); }
        public static void LogException(Exception exception) { write("Exception: ", exception); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only; here tests may set them.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        /// <summary>
        /// The refresh rate is fixed at 60, where Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public static class SystemInfo
    {
        // A stable id for this machine and user, as Unity's is stable per device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var md5 = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return string.Concat(md5.Select(b => b.ToString("x2")));
            }
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the project's own layer (user layers start at 8).
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "MainLight" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }

    public struct SortingLayer
    {
        // The project's sorting layers, bottom to top (ids equal their order here).
        static readonly string[] s_names = { "Default", "System" };
        public int id { get; private set; }
        public static SortingLayer[] layers { get { return s_names.Select((n, i) => new SortingLayer { id = i }).ToArray(); } }
        public static int GetLayerValueFromID(int id) { return id; }
        public static int NameToID(string name) { return Math.Max(0, Array.IndexOf(s_names, name)); }
        public static string IDToName(int id) { return id >= 0 && id < s_names.Length ? s_names[id] : ""; }
    }
}
