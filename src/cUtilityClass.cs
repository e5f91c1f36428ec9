/// <summary>
/// Global mutable display and gameplay values in static fields: hex color strings for the progress
/// bars, frets and strum, flame and strikeline options, and a judgement window that starts at
/// BasePlayer.HitWindow.
/// </summary>
public static class cUtilityClass
{
    public static string starProgressColor = "#FFFFFF";

    public static string songProgressColor = "#FFFFFF";

    public static bool useColorProfile;

    public static string greenFretColor = "#00FF00";

    public static string redFretColor = "#FF0000";

    public static string yellowFretColor = "#FFFF00";

    public static string blueFretColor = "#008AFF";

    public static string orangeFretColor = "#FFB300";

    public static string strumColor = "#BB00FF";

    public static bool perFretFlameColors;

    public static float colorIntensity;

    public static bool strikelineFPSFix;

    public static float strikelinePistonSpeed = 1f;

    public static float judgementHitWindowSize = BasePlayer.HitWindow;
}
