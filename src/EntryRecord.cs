/*
 * Parses one record from a byte array by reading its fields in a fixed order and advancing a
 * caller-held offset: eight length-prefixed ASCII strings, twelve signed bytes, a 32-bit integer,
 * another string, three more integers and a 16-byte key. String reads go through a scratch buffer
 * shared by every instance.
 */
using System.IO;
using System.Text;

public class EntryRecord
{
	public string Title;

	public string Artist;

	public string Album;

	public string Genre;

	public string Year;

	public string Charter;

	public string Playlist;

	public string Notes;

	public sbyte GuitarIntensity;

	public sbyte BassIntensity;

	public sbyte RhythmIntensity;

	public sbyte GuitarCoopIntensity;

	public sbyte KeysIntensity;

	public sbyte DrumsIntensity;

	public sbyte ProDrumsIntensity;

	public sbyte GHLGuitarIntensity;

	public sbyte GHLBassIntensity;

	public sbyte GHLRhythmIntensity;

	public sbyte GHLGuitarCoopIntensity;

	public sbyte Code12;

	public int SongLength;

	public string Comment;

	public int Width;

	public int Height;

	public int Checksum;

	public byte[] Key;

	/// <summary>
	/// Starts at 64 bytes and is replaced by a larger array only when a string exceeds it; it never
	/// shrinks.
	/// </summary>
	private static byte[] stringBuffer = new byte[64];

	/// <summary>
	/// Each read advances offset, so the field order here is the record layout; on return offset
	/// sits just past the key, ready for the next record.
	/// </summary>
	public void Read(byte[] data, ref int offset)
	{
		Title = ReadString(data, ref offset);
		Artist = ReadString(data, ref offset);
		Album = ReadString(data, ref offset);
		Genre = ReadString(data, ref offset);
		Year = ReadString(data, ref offset);
		Charter = ReadString(data, ref offset);
		Playlist = ReadString(data, ref offset);
		Notes = ReadString(data, ref offset);
		GuitarIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		BassIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		RhythmIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		GuitarCoopIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		KeysIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		DrumsIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		ProDrumsIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		GHLGuitarIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		GHLBassIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		GHLRhythmIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		GHLGuitarCoopIntensity = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code12 = ByteArrayExtensions.ReadSByte(data, ref offset);
		SongLength = ByteArrayExtensions.ReadInt32(data, ref offset);
		Comment = ReadString(data, ref offset);
		Width = ByteArrayExtensions.ReadInt32(data, ref offset);
		Height = ByteArrayExtensions.ReadInt32(data, ref offset);
		Checksum = ByteArrayExtensions.ReadInt32(data, ref offset);
		Key = new byte[16];
		ByteArrayExtensions.CopyBlockAdvance(data, ref offset, Key, 16u);
	}

	private static string ReadString(byte[] data, ref int offset)
	{
		int length = ByteArrayExtensions.ReadInt32(data, ref offset);
		// Rejects a negative length or one running past the array end, e.g. 100 bytes with offset
		// 90 allows at most 10.
		if (length < 0 || offset < 0 || offset > data.Length || length > data.Length - offset)
		{
			throw new InvalidDataException("String length out of range.");
		}
		if (length > stringBuffer.Length)
		{
			stringBuffer = new byte[length];
		}
		ByteArrayExtensions.CopyBlockAdvance(data, ref offset, stringBuffer, (uint)length);
		// Only the first length bytes are decoded, since the buffer may still hold bytes from an
		// earlier longer string.
		return Encoding.ASCII.GetString(stringBuffer, 0, length);
	}
}
