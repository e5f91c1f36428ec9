/// <summary>
/// Kinds of beat: strong, weak, or a measure line.
/// </summary>
public enum BeatKind
{
	BEAT_STRONG,
	BEAT_WEAK,
	MEASURE
}
