/*
 * Unit tests pin the byte-level behaviour of the packed-data helpers: raw Deflate inflation,
 * little-endian reads with and without a moving offset, hex output, header validation, and the
 * field order of a song metadata record. Each test builds its input by hand, so the byte layouts
 * here document the formats the helpers expect.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

public class PackedDataTests
{
    [Fact]
    public void DeflateHelperInflatesRawDeflate()
    {
        // The 500 repeated characters make the input compressible enough to produce a real
        // compressed block.
        byte[] original = Encoding.ASCII.GetBytes("[Song]\n{\n  Resolution = 192\n}\n" + new string('x', 500));
        MemoryStream packed = new MemoryStream();
        // Disposing the DeflateStream flushes the final block before ToArray; MemoryStream.ToArray
        // still works after the stream is closed.
        using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress))
        {
            deflate.Write(original, 0, original.Length);
        }

        Assert.Equal(original, DeflateHelper.Decompress(packed.ToArray()));
    }

    [Fact]
    public void ByteArrayExtensionsReadLittleEndianAndCopy()
    {
        byte[] data = { 0x78, 0x56, 0x34, 0x12, 0xFF, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0xAA, 0xBB, 0x10, 0x00, 0x20, 0x00 };

        Assert.Equal(0x12345678u, data.ReadUInt32(0));
        Assert.Equal(-1, data.ReadSByte(4));
        // Bytes 5 through 12 (01 to 08), read little-endian, give 0x0807060504030201.
        Assert.Equal(0x0807060504030201L, data.ReadInt64(5));

        int offset = 0;
        Assert.Equal(0x12345678, data.ReadInt32(ref offset));
        Assert.Equal(-1, data.ReadSByte(ref offset));
        Assert.Equal(0x0807060504030201L, data.ReadInt64(ref offset));
        Assert.Equal(0xAA, data.ReadByte(ref offset));
        // Each ref read advances by its width: 4 + 1 + 8 + 1 = 14.
        Assert.Equal(14, offset);

        byte[] block = new byte[1];
        data.CopyBlockAdvance(ref offset, block, 1);
        Assert.Equal(new byte[] { 0xBB }, block);
        short[] shorts = new short[2];
        data.CopyArrayAdvance(ref offset, shorts, 2);
        Assert.Equal(new short[] { 0x10, 0x20 }, shorts);
        // Offset 14 plus one block byte plus two 2-byte shorts ends exactly at 19, the array
        // length.
        Assert.Equal(data.Length, offset);
        // A zero-length copy at the very end must neither throw nor move the offset.
        data.CopyBlockAdvance(ref offset, new byte[0], 0);
        Assert.Equal(data.Length, offset);
    }

    [Fact]
    public void HashHexWritesUppercasePairs()
    {
        // Each byte becomes two uppercase digits, with a leading zero kept, as for 0x0A.
        Assert.Equal("00FF0A", HashHex.ToHexString(new byte[] { 0x00, 0xFF, 0x0A }));
    }

    [Fact]
    public void HeaderReaderAcceptsOnlyVersionZeroPsHeaders()
    {
        // Layout: signature 'P','S', two version bytes, then depth, channels and color mode, with
        // one trailing byte.
        HeaderReader.Header header = HeaderReader.Parse(new byte[] { (byte)'P', (byte)'S', 0, 0, 16, 3, 2, 0 });
        Assert.True(header.IsValid);
        Assert.Equal(16, header.Depth);
        Assert.Equal(3, header.Channels);
        Assert.Equal(2, header.ColorMode);

        Assert.False(HeaderReader.Parse(new byte[] { (byte)'P', (byte)'S', 0, 1, 16, 3, 2, 0 }).IsValid);
        Assert.False(HeaderReader.Parse(new byte[] { (byte)'P', (byte)'X', 0, 0, 16, 3, 2, 0 }).IsValid);
        // Seven bytes are rejected, so a valid header needs all eight.
        Assert.False(HeaderReader.Parse(new byte[] { (byte)'P', (byte)'S', 0, 0, 16, 3, 2 }).IsValid);
    }

    /// <summary>
    /// Writes a 4-byte little-endian length and then raw ASCII, not BinaryWriter's own string
    /// format.
    /// </summary>
    private static void WriteString(BinaryWriter writer, string text)
    {
        writer.Write(text.Length);
        writer.Write(Encoding.ASCII.GetBytes(text));
    }

    [Fact]
    public void EntryRecordReadsThePackedSongMetadataBlock()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // Two filler bytes that Read must skip, since it starts at offset 2.
        writer.Write(new byte[] { 9, 9 });
        foreach (string text in new[] { "Song", "Artist", "Album", "Rock", "2005", "Charter", "Playlist", "" })
        {
            WriteString(writer, text);
        }
        // Twelve signed bytes: 1 to 11, then -1, so the first and last fields can be told apart.
        for (int i = 1; i <= 12; i++)
        {
            writer.Write((sbyte)(i == 12 ? -1 : i));
        }
        writer.Write(42);
        WriteString(writer, new string('c', 100));
        writer.Write(512);
        writer.Write(256);
        writer.Write(-150);
        byte[] key = new byte[16];
        key[15] = 7;
        writer.Write(key);
        byte[] data = stream.ToArray();

        EntryRecord record = new EntryRecord();
        int offset = 2;
        record.Read(data, ref offset);

        Assert.Equal(data.Length, offset);
        Assert.Equal("Song", record.Title);
        Assert.Equal("Artist", record.Artist);
        Assert.Equal("Charter", record.Charter);
        Assert.Equal("Playlist", record.Playlist);
        Assert.Equal("", record.Notes);
        Assert.Equal(1, record.GuitarIntensity);
        Assert.Equal(-1, record.Code12);
        Assert.Equal(42, record.SongLength);
        Assert.Equal(new string('c', 100), record.Comment);
        Assert.Equal(512, record.Width);
        Assert.Equal(256, record.Height);
        Assert.Equal(-150, record.Checksum);
        Assert.Equal(key, record.Key);
        ChartSettings settings = new ChartSettings { EndEvents = false };
        settings.LoadEncoded(record);
        Assert.Equal(0d, settings.SongEndTime);
        // LoadEncoded sets EndEvents back to true even though it started false.
        Assert.True(settings.EndEvents);
    }

    [Fact]
    public void EntryRecordRejectsAStringLongerThanTheData()
    {
        byte[] data = new byte[8];
        // A 1000-byte length prefix with only four bytes after it must throw rather than read past
        // the end.
        BitConverter.GetBytes(1000).CopyTo(data, 0);
        int offset = 0;

        Assert.Throws<InvalidDataException>(() => new EntryRecord().Read(data, ref offset));
    }
}
