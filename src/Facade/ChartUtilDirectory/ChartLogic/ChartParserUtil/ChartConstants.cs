public static class ChartConstants
{
	// The standard .chart resolution, in ticks per beat, that tick paddings are given in.
	public const float ResolutionDivisor = 192f;
}
