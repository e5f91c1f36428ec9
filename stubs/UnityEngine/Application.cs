// Stand-in for UnityEngine.Application: the data folder is named by the PROGRAM_DATA environment variable (default ./data), with a cache folder in it.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The game never runs inside the Unity editor here.
        public static bool isEditor
        {
            get { return false; }
        }

        // The stand-in runs as a desktop player.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // A "cache" folder in the data folder.
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
