/// <summary>
/// Two 64-bit states are advanced by shifts and xors on each call, and NextDouble and NextULong
/// step them in the same way. NextDouble keeps only the low 31 bits of the sum and scales them by a
/// constant. The seeds come from the hash codes of two new GUIDs, so each instance starts
/// differently. NextInt adds the scaled value times max - min to min.
/// </summary>
public class XorShiftRandom
{
	private ulong state0;

	private ulong state1;

	public double NextDouble()
	{
		ulong oldState1 = state1;
		state0 ^= state0 << 23;
		ulong newState1 = state0 ^ state1 ^ (state0 >> 17) ^ (state1 >> 26);
		ulong sum = newState1 + state1;
		double result = 4.656612873077393E-10 * (0x7FFFFFFF & sum);
		state0 = oldState1;
		state1 = newState1;
		return result;
	}

	public XorShiftRandom()
	{
		state0 = (ulong)System.Guid.NewGuid().GetHashCode();
		state1 = (ulong)System.Guid.NewGuid().GetHashCode();
	}

	public int NextInt(int min, int max)
	{
		int range = max - min;
		return min + (int)(NextDouble() * range);
	}

	public ulong NextULong()
	{
		ulong oldState1 = state1;
		state0 ^= state0 << 23;
		ulong newState1 = state0 ^ state1 ^ (state0 >> 17) ^ (state1 >> 26);
		ulong sum = newState1 + state1;
		state0 = oldState1;
		state1 = newState1;
		return sum;
	}
}
