public class ChartTrack {
	public SongHash Hash;
	public ushort Revision;
	public byte NoteCount;
	public byte Version;
	public bool IsModified;
	public System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord> notes = new System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord>();

	public NoteRecord GetNote(StrikeCore.Instrument instrument)
	{
		if (this.notes != null && this.notes.ContainsKey(instrument))
		{
			return this.notes[instrument];
		}
		return new NoteRecord
		{
			Instrument = (StrikeCore.Instrument)(-1)
		};
	}

	public void Write(System.IO.BinaryWriter writer)
	{
		if (this.notes.Count == 0)
		{
			return;
		}
		byte[] array = this.Hash.ToArray();
		writer.Write(array, 0, array.Length);
		writer.Write(this.NoteCount);
		writer.Write(this.Revision);
		writer.Write(this.Version);
		foreach (NoteRecord note in this.notes.Values)
		{
			note.Write(writer);
		}
	}

	public byte Read(System.IO.BinaryReader reader)
	{
		byte[] hashData = new byte[16];
		reader.Read(hashData, 0, 16);
		this.Hash.SetData(hashData);
		this.NoteCount = reader.ReadByte();
		this.Revision = reader.ReadUInt16();
		this.Version = reader.ReadByte();
		for (int i = 0; i < (int)this.NoteCount; i++)
		{
			NoteRecord note = NoteRecord.Read(reader, true);
			this.notes.Add(note.Instrument, note);
		}
		return this.NoteCount;
	}

	public bool HasNotes => this.notes.Count > 0;

	public void AddNote(NoteRecord note)
	{
		NoteRecord merged = NoteRecord.Merge(this.GetNote(note.Instrument), note);
		if (this.Revision < ushort.MaxValue)
		{
			this.Revision++;
		}
		this.notes[merged.Instrument] = merged;
		this.NoteCount = (byte)this.notes.Count;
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
		this.Hash.SetData(text);
		this.NoteCount = reader.ReadByte();
		this.Revision = reader.ReadUInt16();
		this.Version = reader.ReadByte();
		for (int i = 0; (int)i < (int)this.NoteCount; i++)
		{
			NoteRecord note = NoteRecord.Read(reader, false);
			this.notes.Add(note.Instrument, note);
		}
		return this.NoteCount;
	}
}
