/// <summary>
/// One calibration beat: when it was due, whether it was hit, and when.
/// </summary>
public class BeatMark
{
    public double time;

    public bool Hit;

    public double HitTime;

    public double BeatTime
    {
        get { return time; }
        set { time = value; }
    }
}
