/// <summary>
/// A pair of stem indices; Empty sets both ends to -1.
/// </summary>
public struct StemRange
{
    public int FirstStem;

    public int LastStem;

    public static StemRange Empty
    {
        get { return new StemRange { FirstStem = -1, LastStem = -1 }; }
    }
}
