/// <summary>
/// Holds the best score per instrument for one song hash and serializes it as hash, count,
/// revision, version, then each record. AddScore merges into any existing record and bumps the
/// revision, which stops at ushort.MaxValue. Read expects a 16-byte hash and the current record
/// layout, while ReadLegacy reads a string hash and the legacy layout.
/// </summary>
public class ChartTrack {
	public SongHash Hash;
	public ushort Revision;
	public byte ScoreCount;
	public byte Version;
	public bool IsModified;
	public System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord> scores = new System.Collections.Generic.Dictionary<StrikeCore.Instrument, NoteRecord>();

	public NoteRecord GetScore(StrikeCore.Instrument instrument)
	{
		if (scores != null && scores.ContainsKey(instrument))
		{
			return scores[instrument];
		}
		return new NoteRecord
		{
			Instrument = StrikeCore.Instrument.None
		};
	}

	public void Write(System.IO.BinaryWriter writer)
	{
		// A track with no scores writes no bytes, so the stream holds no header for it.
		if (scores.Count == 0)
		{
			return;
		}
		byte[] hash = Hash.ToArray();
		writer.Write(hash, 0, hash.Length);
		writer.Write(ScoreCount);
		writer.Write(Revision);
		writer.Write(Version);
		foreach (NoteRecord score in scores.Values)
		{
			score.Write(writer);
		}
	}

	public byte Read(System.IO.BinaryReader reader)
	{
		byte[] hashData = new byte[16];
		reader.Read(hashData, 0, 16);
		Hash.SetData(hashData);
		ScoreCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Version = reader.ReadByte();
		// Records are keyed by instrument, so two records for the same instrument in the stream
		// make Add throw.
		for (int i = 0; i < ScoreCount; i++)
		{
			NoteRecord score = NoteRecord.Read(reader, true);
			scores.Add(score.Instrument, score);
		}
		return ScoreCount;
	}

	public bool HasNotes => scores.Count > 0;

	public void AddScore(NoteRecord score)
	{
		NoteRecord merged = NoteRecord.Merge(GetScore(score.Instrument), score);
		if (Revision < ushort.MaxValue)
		{
			Revision++;
		}
		scores[merged.Instrument] = merged;
		ScoreCount = (byte)scores.Count;
	}

	public byte ReadLegacy(System.IO.BinaryReader reader)
	{
		long position = reader.BaseStream.Position;
		string text = reader.ReadString();
		if (text == string.Empty)
		{
			// An empty hash string is skipped by moving 50 bytes past where it began, and zero
			// scores are reported.
			reader.BaseStream.Position = position + 50L;
			return 0;
		}
		Hash.SetData(text);
		ScoreCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Version = reader.ReadByte();
		for (int i = 0; i < ScoreCount; i++)
		{
			NoteRecord score = NoteRecord.Read(reader, false);
			scores.Add(score.Instrument, score);
		}
		return ScoreCount;
	}
}
