// A highway part whose visible window TrackFadeManager sets: Section is the group it belongs to.
public interface IChartSectionProvider
{
	ChartData Section { get; }

	// TrackFadeManager's names for the group and the window.
	ChartData ChartData => Section;

	void SetVisibleWindow(float start, float end, float fadeStart, float fadeEnd);

	void ApplyFade(float near, float far, float fadeDistance, float closeDistance) => SetVisibleWindow(near, far, fadeDistance, closeDistance);
}
