/*
 * Network message carrying an array of 16-bit scores, written and read as a LiteNetLib array.
 */
using LiteNetLib.Utils;

public class ScoresMessage : INetMessage
{
    public short[] Scores = new short[0];

    public EventCode Code => EventCode.Scores;

    public void Serialize(NetDataWriter writer)
    {
        writer.PutArray(Scores);
    }

    public void Deserialize(NetDataReader reader)
    {
        Scores = reader.GetShortArray();
    }
}
