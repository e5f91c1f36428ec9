/// <summary>
/// Enumeration with two values: DrunkMode (0), then PrecisionMode (1).
/// </summary>
public enum ColorMode
{
    DrunkMode,
    PrecisionMode
}
