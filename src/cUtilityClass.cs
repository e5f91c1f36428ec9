// Colours and tweaks of the HUD, as hex strings.
public static class cUtilityClass
{
    public static string starProgressColor = "#FFFFFF";

    public static string songProgressColor = "#FFFFFF";
}
