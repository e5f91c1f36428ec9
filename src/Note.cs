/*
 * Holds a chart note's time, length, tick position, fret bit mask, technique kind and flag bits,
 * and exposes single-bit tests on them as properties. Notes played together are chained through
 * PreviousInChord and NextInChord. ChordEnumerator walks that chain from any member, so
 * ChordFretMask and ChordSize can combine the whole chord. NoteFlags holds the bits that the Has
 * properties test.
 */
using System;

public class Note : INoteTiming
{
	/// <summary>
	/// Both links are null for a lone note. The chain must end in null in both directions, or
	/// ChordEnumerator never stops walking.
	/// </summary>
	public Note PreviousInChord;

	public Note NextInChord;

	public bool IsMissing;

	public bool IsPlayable;

	public bool IsSelected;

	public bool IsHighlighted;

	public bool IsAnchored;

	public ChartNote2.Technique kind;

	public NoteFlags flags;

	private ushort fretMask;

	private float time;

	private float length;

	private uint tick;

	private int tickLength;

	private bool disabled;

	/// <summary>
	/// Same test as IsStrumReady, and IsNotPlayable is its exact negation.
	/// </summary>
	public bool IsValidTarget()
	{
		return !IsMissing && IsPlayable;
	}

	/// <summary>
	/// Masks bits 0, 2, 3, 4 and 5 and requires a result above 1, so bit 0 alone never counts and
	/// bit 1 is ignored: mask 0x1 gives 1 (false), 0x5 gives 5 (true), 0x2 gives 0 (false).
	/// </summary>
	public bool HasUnusualFret()
	{
		return (FretMask & 0x3D) > 1;
	}

	public bool IsStrumReady()
	{
		return !IsMissing && IsPlayable;
	}

	public bool HasStarPower => (flags & NoteFlags.STAR_POWER) != 0;

	public bool HasStarPowerEnd => (flags & NoteFlags.STAR_POWER_END) != 0;

	public bool HasDrumsTom => (flags & NoteFlags.DRUMS_TOM) != 0;

	/// <summary>
	/// Tests bits 4 to 6, while HasBasicFrets tests bits 0 to 3.
	/// </summary>
	public bool HasHighFrets => (FretMask & 0x70) != 0;

	public bool Disabled
	{
		get
		{
			return disabled;
		}
		set
		{
			disabled = value;
		}
	}

	public bool HasDrumActivation => (flags & NoteFlags.DRUM_ACTIVATION) != 0;

	public bool HasDrumsSnare => (flags & NoteFlags.DRUMS_SNARE) != 0;

	public bool HasDrumsCymbal => (flags & NoteFlags.DRUMS_CYMBAL) != 0;

	public bool IsTapOrHopo => IsHopo || IsTap;

	public bool HasDrumsGhost => (flags & NoteFlags.DRUMS_GHOST) != 0;

	public bool HasDrumsAccent => (flags & NoteFlags.DRUMS_ACCENT) != 0;

	public bool IsNotPlayable => IsMissing || !IsPlayable;

	public bool HasSoloBegin => (flags & NoteFlags.SOLO_BEGIN) != 0;

	public ushort FretMask
	{
		get
		{
			return fretMask;
		}
		set
		{
			fretMask = value;
		}
	}

	public float Time
	{
		get
		{
			return time;
		}
		set
		{
			time = value;
		}
	}

	public bool HasSoloEnd => (flags & NoteFlags.SOLO_END) != 0;

	public bool IsDisjoint => (flags & NoteFlags.DISJOINT) != 0;

	public bool HasSlave => (flags & NoteFlags.SLAVE) != 0;

	public bool HasExtendedSustain => (flags & NoteFlags.EXTENDED_SUSTAIN) != 0;

	public bool HasBasicFrets => (FretMask & 0xF) != 0;

	public bool IsChord => (flags & NoteFlags.CHORD) != 0;

	/// <summary>
	/// Stays -1 unless set, and the copy constructor does not carry it over.
	/// </summary>
	public int SourceIndex = -1;

	public bool IsStrum => kind == ChartNote2.Technique.Strum;

	public bool IsStrumKind()
	{
		return kind == ChartNote2.Technique.Strum;
	}

	public bool IsHopo => kind == ChartNote2.Technique.Hopo;

	public bool IsHopoKind()
	{
		return kind == ChartNote2.Technique.Hopo;
	}

	public bool IsTap => kind == ChartNote2.Technique.Tap;

	public float Length
	{
		get
		{
			return length;
		}
		set
		{
			length = value;
		}
	}

	/// <summary>
	/// A note at Time 2.0 with Length 0.5 ends at 2.5.
	/// </summary>
	public float EndTime => Time + Length;

	public uint Tick
	{
		get
		{
			return tick;
		}
		set
		{
			tick = value;
		}
	}

	public int TickLength
	{
		get
		{
			return tickLength;
		}
		set
		{
			tickLength = value;
		}
	}

	public Note(float time, float length, ushort fretMask, ChartNote2.Technique kind, NoteFlags flags, uint tick, int tickLength)
	{
		this.Time = time;
		this.Length = length;
		this.FretMask = fretMask;
		this.kind = kind;
		this.flags = flags;
		this.Tick = tick;
		this.TickLength = tickLength;
	}

	/// <summary>
	/// Copies only timing, mask, kind, flags and ticks. Chord links, the state bools, Disabled and
	/// SourceIndex start at their defaults, so the copy is unlinked.
	/// </summary>
	public Note(Note other)
	{
		Time = other.Time;
		Length = other.Length;
		FretMask = other.FretMask;
		kind = other.kind;
		flags = other.flags;
		Tick = other.Tick;
		TickLength = other.TickLength;
	}

	/// <summary>
	/// Builds a fresh struct on each call, so every walk starts from this note with cleared state.
	/// </summary>
	public ChordEnumerator Chain => new ChordEnumerator(this);

	/// <summary>
	/// ORs the masks of all chord members, this note included: members with 0x1 and 0x4 give 0x5.
	/// </summary>
	public ushort ChordFretMask
	{
		get
		{
			ushort mask = 0;
			ChordEnumerator chord = Chain.GetEnumerator();
			while (chord.MoveNext())
			{
				Note note = chord.CurrentNode;
				mask |= note.FretMask;
			}
			return mask;
		}
	}

	/// <summary>
	/// Counts this note too, so a lone note gives 1.
	/// </summary>
	public int ChordSize
	{
		get
		{
			int count = 0;
			ChordEnumerator chord = Chain.GetEnumerator();
			while (chord.MoveNext())
			{
				count++;
			}
			return count;
		}
	}

	[Flags]
	public enum LaneFlags
	{
		Lane1 = 0x1,
		Lane2 = 0x2,
		Lane3 = 0x4,
		OpenLane = 0x8
	}

	[Flags]
	public enum ButtonFlags : ushort
	{
		None = 0x0,
		B1 = 0x1,
		B2 = 0x2,
		B3 = 0x4,
		W1 = 0x8,
		W2 = 0x10,
		W3 = 0x20,
		Open = 0x40
	}

	[Flags]
	public enum DrumPads : ushort
	{
		None = 0x0,
		TomRed = 0x1,
		TomYellow = 0x2,
		TomBlue = 0x4,
		TomGreen = 0x8,
		CymbalYellow = 0x10,
		CymbalBlue = 0x20,
		CymbalGreen = 0x40,
		KickOrange = 0x80,
		DoubleKickOrange = 0x100,
		FiveLaneGreen = 0x200
	}

	[Flags]
	public enum NoteFlags : uint
	{
		NONE = 0x0u,
		CHORD = 0x1u,
		DISJOINT = 0x2u,
		SLAVE = 0x4u,
		EXTENDED_SUSTAIN = 0x8u,
		STAR_POWER = 0x10u,
		STAR_POWER_END = 0x20u,
		SOLO_BEGIN = 0x40u,
		SOLO_END = 0x80u,
		DRUM_ACTIVATION = 0x100u,
		DRUMS_DISCO = 0x200u,
		DRUMS_LANE = 0x400u,
		DRUMS_LANE_DOUBLE = 0x800u,
		DRUMS_LANE_END = 0x1000u,
		DRUMS_FLAM = 0x2000u,
		DRUMS_GHOST = 0x4000u,
		DRUMS_ACCENT = 0x8000u,
		DRUMS_CYMBAL = 0x10000u,
		DRUMS_TOM = 0x20000u,
		DRUMS_SNARE = 0x40000u
	}

	/// <summary>
	/// Visits the notes after start through NextInChord, then the notes before it through
	/// PreviousInChord, and yields start itself last.
	/// </summary>
	public struct ChordEnumerator
	{
		private readonly Note start;

		private Note current;

		private bool forwardDone;

		private bool backwardDone;

		private bool startDone;

		public Note CurrentNode => current;

		public ChordEnumerator(Note note)
		{
			start = note;
			current = start;
			forwardDone = false;
			backwardDone = false;
			startDone = false;
		}

		/// <summary>
		/// Returns a copy of the struct, so advancing it leaves the caller's value untouched.
		/// </summary>
		public ChordEnumerator GetEnumerator()
		{
			return this;
		}

		/// <summary>
		/// For chain A-B-C begun at B, it yields C, then A, then B, then false. When a direction
		/// runs out, current is reset to start so the next phase begins there, and that phase runs
		/// within the same call.
		/// </summary>
		public bool MoveNext()
		{
			if (!forwardDone && !backwardDone && !startDone)
			{
				current = current.NextInChord;
				if (current != null)
				{
					return true;
				}
				forwardDone = true;
				current = start;
			}
			if (!backwardDone && forwardDone)
			{
				current = current.PreviousInChord;
				if (current != null)
				{
					return true;
				}
				backwardDone = true;
				current = start;
			}
			if (forwardDone && backwardDone && !startDone && current != null)
			{
				startDone = true;
				return true;
			}
			return false;
		}
	}
}
