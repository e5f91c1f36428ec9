/*
 * Averages HitTime minus BeatTime over hit beats only, so a positive result means late: hits at
 * +0.02 and +0.04 give 0.03, and no hits gives 0.
 */
using System.Collections.Generic;

public static class BeatTiming
{
    public static double AverageOffset(List<BeatMark> beats)
    {
        double sum = 0d;
        int count = 0;
        foreach (BeatMark beat in beats)
        {
            if (beat.Hit)
            {
                sum += beat.HitTime - beat.BeatTime;
                count++;
            }
        }
        return count > 0 ? sum / count : 0d;
    }
}
