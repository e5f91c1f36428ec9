/// <summary>
/// Reference resolution that tick thresholds are scaled against.
/// </summary>
public static class ChartConstants
{
	public const float ResolutionDivisor = 192f;
}
