/*
 * Writes and reads a SongHash as 16 raw bytes with no length prefix, so both sides rely on that
 * fixed size.
 */
using LiteNetLib.Utils;

public static class SongHashData
{
    public static void PutSongHash(this NetDataWriter writer, SongHash hash)
    {
        writer.Put(hash.ToArray());
    }

    public static SongHash GetSongHash(this NetDataReader reader)
    {
        byte[] data = new byte[16];
        reader.GetBytes(data, 16);
        SongHash hash = new SongHash();
        hash.SetData(data);
        return hash;
    }
}
