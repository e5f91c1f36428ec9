/*
 * Holds a vocal phrase's time and tick span together with its syllables.
 */
using System.Collections.Generic;

public class VocalPhrase
{
	public double StartTime;

	public double EndTime;

	public double Length;

	public uint StartTick;

	public uint EndTick;

	public List<LyricSyllable> Syllables = new List<LyricSyllable>();
}
