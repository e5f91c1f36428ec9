/*
 * Reads a whole file into memory; I/O errors propagate to the caller.
 */
using System.IO;

public static class ChartFile
{
	public static byte[] ReadBytes(string path)
	{
		return File.ReadAllBytes(path);
	}
}
