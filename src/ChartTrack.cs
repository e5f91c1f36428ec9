public class ChartTrack {
	public SongHash Hash;
	public ushort Revision;
	public byte NoteCount;
	public byte Version;
	public bool IsModified;
	public System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord> notes = new System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord>();

	public NoteRecord GetNote(StrikeCore.Instrument instrument)
	{
		if (notes != null && notes.ContainsKey(instrument))
		{
			return notes[instrument];
		}
		return new NoteRecord
		{
			Instrument = StrikeCore.Instrument.None
		};
	}

	public void Write(System.IO.BinaryWriter writer)
	{
		if (notes.Count == 0)
		{
			return;
		}
		byte[] hash = Hash.ToArray();
		writer.Write(hash, 0, hash.Length);
		writer.Write(NoteCount);
		writer.Write(Revision);
		writer.Write(Version);
		foreach (NoteRecord note in notes.Values)
		{
			note.Write(writer);
		}
	}

	public byte Read(System.IO.BinaryReader reader)
	{
		byte[] hashData = new byte[16];
		reader.Read(hashData, 0, 16);
		Hash.SetData(hashData);
		NoteCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Version = reader.ReadByte();
		for (int i = 0; i < NoteCount; i++)
		{
			NoteRecord note = NoteRecord.Read(reader, true);
			notes.Add(note.Instrument, note);
		}
		return NoteCount;
	}

	public bool HasNotes => notes.Count > 0;

	public void AddNote(NoteRecord note)
	{
		NoteRecord merged = NoteRecord.Merge(GetNote(note.Instrument), note);
		if (Revision < ushort.MaxValue)
		{
			Revision++;
		}
		notes[merged.Instrument] = merged;
		NoteCount = (byte)notes.Count;
	}

	public byte ReadLegacy(System.IO.BinaryReader reader)
	{
		long position = reader.BaseStream.Position;
		string text = reader.ReadString();
		if (text == string.Empty)
		{
			reader.BaseStream.Position = position + 50L;
			return 0;
		}
		Hash.SetData(text);
		NoteCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Version = reader.ReadByte();
		for (int i = 0; i < NoteCount; i++)
		{
			NoteRecord note = NoteRecord.Read(reader, false);
			notes.Add(note.Instrument, note);
		}
		return NoteCount;
	}
}
