public class XorShiftRandom
{
	private ulong state0;

	private ulong state1;

	public double NextDouble()
	{
		ulong num = state1;
		state0 ^= state0 << 23;
		ulong num2 = state0 ^ state1 ^ (state0 >> 17) ^ (state1 >> 26);
		ulong sum = num2 + state1;
		double result = 4.656612873077393E-10 * (double)(0x7FFFFFFF & sum);
		state0 = num;
		state1 = num2;
		return result;
	}

	public XorShiftRandom()
	{
		state0 = (ulong)System.Guid.NewGuid().GetHashCode();
		state1 = (ulong)System.Guid.NewGuid().GetHashCode();
	}

	public int NextInt(int min, int max)
	{
		int num = max - min;
		return min + (int)(NextDouble() * (double)num);
	}

	public ulong NextULong()
	{
		ulong num = state1;
		state0 ^= state0 << 23;
		ulong num2 = state0 ^ state1 ^ (state0 >> 17) ^ (state1 >> 26);
		ulong sum = num2 + state1;
		state0 = num;
		state1 = num2;
		return sum;
	}
}
