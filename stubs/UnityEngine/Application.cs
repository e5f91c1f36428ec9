// Stand-in for UnityEngine.Application: the data folder is named by the PROGRAM_DATA environment variable (default ./data).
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
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
