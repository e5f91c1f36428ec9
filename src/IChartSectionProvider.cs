/// <summary>
/// Gives access to a section's chart data and accepts a visible window with fade bounds.
/// </summary>
public interface IChartSectionProvider
{
	ChartData Section { get; }

	void SetVisibleWindow(float start, float end, float fadeStart, float fadeEnd);
}
