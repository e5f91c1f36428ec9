// Colours and tweaks of the HUD and the strikeline; colours as hex strings.
public static class cUtilityClass
{
    public static string starProgressColor = "#FFFFFF";

    public static string songProgressColor = "#FFFFFF";

    // The colour profile's fret colours are copied into the fret colours below.
    public static bool useColorProfile;

    public static string greenFretColor = "#00FF00";

    public static string redFretColor = "#FF0000";

    public static string yellowFretColor = "#FFFF00";

    public static string blueFretColor = "#008AFF";

    public static string orangeFretColor = "#FFB300";

    public static string strumColor = "#BB00FF";

    // The hit flames take turns in the fret colours (every 0.7 s), brightened (colorIntensity above 0), darkened
    // (below 0) or black (-1).
    public static bool perFretFlameColors;

    public static float colorIntensity;

    // The strikers are not masked below their rest height.
    public static bool strikelineFPSFix;

    public static float strikelinePistonSpeed = 1f;

    // Half the hit window the visible hit window shows, in seconds.
    public static float judgementHitWindowSize = BasePlayer.HitWindow;
}
