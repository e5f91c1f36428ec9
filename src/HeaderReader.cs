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
        if (value.Length == 8){
            Header returnVal = default;
            int i = 0;
            byte[] test = new byte[3];
            ByteArrayExtensions.CopyBlockAdvance(value, ref i, test, 3);
            if (Enumerable.SequenceEqual(test, ExpectedPS1Magic))
            {
                returnVal.Version = ByteArrayExtensions.ReadByte(value, ref i);
                if (returnVal.Version == (byte)0)
                {
                    returnVal.Depth = ByteArrayExtensions.ReadByte(value, ref i);
                    returnVal.Channels = ByteArrayExtensions.ReadByte(value, ref i);
                    returnVal.ColorMode = ByteArrayExtensions.ReadByte(value, ref i);
                    returnVal.IsValid = true;
                    return returnVal;
                }
            }
        }
        return default;
    }
}
