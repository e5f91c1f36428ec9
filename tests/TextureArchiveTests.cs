/*
 * Writes packed song archives to temporary files with a test packer that mirrors what
 * TextureArchive's constructor reads, then opens them and checks metadata, payload, flag queries,
 * decoded textures and audio pages. Png builds small RGBA images chunk by chunk and Deflate
 * compresses blocks. Pack lays out a key, the key-scrambled header length, the deflated header,
 * the payload, the compressed images and the raw pages, in that order. Each test deletes its file
 * in a finally block, after the archive's using block has disposed it.
 */
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Unity.Collections;
using UnityEngine;
using Xunit;

public class TextureArchiveTests
{
    /// <summary>
    /// Written byte-reversed at the start of the file, and XORed into the header length that
    /// follows it.
    /// </summary>
    private const ulong Key = 0x0123456789ABCDEF;

    /// <summary>
    /// The zlib form adds the wrapper and checksum PNG image data needs; the archive's own blocks
    /// use raw deflate. Disposing the compressor writes the last block and, without leaveOpen,
    /// closes the MemoryStream, whose ToArray still works once closed.
    /// </summary>
    internal static byte[] Deflate(byte[] data, bool zlib = false)
    {
        MemoryStream packed = new MemoryStream();
        using (Stream deflate = zlib ? new ZLibStream(packed, CompressionLevel.Optimal) : new DeflateStream(packed, CompressionLevel.Optimal))
        {
            deflate.Write(data, 0, data.Length);
        }
        return packed.ToArray();
    }

    /// <summary>
    /// Most significant byte first, as PNG stores integers: 3 becomes 00 00 00 03.
    /// </summary>
    private static byte[] BigEndian(uint value)
    {
        return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    /// <summary>
    /// A PNG chunk is its data length, then the type and data, then a CRC-32 taken over type and
    /// data only.
    /// </summary>
    private static void WriteChunk(BinaryWriter writer, string type, byte[] data)
    {
        byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typeAndData)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                // 0u - (crc & 1) is all ones when the low bit is set and zero otherwise, so the
                // reflected polynomial is XORed in only on a set bit; the register starts as all
                // ones and is complemented when written.
                crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
        }
        writer.Write(BigEndian((uint)data.Length));
        writer.Write(typeAndData);
        writer.Write(BigEndian(~crc));
    }

    // An RGBA PNG; pixels are 0xRRGGBBAA, rows top-down.
    internal static byte[] Png(int width, params uint[] pixels)
    {
        MemoryStream rows = new MemoryStream();
        for (int i = 0; i < pixels.Length; i++)
        {
            // Each scanline starts with filter byte 0, so rows go in unfiltered at four bytes a
            // pixel.
            if (i % width == 0)
            {
                rows.WriteByte(0);
            }
            rows.Write(BigEndian(pixels[i]));
        }
        MemoryStream png = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(png);
        writer.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
        // Height is pixels.Length / width, so the pixel count must be a whole number of rows:
        // Png(3, a, b, c) is one row of 3. IHDR then gives 8 bits a channel, colour type 6 for
        // RGBA, default compression and filter, and no interlacing.
        WriteChunk(writer, "IHDR", BigEndian((uint)width).Concat(BigEndian((uint)(pixels.Length / width))).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
        WriteChunk(writer, "IDAT", Deflate(rows.ToArray(), true));
        WriteChunk(writer, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void WriteString(BinaryWriter writer, string text)
    {
        // The length is an Int32 written little-endian, and text.Length counts bytes here only
        // because every string written is ASCII.
        writer.Write(text.Length);
        writer.Write(Encoding.ASCII.GetBytes(text));
    }

    // The packer: the inverse of what TextureArchive's constructor reads.
    internal static string Pack(ImageFlags flags, byte[] payload, byte[][] images, byte[][] pages, int albumArtIndex = 0, int backgroundIndex = 0)
    {
        // Images are deflated here, but pages and the payload are written as given, so callers
        // deflate the payload themselves, as the first test does with the chart.
        byte[][] packedImages = images.Select(image => Deflate(image)).ToArray();
        MemoryStream header = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(header);
        writer.Write(TextureArchive.FileMagic);
        // Eight length-prefixed strings, the last empty; the tests read back the first as Title,
        // the second as Artist and the seventh as Playlist.
        foreach (string text in new[] { "Song", "Artist", "Album", "Rock", "2005", "Charter", "Playlist", "" })
        {
            WriteString(writer, text);
        }
        writer.Write(new byte[12]);
        writer.Write(3);
        WriteString(writer, "comment");
        writer.Write(512);
        writer.Write(256);
        // The first test expects this value back as Metadata.Checksum.
        writer.Write(-150);
        writer.Write(new byte[16]);
        writer.Write((long)payload.Length);
        writer.Write(pages.Length);
        writer.Write((byte)flags);
        writer.Write(images.Length);
        // Each index field is written only when its flag is set, so with ImageFlags.NONE the
        // length table follows straight after the image count.
        if ((flags & ImageFlags.ALBUM_ART) != 0)
        {
            writer.Write(albumArtIndex);
        }
        if ((flags & ImageFlags.BACKGROUND) != 0)
        {
            writer.Write(backgroundIndex);
        }
        // One length per packed image, then each page's length twice, all as UInt64 in file order.
        foreach (ulong length in packedImages.Select(image => (ulong)image.Length).Concat(pages.Select(page => (ulong)page.Length)).Concat(pages.Select(page => (ulong)page.Length)))
        {
            writer.Write(length);
        }
        byte[] packedHeader = Deflate(header.ToArray());

        // A random name under the temp folder; the caller owns the file and must delete it.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        using (BinaryWriter file = new BinaryWriter(File.Create(path)))
        {
            // BinaryWriter writes little-endian, so reversing first puts the key's bytes in
            // big-endian order; the header length after it is stored XORed with the key.
            file.Write(BinaryPrimitives.ReverseEndianness(Key));
            file.Write((ulong)packedHeader.Length ^ Key);
            file.Write(packedHeader);
            file.Write(payload);
            foreach (byte[] block in packedImages.Concat(pages))
            {
                file.Write(block);
            }
        }
        return path;
    }

    private static uint Rgba(Color32 pixel)
    {
        // Packs a pixel back into 0xRRGGBBAA so it compares directly with the values given to Png.
        return (uint)(pixel.r << 24 | pixel.g << 16 | pixel.b << 8 | pixel.a);
    }

    [Fact]
    public void PackedSongGivesMetadataChartImagesAndAudioPages()
    {
        byte[] chart = Encoding.ASCII.GetBytes("[Song]\n{\n  Resolution = 192\n}\n");
        byte[] background = Png(3, 0x000000FF, 0x808080FF, 0xFFFF00FF);
        byte[] albumArt = Png(2, 0xFF0000FF, 0x00FF00FF, 0x0000FFFF, 0xFFFFFF80);
        byte[][] pages = { Enumerable.Range(0, 100).Select(i => (byte)i).ToArray(), Encoding.ASCII.GetBytes("OggS guitar stem") };
        // The background is image 0 and the album art image 1, and the payload is the deflated
        // chart, which Payload is expected to return inflated.
        string path = Pack(ImageFlags.PLAYBACK_INFO | ImageFlags.ALBUM_ART | ImageFlags.BACKGROUND, Deflate(chart), new[] { background, albumArt }, pages, 1, 0);
        string dump = Path.Combine(Application.persistentDataPath, "file.bin");
        // Deleting first means the check that decoding leaves no file.bin cannot pass or fail on a
        // file left by an earlier run.
        File.Delete(dump);
        try
        {
            using (TextureArchive archive = new TextureArchive(path))
            {
                Assert.Equal("Song", archive.Metadata.Title);
                Assert.Equal("Playlist", archive.Metadata.Playlist);
                Assert.Equal(-150, archive.Metadata.Checksum);
                Assert.Equal(chart, archive.Payload);

                Assert.True(archive.HasFlag(ImageFlags.BACKGROUND));
                Assert.False(archive.HasAdditionalFlags(ImageFlags.PLAYBACK_INFO));
                Assert.True(archive.HasAdditionalFlags(ImageFlags.ALBUM_ART));

                Texture2D art = archive.DecodeTexture(ImageFlags.ALBUM_ART);
                Assert.Equal(2, art.width);
                Assert.Equal(2, art.height);
                // GetPixels32 lists rows from the bottom up, so the PNG's second row (blue,
                // half-transparent white) comes before its first (red, green).
                Assert.Equal(new uint[] { 0x0000FFFF, 0xFFFFFF80, 0xFF0000FF, 0x00FF00FF }, art.GetPixels32().Select(Rgba));
                Assert.False(File.Exists(dump));

                NativeArray<Color32> pixels = new NativeArray<Color32>(12, Allocator.Temp);
                // The 3-pixel background goes into the 12-pixel buffer from index 6 with a last
                // argument of 2; the test expects each pixel twice, filling indices 6 to 11.
                archive.DecodeTextureInto(ImageFlags.BACKGROUND, pixels, 6, 2);
                Assert.Equal(new uint[] { 0x000000FF, 0x000000FF, 0x808080FF, 0x808080FF, 0xFFFF00FF, 0xFFFF00FF }, Enumerable.Range(6, 6).Select(i => Rgba(pixels[i])));

                Assert.Equal(2, archive.Pages.Length);
                for (int i = 0; i < pages.Length; i++)
                {
                    MemoryStream read = new MemoryStream();
                    ((MappedPage)archive.Pages[i]).View.CopyTo(read);
                    Assert.Equal(pages[i], read.ToArray());
                }
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void DeflatedTexturesAreReadByTheirIndex()
    {
        // Here album art is image 0 (2 wide) and background is image 1 (3 wide), so the widths
        // show that each flag picks its own index.
        string path = Pack(ImageFlags.ALBUM_ART | ImageFlags.BACKGROUND, new byte[0], new[] { Png(2, 0xFF0000FF, 0x00FF00FF), Png(3, 0x000000FF, 0x808080FF, 0xFFFF00FF) }, new byte[0][], 0, 1);
        try
        {
            using (TextureArchive archive = new TextureArchive(path))
            {
                Assert.Equal(2, archive.ReadDeflatedTexture(ImageFlags.ALBUM_ART).width);
                Assert.Equal(3, archive.ReadDeflatedTexture(ImageFlags.BACKGROUND).width);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void PackedSongWithoutPagesImagesOrPayloadLoads()
    {
        // With no flags no index fields are written, and there is an empty payload, no images and
        // no pages.
        string path = Pack(ImageFlags.NONE, new byte[0], new byte[0][], new byte[0][]);
        try
        {
            using (TextureArchive archive = new TextureArchive(path))
            {
                Assert.Equal("Artist", archive.Metadata.Artist);
                Assert.Empty(archive.Payload);
                Assert.Empty(archive.Pages);
                Assert.False(archive.HasFlag(ImageFlags.ALBUM_ART));
                // DecodeTexture gives null for a flag the archive doesn't carry.
                Assert.Null(archive.DecodeTexture(ImageFlags.BACKGROUND));
            }
        }
        finally
        {
            File.Delete(path);
        }
    }
}
