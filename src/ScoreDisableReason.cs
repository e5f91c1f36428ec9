/// <summary>
/// Why scoring is turned off, or None.
/// </summary>
public enum ScoreDisableReason
{
    None,
    Pause,
    Bot,
    Modifier
}
