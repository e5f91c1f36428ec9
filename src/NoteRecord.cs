public struct NoteRecord {
	public StrikeCore.Instrument Instrument;
	public StrikeCore.Difficulty Difficulty;
	public int Tick;
	public bool IsForced;
	public short Sustain;
	public byte Velocity;
	public uint Modifiers;
	public byte Channel;

	public void ReadLegacy(System.IO.BinaryReader reader)
	{
		Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		Difficulty = ChartProcessor.ToCoreDifficulty((Chart.Difficulty2)reader.ReadByte());
		Channel = reader.ReadByte();
		IsForced = reader.ReadBoolean();
		Sustain = reader.ReadInt16();
		Velocity = reader.ReadByte();
		Modifiers = reader.ReadByte();
		Tick = reader.ReadInt32();
	}

	public void ReadCurrent(System.IO.BinaryReader reader)
	{
		Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		Difficulty = (StrikeCore.Difficulty)(sbyte)reader.ReadByte();
		Channel = reader.ReadByte();
		IsForced = reader.ReadBoolean();
		Sustain = reader.ReadInt16();
		Velocity = reader.ReadByte();
		Modifiers = reader.ReadUInt32();
		Tick = reader.ReadInt32();
	}

	public static NoteRecord Merge(NoteRecord first, NoteRecord second)
	{
		if (first.Instrument == StrikeCore.Instrument.None)
		{
			return second;
		}
		if (second.Instrument == StrikeCore.Instrument.None)
		{
			return first;
		}
		NoteRecord result = default(NoteRecord);
		result.Instrument = first.Instrument;
		result.Channel = System.Math.Max(first.Channel, second.Channel);
		result.IsForced = (first.IsForced || second.IsForced);
		result.Velocity = System.Math.Max(first.Velocity, second.Velocity);
		result.Tick = System.Math.Max(first.Tick, second.Tick);
		result.Difficulty = ((first.Tick > second.Tick) ? first.Difficulty : second.Difficulty);
		result.Modifiers = ((first.Tick > second.Tick) ? first.Modifiers : second.Modifiers);
		result.Sustain = ((first.Tick > second.Tick) ? first.Sustain : second.Sustain);
		return result;
	}

	public bool IsValid => Instrument != StrikeCore.Instrument.None;

	public void Write(System.IO.BinaryWriter writer)
	{
		writer.Write((ushort)(sbyte)Instrument);
		writer.Write((byte)Difficulty);
		writer.Write(Channel);
		writer.Write(IsForced);
		writer.Write(Sustain);
		writer.Write(Velocity);
		writer.Write(Modifiers);
		writer.Write(Tick);
	}

	public static NoteRecord Read(System.IO.BinaryReader reader, bool useCurrentFormat = true)
	{
		NoteRecord result = default(NoteRecord);
		if (useCurrentFormat)
		{
			result.ReadCurrent(reader);
		}
		else
		{
			result.ReadLegacy(reader);
		}
		return result;
	}

	public NoteRecord(StrikeCore.Instrument instrument, StrikeCore.Difficulty difficulty, byte channel, bool isForced, byte velocity, StrikeCore.Modifier modifiers, int tick, short sustain)
	{
		Instrument = instrument;
		Difficulty = difficulty;
		Channel = channel;
		IsForced = isForced;
		Velocity = velocity;
		Modifiers = (uint)modifiers;
		Tick = tick;
		Sustain = sustain;
	}
}
