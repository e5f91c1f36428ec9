public interface IChartSectionProvider
{
	ChartData Section { get; }

	ChartData ChartData => Section;

	void SetVisibleWindow(float start, float end, float fadeStart, float fadeEnd);

	void ApplyFade(float near, float far, float fadeDistance, float closeDistance) => SetVisibleWindow(near, far, fadeDistance, closeDistance);
}
