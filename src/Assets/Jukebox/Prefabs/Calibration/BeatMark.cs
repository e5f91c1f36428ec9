// One beat of the calibration click track, and the player's tap on it.
public class BeatMark
{
    // Seconds from the start of the track.
    public double time;

    public bool Hit;

    public double HitTime;

    public double BeatTime
    {
        get { return time; }
        set { time = value; }
    }
}
