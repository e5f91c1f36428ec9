// Why the song's score is not saved.
public enum ScoreDisableReason
{
    None,
    Pause,
    Bot,
    Modifier
}
