/// <summary>
/// Three options naming which chart data a caller refers to.
/// </summary>
public enum ChartData
{
	All,
	Highway,
	Notes
}
