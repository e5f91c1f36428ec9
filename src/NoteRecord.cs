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
		this.Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		this.Difficulty = ChartProcessor.ToCoreDifficulty((Chart.Difficulty2)reader.ReadByte());
		this.Channel = reader.ReadByte();
		this.IsForced = reader.ReadBoolean();
		this.Sustain = reader.ReadInt16();
		this.Velocity = reader.ReadByte();
		this.Modifiers = reader.ReadByte();
		this.Tick = reader.ReadInt32();
	}

	public void ReadCurrent(System.IO.BinaryReader reader)
	{
		this.Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		this.Difficulty = (StrikeCore.Difficulty)(sbyte)reader.ReadByte();
		this.Channel = reader.ReadByte();
		this.IsForced = reader.ReadBoolean();
		this.Sustain = reader.ReadInt16();
		this.Velocity = reader.ReadByte();
		this.Modifiers = reader.ReadUInt32();
		this.Tick = reader.ReadInt32();
	}

	public static NoteRecord Merge(NoteRecord first, NoteRecord second)
	{
		if (first.Instrument == (StrikeCore.Instrument)(-1))
		{
			return second;
		}
		if (second.Instrument == (StrikeCore.Instrument)(-1))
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

	public bool IsValid => this.Instrument != (StrikeCore.Instrument)(-1);

	public void Write(System.IO.BinaryWriter writer)
	{
		writer.Write((ushort)(sbyte)this.Instrument);
		writer.Write((byte)this.Difficulty);
		writer.Write(this.Channel);
		writer.Write(this.IsForced);
		writer.Write(this.Sustain);
		writer.Write(this.Velocity);
		writer.Write(this.Modifiers);
		writer.Write(this.Tick);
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
		this.Instrument = instrument;
		this.Difficulty = difficulty;
		this.Channel = channel;
		this.IsForced = isForced;
		this.Velocity = velocity;
		this.Modifiers = (uint)modifiers;
		this.Tick = tick;
		this.Sustain = sustain;
	}
}
