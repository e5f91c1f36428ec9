/*
 * Network message that carries the chart settings inherited from ChartMetadata. Serialize and
 * Deserialize must keep the same field order and widths. HopoFrequency travels as a ushort and
 * MultiplierNote as a byte, so only values that fit those widths survive the round trip.
 */
using LiteNetLib.Utils;

public class ChartSettingsMessage : ChartMetadata, INetMessage
{
    public EventCode Code => EventCode.ChartSettings;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put((ushort)HopoFrequency);
        writer.Put(SongEndTime);
        writer.Put(HasEighthnoteHopo);
        writer.Put((byte)MultiplierNote);
        writer.Put(Delay);
        writer.Put(VideoStartTime);
        writer.Put(EndEvents);
    }

    public void Deserialize(NetDataReader reader)
    {
        HopoFrequency = reader.GetUShort();
        SongEndTime = reader.GetDouble();
        HasEighthnoteHopo = reader.GetBool();
        MultiplierNote = reader.GetByte();
        Delay = reader.GetInt();
        VideoStartTime = reader.GetInt();
        EndEvents = reader.GetBool();
    }
}
