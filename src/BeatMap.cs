/*
 * Steps through a chart's ticks one beat at a time and records each beat's time and kind, plus the
 * start time of each measure, using the time signature the chart reports at each tick. Build must
 * run first, because AdvanceTo and GetMeasureIndex read MeasureTimes and the cached last index.
 */
using System.Collections.Generic;
using System.Linq;
public class BeatMap
{
	public List<float> BeatTimes;
	public List<BeatKind> BeatTypes;
	public List<float> MeasureTimes;
	private int lastMeasureIndex;
	public void Build(Chart chart)
	{
		uint tick = 0u;
		uint lastTick = chart.GetLastTick();
		RhythmEvent previous = null;
		RhythmEvent current = chart.GetTimeSignatureAt(tick);
		int beatInMeasure = 0;
		int beatsSinceChange = 0;
		while (tick <= lastTick)
		{
			current = chart.GetTimeSignatureAt(tick);
			// For x/8 this is 2, so beats 0, 2 and 4 of 6/8 are strong; the Denominator <= 4
			// checks come first, so a zero here never reaches the modulo.
			uint subdivision = current.Denominator / 4u;
			bool isNewSignature = previous == null || (previous != null && (previous.Numerator != current.Numerator || previous.Denominator != current.Denominator));
			if (isNewSignature)
			{
				beatsSinceChange = 0;
				beatInMeasure = 0;
			}
			if (beatInMeasure == current.Numerator)
			{
				beatInMeasure = 0;
			}
			if (beatInMeasure == 0 || isNewSignature)
			{
				// In a one-beat signature, only the first beat is a measure, and later beats
				// alternate strong and weak.
				if (current.Numerator == 1u && beatsSinceChange > 0)
				{
					if (current.Denominator <= 4u || beatsSinceChange % subdivision == 0L)
					{
						AddBeat(chart, tick, BeatKind.BEAT_STRONG);
					}
					else
					{
						AddBeat(chart, tick, BeatKind.BEAT_WEAK);
					}
				}
				else
				{
					// On entering a new measure after a signature with denominator above 4, the
					// beat just added is turned back to weak.
					if (previous != null && previous.Denominator > 4u)
					{
						BeatTypes[BeatTypes.Count - 1] = BeatKind.BEAT_WEAK;
					}
					AddBeat(chart, tick, BeatKind.MEASURE);
				}
			}
			else if (current.Denominator <= 4u || beatInMeasure % subdivision == 0L)
			{
				AddBeat(chart, tick, BeatKind.BEAT_STRONG);
			}
			else
			{
				AddBeat(chart, tick, BeatKind.BEAT_WEAK);
			}
			beatInMeasure++;
			beatsSinceChange++;
			// One beat in ticks: a resolution of 192 in x/8 gives 192 * 4 / 8 = 96.
			tick += (uint)(chart.ResolutionInt * 4f / current.Denominator);
			previous = current;
		}
		lastMeasureIndex = MeasureTimes.Count - 1;
	}
	public BeatMap()
	{
		BeatTimes = new List<float>();
		MeasureTimes = new List<float>();
		BeatTypes = new List<BeatKind>();
	}
	public int BeatCount
	{
		get
		{
			return BeatTimes.Count;
		}
	}
	public void AdvanceTo(double time)
	{
		while (MeasureCursor <= lastMeasureIndex && time > MeasureTimes[MeasureCursor])
		{
			MeasureCursor++;
		}
	}
	public int MeasureCursor { get; private set; }
	private void AddBeat(Chart chart, uint tick, BeatKind kind)
	{
		BeatTimes.Add(chart.GetTimeAtTick(tick));
		BeatTypes.Add(kind);
		if (kind == BeatKind.MEASURE)
		{
			MeasureTimes.Add(BeatTimes.Last());
		}
	}
	public int GetMeasureIndex(Note note)
	{
		int index = MeasureCursor;
		// Starting from the cursor, skips every measure that starts at or before the note, so the
		// result can equal Count.
		while (index < MeasureTimes.Count && note.Time >= MeasureTimes[index])
		{
			index++;
		}
		return index;
	}
}
