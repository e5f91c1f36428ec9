/*
 * Inflates a raw deflate byte array fully into memory and returns the decompressed bytes as a new
 * array.
 */
using System.IO;
using System.IO.Compression;

public static class DeflateHelper
{
	public static byte[] Decompress(byte[] data)
	{
		MemoryStream input = new MemoryStream(data);
		MemoryStream output = new MemoryStream();
		using (DeflateStream deflateStream = new DeflateStream(input, CompressionMode.Decompress))
		{
			deflateStream.CopyTo(output);
		}
		return output.ToArray();
	}
}
