// The group of highway parts that a track fade goes to.
public enum ChartData
{
	All,
	Highway,
	Notes
}
