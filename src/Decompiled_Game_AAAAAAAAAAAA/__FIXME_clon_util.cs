using System.IO;
using UnityEngine;

public static class __FIXME_clon_util
{
    // The sound folder: the sound effects, and FreestyleDrums/<drum>/ with the freestyle drum samples.
    public static string ʴʶʾʵʻʺʻˀˁˁʷ()
    {
        return Path.Combine(Application.persistentDataPath, "Sounds");
    }
}
