using System.IO;
using System.IO.Compression;

public static class DeflateHelper
{
	public static byte[] Decompress(byte[] data)
	{
		MemoryStream memoryStream = new MemoryStream(data);
		MemoryStream memoryStream2 = new MemoryStream();
		using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
		{
			deflateStream.CopyTo(memoryStream2);
		}
		return memoryStream2.ToArray();
	}
}
