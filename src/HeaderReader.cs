/*
 * Validates an 8-byte buffer and unpacks it into a Header: a 3-byte magic, then a version byte,
 * then depth, channels and color mode only when the version is 0. Any mismatch returns default, so
 * IsValid stays false.
 */
using System;
using System.Linq;

public static class HeaderReader
{
    public struct Header
    {
        public byte Version;
        public byte Depth;
        public byte Channels;
        public byte ColorMode;
        public bool IsValid;
    }

    private static readonly byte[] ExpectedPS1Magic = new byte[] {(byte)'P',(byte)'S',0x00};
    public static Header Parse(byte[] value)
    {
        // Any other length fails, and a null array throws here.
        if (value.Length == 8){
            Header header = default;
            int offset = 0;
            byte[] magic = new byte[3];
            ByteArrayExtensions.CopyBlockAdvance(value, ref offset, magic, 3);
            if (Enumerable.SequenceEqual(magic, ExpectedPS1Magic))
            {
                header.Version = ByteArrayExtensions.ReadByte(value, ref offset);
                if (header.Version == 0)
                {
                    // Offsets 4 to 6 are read in order, and the eighth byte is never read.
                    header.Depth = ByteArrayExtensions.ReadByte(value, ref offset);
                    header.Channels = ByteArrayExtensions.ReadByte(value, ref offset);
                    header.ColorMode = ByteArrayExtensions.ReadByte(value, ref offset);
                    header.IsValid = true;
                    return header;
                }
            }
        }
        return default;
    }
}
