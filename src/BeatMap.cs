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
			uint subdivision = current.Denominator / 4u;
			bool isNewSignature = previous == null || (previous != null && (previous.Numerator != current.Numerator || previous.Denominator != current.Denominator));
			if (isNewSignature)
			{
				beatsSinceChange = 0;
				beatInMeasure = 0;
			}
			if ((long)beatInMeasure == (long)((ulong)current.Numerator))
			{
				beatInMeasure = 0;
			}
			if (beatInMeasure == 0 || isNewSignature)
			{
				if (current.Numerator == 1u && beatsSinceChange > 0)
				{
					if (current.Denominator <= 4u || (long)beatsSinceChange % (long)((ulong)subdivision) == 0L)
					{
						this.AddBeat(chart, tick, BeatKind.BEAT_STRONG);
					}
					else
					{
						this.AddBeat(chart, tick, BeatKind.BEAT_WEAK);
					}
				}
				else
				{
					if (previous != null && previous.Denominator > 4u)
					{
						this.BeatTypes[this.BeatTypes.Count - 1] = BeatKind.BEAT_WEAK;
					}
					this.AddBeat(chart, tick, BeatKind.MEASURE);
				}
			}
			else if (current.Denominator <= 4u || (long)beatInMeasure % (long)((ulong)subdivision) == 0L)
			{
				this.AddBeat(chart, tick, BeatKind.BEAT_STRONG);
			}
			else
			{
				this.AddBeat(chart, tick, BeatKind.BEAT_WEAK);
			}
			beatInMeasure++;
			beatsSinceChange++;
			tick += (uint)(chart.ResolutionInt * 4f / (float)current.Denominator);
			previous = current;
		}
		this.lastMeasureIndex = this.MeasureTimes.Count - 1;
	}
	public BeatMap()
	{
		this.BeatTimes = new List<float>();
		this.MeasureTimes = new List<float>();
		this.BeatTypes = new List<BeatKind>();
	}
	public int BeatCount
	{
		get
		{
			return this.BeatTimes.Count;
		}
	}
	public void AdvanceTo(double time)
	{
		while (this.MeasureCursor <= this.lastMeasureIndex && time > (double)this.MeasureTimes[this.MeasureCursor])
		{
			this.MeasureCursor++;
		}
	}
	public int MeasureCursor { get; private set; }
	public int Length
	{
		get
		{
			return this.BeatTimes.Count;
		}
	}
	public int EntryCount
	{
		get
		{
			return this.BeatTimes.Count;
		}
	}
	private void AddBeat(Chart chart, uint tick, BeatKind kind)
	{
		this.BeatTimes.Add(chart.GetTimeAtTick(tick));
		this.BeatTypes.Add(kind);
		if (kind == BeatKind.MEASURE)
		{
			this.MeasureTimes.Add(this.BeatTimes.Last<float>());
		}
	}
	public int BeatTotal
	{
		get
		{
			return this.BeatTimes.Count;
		}
	}
	public int GetMeasureIndex(Note note)
	{
		int index = this.MeasureCursor;
		while (index < this.MeasureTimes.Count && (double)note.Time >= (double)this.MeasureTimes[index])
		{
			index++;
		}
		return index;
	}
}
