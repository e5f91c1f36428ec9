// The modifier a player's highway sidebars are coloured for.
public enum ColorMode
{
    DrunkMode,
    PrecisionMode
}
