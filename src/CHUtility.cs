/*
 * Builds the sounds folder path under Unity's persistent data path and turns a hex color string
 * into a Unity color with the given alpha.
 */
using System.IO;
using UnityEngine;

public static class CHUtility
{
    public static string GetSoundsFolder()
    {
        return Path.Combine(Application.persistentDataPath, "Sounds");
    }

    public static Color HexColorToColor(string hex, float alpha)
    {
        StrikeCore.HexColor color = StrikeCore.HexColor.FromHexString(hex);
        return new Color((float)color.Red, (float)color.Green, (float)color.Blue, alpha);
    }
}
