// Stand-in for Unity's UnityEngine.Application: the data folder is the player's --data folder;
// OpenURL prints the address; Quit ends the player's run.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.DataPath);
                return Host.DataPath;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[url] " + url);
        }

        public static void Quit()
        {
            Console.Out.WriteLine("[quit]");
            Host.QuitRequested = true;
        }
    }
}
