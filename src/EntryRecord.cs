using System.IO;
using System.Text;

public class EntryRecord
{
	public string Title;

	public string Author;

	public string Description;

	public string Category;

	public string Label;

	public string Tag;

	public string Path;

	public string Notes;

	public sbyte Code1;

	public sbyte Code2;

	public sbyte Code3;

	public sbyte Code4;

	public sbyte Code5;

	public sbyte Code6;

	public sbyte Code7;

	public sbyte Code8;

	public sbyte Code9;

	public sbyte Code10;

	public sbyte Code11;

	public sbyte Code12;

	public int Count;

	public string Comment;

	public int Width;

	public int Height;

	public int Checksum;

	public byte[] Key;

	private static byte[] stringBuffer = new byte[64];

	public void Read(byte[] data, ref int offset)
	{
		Title = ReadString(data, ref offset);
		Author = ReadString(data, ref offset);
		Description = ReadString(data, ref offset);
		Category = ReadString(data, ref offset);
		Label = ReadString(data, ref offset);
		Tag = ReadString(data, ref offset);
		Path = ReadString(data, ref offset);
		Notes = ReadString(data, ref offset);
		Code1 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code2 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code3 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code4 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code5 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code6 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code7 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code8 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code9 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code10 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code11 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Code12 = ByteArrayExtensions.ReadSByte(data, ref offset);
		Count = ByteArrayExtensions.ReadInt32(data, ref offset);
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
		if (length < 0 || offset < 0 || offset > data.Length || length > data.Length - offset)
		{
			throw new InvalidDataException("String length out of range.");
		}
		if (length > stringBuffer.Length)
		{
			stringBuffer = new byte[length];
		}
		ByteArrayExtensions.CopyBlockAdvance(data, ref offset, stringBuffer, (uint)length);
		return Encoding.ASCII.GetString(stringBuffer, 0, length);
	}
}
