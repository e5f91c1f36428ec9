/*
 * Represents one chart note linked to its track neighbours and derives gameplay data from those
 * links. On non-drum tracks, adjacent notes with equal tick and length form a chord, found by
 * walking back to its root and then forward from it; drum notes never chain, so each stands alone.
 * Fret masks, chord shapes and the strum, HOPO or tap technique are computed on each access from
 * the links, the flags and the global chart settings, so the links and Song must be set first.
 */
using System;
using System.Collections.Generic;

public class ChartNote2
{
	public Chart Song;

	public ChartParser Track;

	public ChartNote2 PreviousNote;

	public ChartNote2 NextNote;

	public uint Tick;

	public uint Length;

	public NoteType Type;

	public NoteFlags Flags;

	public ChartNote2(uint tick, NoteType type, uint length, NoteFlags flags)
	{
		Tick = tick;
		Type = type;
		Length = length;
		Flags = flags;
	}

	public float Time => Song.GetTimeAtTick(Tick);

	public uint SustainTicks => Length;

	private bool IsDrums => Track.instrument2 == Chart.Instrument2.Drums || Track.instrument2 == Chart.Instrument2.ProDrums;

	/// <summary>
	/// A shared tick alone is not enough: notes that start together but differ in length are not
	/// chained.
	/// </summary>
	private bool SharesChordWith(ChartNote2 other)
	{
		return other != null && other.Tick == Tick && other.Length == Length && !IsDrums;
	}

	public ChartNote2 ChordRoot
	{
		get
		{
			ChartNote2 root = this;
			while (root.SharesChordWith(root.PreviousNote))
			{
				root = root.PreviousNote;
			}
			return root;
		}
	}

	public IEnumerable<ChartNote2> GetChord()
	{
		for (ChartNote2 note = ChordRoot; note != null; note = note.SharesChordWith(note.NextNote) ? note.NextNote : null)
		{
			yield return note;
		}
	}

	/// <summary>
	/// Unlike GetChord, this compares only the tick, so equal-tick notes of differing length count
	/// here.
	/// </summary>
	public bool IsChord => (PreviousNote != null && PreviousNote.Tick == Tick) || (NextNote != null && NextNote.Tick == Tick);

	public bool IsDisjoint
	{
		get
		{
			ChartNote2 root = ChordRoot;
			// True when another note sits at the same tick before the chord root, or, on drums,
			// when the next note shares the tick.
			return (root.PreviousNote != null && root.PreviousNote.Tick == Tick) || IsDrums && NextNote != null && NextNote.Tick == Tick;
		}
	}

	public int FretMask
	{
		get
		{
			if (IsDrums)
			{
				return TypeMask(Type);
			}
			int mask = 0;
			foreach (ChartNote2 note in GetChord())
			{
				// ORs each chord note's bit: green plus yellow gives 1 | 4 = 5.
				mask |= TypeMask(note.Type);
			}
			return mask;
		}
	}

	private static int TypeMask(NoteType type)
	{
		switch (type)
		{
			case NoteType.GREEN:
				return 1;
			case NoteType.RED:
				return 2;
			case NoteType.YELLOW:
				return 4;
			case NoteType.BLUE:
				return 8;
			case NoteType.ORANGE:
				return 16;
			case NoteType.OPEN:
				return 32;
			case NoteType.TOM_RED:
				return (int)Note.DrumPads.TomRed;
			case NoteType.TOM_YELLOW:
				return (int)Note.DrumPads.TomYellow;
			case NoteType.TOM_BLUE:
				return (int)Note.DrumPads.TomBlue;
			case NoteType.TOM_GREEN:
				return (int)Note.DrumPads.TomGreen;
			case NoteType.CYM_YELLOW:
				return (int)Note.DrumPads.CymbalYellow;
			case NoteType.CYM_BLUE:
				return (int)Note.DrumPads.CymbalBlue;
			case NoteType.CYM_GREEN:
				return (int)Note.DrumPads.CymbalGreen;
			case NoteType.KICK_ORANGE:
				return (int)Note.DrumPads.KickOrange;
			case NoteType.DOUBLEKICK_ORANGE:
				return (int)Note.DrumPads.DoubleKickOrange;
			case NoteType.FIVELANE_DRUM_GREEN:
				return (int)Note.DrumPads.FiveLaneGreen;
			// Types with no mapping, such as NONE and W1 through B3, give an empty mask.
			default:
				return 0;
		}
	}

	private int ChordTypes
	{
		get
		{
			int types = 0;
			foreach (ChartNote2 note in GetChord())
			{
				// Sets one bit per NoteType value, so two chords can be compared by shape.
				types |= 1 << (int)note.Type;
			}
			return types;
		}
	}

	public Technique RawType
	{
		get
		{
			if (IsDrums)
			{
				return Technique.Strum;
			}
			ChartNote2 root = ChordRoot;
			bool tap = false;
			bool forced = false;
			foreach (ChartNote2 note in root.GetChord())
			{
				tap |= (note.Flags & NoteFlags.TAP) != 0;
				forced |= (note.Flags & NoteFlags.FORCED) != 0;
			}
			// A tap flag on any chord note makes the whole chord a tap, overriding FORCED.
			if (tap)
			{
				return Technique.Tap;
			}
			ChartNote2 previous = root.PreviousNote;
			// Skips notes at this tick so the comparison is made against the previous distinct
			// tick.
			while (previous != null && previous.Tick == Tick)
			{
				previous = previous.PreviousNote;
			}
			bool hopo = false;
			if (previous != null && !IsChord)
			{
				previous = previous.ChordRoot;
				// A natural HOPO needs the gap to be within the threshold and a different chord
				// shape; a chord never gets one.
				hopo = Tick - previous.Tick <= HopoThreshold && previous.ChordTypes != root.ChordTypes;
			}
			// FORCED inverts the natural result: at resolution 192, a single red 48 ticks after a
			// single green is a HOPO, or a strum when forced.
			return hopo != forced ? Technique.Hopo : Technique.Strum;
		}
	}

	private uint HopoThreshold
	{
		get
		{
			ChartSettings settings = GlobalVariables.instance.chartSettings;
			if (settings.HopoFrequency > 0)
			{
				return (uint)settings.HopoFrequency;
			}
			// A positive HopoFrequency is used as is; otherwise 65, or 96 with eighth-note HOPOs,
			// is scaled from resolution 192, so resolution 480 gives 162 or 240 ticks.
			return (uint)((settings.EighthnoteHopo ? 96 : 65) * Song.ResolutionInt / ChartConstants.ResolutionDivisor);
		}
	}

	public bool HasBasicFrets => (FretMask & 0xF) != 0;

	/// <summary>
	/// Checks mask bits 16, 32 and 64.
	/// </summary>
	public bool HasHighFrets => (FretMask & 0x70) != 0;

	public bool IsDisco => (Flags & NoteFlags.DISCO) != 0;

	public bool IsFlam => (Flags & NoteFlags.FLAM) != 0;

	public bool HasDrumsAccent => (Flags & NoteFlags.ACCENT) != 0;

	public bool HasDrumsGhost => (Flags & NoteFlags.GHOST) != 0;

	public static void ApplyFlagToRange(List<ChartNote2> notes, (int, int) range, NoteFlags flag)
	{
		// The range is half-open, so the note at Item2 is not flagged.
		for (int i = range.Item1; i < range.Item2; i++)
		{
			notes[i].Flags |= flag;
		}
	}

	public enum NoteType
	{
		NONE,
		GREEN,
		RED,
		YELLOW,
		BLUE,
		ORANGE,
		OPEN,
		W1,
		W2,
		W3,
		B1,
		B2,
		B3,
		KICK_ORANGE,
		DOUBLEKICK_ORANGE,
		TOM_RED,
		TOM_YELLOW,
		TOM_BLUE,
		TOM_GREEN,
		CYM_YELLOW,
		CYM_BLUE,
		CYM_GREEN,
		FIVELANE_DRUM_GREEN
	}

	[Flags]
	public enum NoteFlags
	{
		NONE = 0,
		ACCENT = 1 << 0,
		GHOST = 1 << 1,
		TOM = 1 << 2,
		CYMBAL = 1 << 3,
		FORCED = 1 << 4,
		TAP = 1 << 5,
		DISCO = 1 << 6,
		FLAM = 1 << 7
	}

	public enum Technique
	{
		Strum,
		Hopo,
		Tap
	}
}
