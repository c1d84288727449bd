// Stand-in for UnityEngine.Application: fixed product facts and data folders under the folder named by the
// UNITY_DATA_PATH environment variable (default: a folder in the system temp folder). Quit only records the request.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static event Action quitting;

        internal static bool quitRequested;

        public static bool runInBackground { get; set; }

        /// <summary>
        /// Unlike Unity, which reads the version, product name and company name from the project's
        /// player settings, these three values are fixed here.
        /// </summary>
        public static string version => "1.0";

        public static string productName => "CardGame";

        public static string companyName => "CardGameCompany";

        /// <summary>
        /// Always English in this stub, unlike Unity, which reports the language of the operating
        /// system.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static string dataPath => Folder("Data");

        public static string persistentDataPath => Folder("persistent");

        private static string Folder(string name)
        {
            string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "unity-stand-in");
            }
            string path = Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit()
        {
            if (quitRequested)
            {
                return;
            }
            quitRequested = true;
            EngineLoop.SendToAll("OnApplicationQuit");
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        internal static void Reset()
        {
            quitRequested = false;
            runInBackground = false;
            quitting = null;
        }
    }
}
