/// <summary>
/// Stores one instrument's result and converts it to and from binary. The legacy layout maps
/// difficulty through ChartProcessor and reads modifiers as one byte, and the current layout
/// matches Write. Merge combines two results for the same instrument field by field, and a record
/// whose instrument is None counts as empty.
/// </summary>
public struct NoteRecord {
	public StrikeCore.Instrument Instrument;
	public StrikeCore.Difficulty Difficulty;
	public int Score;
	public bool IsFullCombo;
	public short Sustain;
	public byte Stars;
	public uint Modifiers;
	public byte Percent;

	public void ReadLegacy(System.IO.BinaryReader reader)
	{
		// The 16-bit field is narrowed to its low byte as signed, matching Write, which widens a
		// negative instrument such as -1 to 0xFFFF.
		Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		Difficulty = ChartProcessor.ToCoreDifficulty((Chart.Difficulty2)reader.ReadByte());
		Percent = reader.ReadByte();
		IsFullCombo = reader.ReadBoolean();
		Sustain = reader.ReadInt16();
		Stars = reader.ReadByte();
		Modifiers = reader.ReadByte();
		Score = reader.ReadInt32();
	}

	public void ReadCurrent(System.IO.BinaryReader reader)
	{
		Instrument = (StrikeCore.Instrument)(sbyte)reader.ReadInt16();
		Difficulty = (StrikeCore.Difficulty)(sbyte)reader.ReadByte();
		Percent = reader.ReadByte();
		IsFullCombo = reader.ReadBoolean();
		Sustain = reader.ReadInt16();
		Stars = reader.ReadByte();
		Modifiers = reader.ReadUInt32();
		Score = reader.ReadInt32();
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
		// Percent, Stars and Score each take the higher value, and full combo is kept if either
		// record had it, so these may come from different runs.
		result.Percent = System.Math.Max(first.Percent, second.Percent);
		result.IsFullCombo = (first.IsFullCombo || second.IsFullCombo);
		result.Stars = System.Math.Max(first.Stars, second.Stars);
		result.Score = System.Math.Max(first.Score, second.Score);
		// Difficulty, modifiers and sustain follow the higher score, and on a tie they come from
		// the second record.
		result.Difficulty = ((first.Score > second.Score) ? first.Difficulty : second.Difficulty);
		result.Modifiers = ((first.Score > second.Score) ? first.Modifiers : second.Modifiers);
		result.Sustain = ((first.Score > second.Score) ? first.Sustain : second.Sustain);
		return result;
	}

	public bool IsValid => Instrument != StrikeCore.Instrument.None;

	public void Write(System.IO.BinaryWriter writer)
	{
		writer.Write((ushort)(sbyte)Instrument);
		writer.Write((byte)Difficulty);
		writer.Write(Percent);
		writer.Write(IsFullCombo);
		writer.Write(Sustain);
		writer.Write(Stars);
		// Modifiers are written as four bytes, which only ReadCurrent reads back; ReadLegacy takes
		// a single byte.
		writer.Write(Modifiers);
		writer.Write(Score);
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

	public NoteRecord(StrikeCore.Instrument instrument, StrikeCore.Difficulty difficulty, byte percent, bool isFullCombo, byte stars, StrikeCore.Modifier modifiers, int score, short sustain)
	{
		Instrument = instrument;
		Difficulty = difficulty;
		Percent = percent;
		IsFullCombo = isFullCombo;
		Stars = stars;
		Modifiers = (uint)modifiers;
		Score = score;
		Sustain = sustain;
	}
}
