/*
 * Parses one brace-delimited track section of chart text for a single instrument and difficulty
 * into notes, star power phrases, text markers and the lists behind DrumFills, DrumLanes and
 * DrumMixes. ParseTrack walks characters until the closing brace and hands each event line to
 * ParseEvent. ParseEvent reads the tick, enforces non-decreasing order, checks the " = " separator
 * and dispatches on the type letter. Note numbers that map to no note type are held as pending
 * modifiers and applied only after the whole section is read, so a modifier reaches notes at its
 * tick wherever its line falls within that tick. Every Add overload stamps the chart on the item,
 * and note adds also link each note to its neighbour.
 */
#define SAFE_PARSING

using StrikeCore;
using System.Collections.Generic;
using UnityEngine;

public class ChartParser
{
	/// <summary>
	/// Chart assigned as Song to every item passed to an Add overload.
	/// </summary>
	private readonly Chart song;
	private List<ChartNote2> notes;
	private List<ChartLane> starPowerPhrases;
	private List<CodaMarker> textEvents;
	private List<Bpm> drumFills;
	public List<Vector2> Points;
	public Chart.Instrument2 instrument2;
	public Chart.Difficulty2 difficulty;
	/// <summary>
	/// Set during parsing: true once a drum cymbal modifier converts at least one tom note.
	/// </summary>
	private bool hasCymbalNotes;
	/// <summary>
	/// Set during parsing: true once any drum note number 5 is read.
	/// </summary>
	private bool hasFiveLaneNotes;

	private const char NoteEventChar = 'N';
	private const char SpecialEventChar = 'S';
	private const char TextEventChar = 'E';

	private List<Section> soloSections = new();
	private List<PhraseMarker> drumLanes = new();
	private List<DrumEvent> drumMixes = new();

	public ChartParser(
		Chart chart,
		Chart.Instrument2 instrument2,
		Chart.Difficulty2 difficulty
		)
	{
		song = chart;
		// Created here so the Add overloads never see a null list; GetLastTick still guards
		// against null.
		Notes = new();
		StarPowerPhrases = new();
		TextEvents = new();
		DrumFills = new();
		this.instrument2 = instrument2;
		this.difficulty = difficulty;
	}

	public Chart ParsedSong => song;

	public List<DrumEvent> DrumMixes => drumMixes;
	public List<Section> SoloSections => soloSections;
	public List<PhraseMarker> DrumLanes => drumLanes;

	public List<ChartNote2> Notes
	{
		get => notes;
		private set => notes = value;
	}

	public List<ChartLane> StarPowerPhrases
	{
		get => starPowerPhrases;
		private set => starPowerPhrases = value;
	}

	public List<CodaMarker> TextEvents
	{
		get => textEvents;
		private set => textEvents = value;
	}

	public List<Bpm> DrumFills
	{
		get => drumFills;
		private set => drumFills = value;
	}

	public bool HasFiveLaneNotes
	{
		get => hasFiveLaneNotes;
		internal set => hasFiveLaneNotes = value;
	}

	public bool HasCymbalNotes
	{
		get => hasCymbalNotes;
		internal set => hasCymbalNotes = value;
	}

	public void Add(ChartLane item)
	{
		item.Song = song;
		item.Track = this;
		StarPowerPhrases.Add(item);
	}

	/// <summary>
	/// Links the new note to the last note in the list, so Notes forms a chain in append order.
	/// Because ParseEvent rejects decreasing ticks, that chain is also in non-decreasing tick
	/// order.
	/// </summary>
	public void Add(ChartNote2 item)
	{
		item.Song = song;
		item.Track = this;
		ChartNote2 previous = Notes.Count > 0 ? Notes[Notes.Count - 1] : null;
		if (previous != null)
		{
			previous.NextNote = item;
			item.PreviousNote = previous;
		}
		Notes.Add(item);
	}

	public void Add(CodaMarker item)
	{
		item.Song = song;
		item.Track = this;
		TextEvents.Add(item);
	}

	public void Add(PhraseMarker item)
	{
		item.Song = song;
		item.Track = this;
		DrumLanes.Add(item);
	}

	public void Add(Bpm item)
	{
		item.Song = song;
		item.Track = this;
		DrumFills.Add(item);
	}

	/// <summary>
	/// Unlike the other overloads, this one sets only Song and leaves Track untouched.
	/// </summary>
	public void Add(DrumEvent item)
	{
		item.Song = song;
		DrumMixes.Add(item);
	}

	/// <summary>
	/// Passed by ref through every parsing method, so each advance of position is seen by the
	/// caller. Auto layout lets the runtime order the fields.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	private struct ParseState
	{
		public string fullChart;
		public int position;
		public uint lastOffset;
		public ChartParser parser;
		public Chart.Instrument2 instrument;

		public List<PendingModifier> flags;
	}

	private struct PendingModifier
	{
		public uint Tick, NoteNumber, Length;
	}

	/// <summary>
	/// Accumulates decimal digits starting at state.position and leaves position on the first
	/// non-digit. For example, "192 = N" yields 1, then 19, then 192 and stops at the space. If the
	/// current character is not a digit, it returns 0 without advancing.
	/// </summary>
	private uint ReadNumber(ref ParseState state)
	{
		uint value = 0;
		while (true)
		{
			char c = state.fullChart[state.position];
			if (c < '0' || c > '9')
			{
				break;
			}
			value *= 10;
			value += (uint)(c - '0');
			state.position++;
		}

		return value;
	}

	/// <summary>
	/// Returns the greatest Tick + Length over all notes, not the last note's tick. For example, a
	/// note at 100 with length 500 and a later note at 300 with length 0 give 600.
	/// </summary>
	public uint GetLastTick()
	{
		if (Notes == null || Notes.Count == 0)
		{
			return 0u;
		}
		uint lastTick = 0u;
		foreach (ChartNote2 note in Notes)
		{
			uint endTick = note.Tick + note.Length;
			if (endTick > lastTick)
			{
				lastTick = endTick;
			}
		}

		return lastTick;
	}

	/// <summary>
	/// Returns the index just past the closing '}', so the caller can resume from there. Any
	/// character other than whitespace or '}' is treated as the start of an event line.
	/// </summary>
	internal int ParseTrack(string chartText, int position, Chart.Instrument2 instrument)
	{
		ParseState state;
		state.fullChart = chartText;
		state.position = position;
		state.parser = this;
		state.instrument = instrument;
		state.lastOffset = 0u;
		state.flags = new List<PendingModifier>();
		while (true)
		{
			char c = state.fullChart[state.position];
			if (c == '}')
			{
				state.position++;
				break;
			}
			if (c == '\t' || c == '\n' || c == '\r' || c == ' ')
			{
				state.position++;
				continue;
			}
			ParseEvent(ref state);
		}

		// Each modifier touches the notes in the index range IndexRangeFinder.FindRange returns
		// for its tick. Numbers 34 to 38 set ACCENT, 40 to 44 set GHOST, and 66 to 68 turn a tom
		// into a cymbal. The accent and ghost checks accept both tom and cymbal types, so they
		// work whether the cymbal modifier comes before or after them.
		if (state.instrument == Chart.Instrument2.Drums || state.instrument == Chart.Instrument2.ProDrums)
		{
			foreach (PendingModifier modifier in state.flags)
			{
				(int, int) range = IndexRangeFinder.FindRange<ChartNote2>(modifier.Tick, Notes);
				foreach (ChartNote2 note in EnumerableRanges.EnumerateRange<ChartNote2>(Notes, range.Item1, range.Item2))
				{
					switch (modifier.NoteNumber)
					{
						case 34u:
							if (note.Type == ChartNote2.NoteType.TOM_RED)
							{
								note.Flags |= ChartNote2.NoteFlags.ACCENT;
							}
							break;
						case 35u:
							if (note.Type == ChartNote2.NoteType.TOM_YELLOW || note.Type == ChartNote2.NoteType.CYM_YELLOW)
							{
								note.Flags |= ChartNote2.NoteFlags.ACCENT;
							}
							break;
						case 36u:
							if (note.Type == ChartNote2.NoteType.TOM_BLUE || note.Type == ChartNote2.NoteType.CYM_BLUE)
							{
								note.Flags |= ChartNote2.NoteFlags.ACCENT;
							}
							break;
						case 37u:
							if (note.Type == ChartNote2.NoteType.TOM_GREEN || note.Type == ChartNote2.NoteType.CYM_GREEN)
							{
								note.Flags |= ChartNote2.NoteFlags.ACCENT;
							}
							break;
						case 38u:
							if (note.Type == ChartNote2.NoteType.FIVELANE_DRUM_GREEN)
							{
								note.Flags |= ChartNote2.NoteFlags.ACCENT;
							}
							break;
						case 40u:
							if (note.Type == ChartNote2.NoteType.TOM_RED)
							{
								note.Flags |= ChartNote2.NoteFlags.GHOST;
							}
							break;
						case 41u:
							if (note.Type == ChartNote2.NoteType.TOM_YELLOW || note.Type == ChartNote2.NoteType.CYM_YELLOW)
							{
								note.Flags |= ChartNote2.NoteFlags.GHOST;
							}
							break;
						case 42u:
							if (note.Type == ChartNote2.NoteType.TOM_BLUE || note.Type == ChartNote2.NoteType.CYM_BLUE)
							{
								note.Flags |= ChartNote2.NoteFlags.GHOST;
							}
							break;
						case 43u:
							if (note.Type == ChartNote2.NoteType.TOM_GREEN || note.Type == ChartNote2.NoteType.CYM_GREEN)
							{
								note.Flags |= ChartNote2.NoteFlags.GHOST;
							}
							break;
						case 44u:
							if (note.Type == ChartNote2.NoteType.FIVELANE_DRUM_GREEN)
							{
								note.Flags |= ChartNote2.NoteFlags.GHOST;
							}
							break;
						case 66u:
							if (note.Type == ChartNote2.NoteType.TOM_YELLOW)
							{
								note.Type = ChartNote2.NoteType.CYM_YELLOW;
								// XOR clears TOM here because ParseNoteEvent sets TOM on every
								// non-kick drum note. A second 66 at the same tick finds
								// CYM_YELLOW and is skipped, so the bit is never toggled back on.
								note.Flags ^= ChartNote2.NoteFlags.TOM;
								note.Flags |= ChartNote2.NoteFlags.CYMBAL;
								HasCymbalNotes = true;
							}
							break;
						case 67u:
							if (note.Type == ChartNote2.NoteType.TOM_BLUE)
							{
								note.Type = ChartNote2.NoteType.CYM_BLUE;
								note.Flags ^= ChartNote2.NoteFlags.TOM;
								note.Flags |= ChartNote2.NoteFlags.CYMBAL;
								HasCymbalNotes = true;
							}
							break;
						case 68u:
							if (note.Type == ChartNote2.NoteType.TOM_GREEN)
							{
								note.Type = ChartNote2.NoteType.CYM_GREEN;
								note.Flags ^= ChartNote2.NoteFlags.TOM;
								note.Flags |= ChartNote2.NoteFlags.CYMBAL;
								HasCymbalNotes = true;
							}
							break;
					}
				}
			}
		}
		else
		{
			// Outside drums, only numbers 5 (FORCED) and 6 (TAP) act. These reach this point
			// because neither the guitar nor the GHL mapping assigns a note type to them; other
			// leftover numbers are dropped.
			foreach (PendingModifier modifier in state.flags)
			{
				(int, int) range = IndexRangeFinder.FindRange<ChartNote2>(modifier.Tick, Notes);
				switch (modifier.NoteNumber)
				{
					case 5u:
						ChartNote2.ApplyFlagToRange(Notes, range, ChartNote2.NoteFlags.FORCED);
						break;
					case 6u:
						ChartNote2.ApplyFlagToRange(Notes, range, ChartNote2.NoteFlags.TAP);
						break;
				}
			}
		}
		return state.position;
	}

	private void ParseEvent(ref ParseState state)
	{
		uint tick = ReadNumber(ref state);
		// Equal ticks are allowed, so several events may share one tick.
		if (tick < state.lastOffset)
		{
			Chart.ThrowTrackSectionParseError(song, state.fullChart, state.position, string.Format("A track event occuring at offset {0} is out of order. It comes after the track event at {1} which is illegal.", tick, state.lastOffset));
		}
		state.lastOffset = tick;
		ValidateSeparator(state.fullChart, state.position);
		// Skips " = ", the type letter and the space after it, so position - 2 is the letter. For
		// "768 = N 2 0", position sits on the space after 768; adding 5 lands on '2', and position
		// - 2 is 'N'.
		state.position += 5;
		switch (state.fullChart[state.position - 2])
		{
			case NoteEventChar:
				ParseNoteEvent(tick, ref state);
				break;
			case SpecialEventChar:
				ParseSpecialEvent(tick, ref state);
				break;
			case TextEventChar:
				ParseTextEvent(tick, ref state);
				break;
			default:
				// The return is only reached if the throw helper does not throw.
				Chart.ThrowTrackSectionLexError(song, state.fullChart, state.position, null);
				return;
		}
		// Consumes the line ending, so ParseTrack's loop next sees either a tick digit or '}'.
		SkipWhitespace(ref state);
	}

	private void SkipWhitespace(ref ParseState state)
	{
		while (true)
		{
			char c = state.fullChart[state.position];
			if (c != '\t' && c != '\n' && c != '\r' && c != ' ')
			{
				break;
			}
			state.position++;
		}
	}

	private (uint, uint) ReadNumberPair(ref ParseState state)
	{
		uint first = ReadNumber(ref state);
		SkipWhitespace(ref state);
		uint second = ReadNumber(ref state);
		return (first, second);
	}

	/// <summary>
	/// Numbers 5 and 6 are deliberately absent; they return NONE and become FORCED/TAP modifiers.
	/// </summary>
	private static ChartNote2.NoteType GetGhlNoteType(uint noteNumber)
	{
		switch (noteNumber)
		{
			case 0u:
				return ChartNote2.NoteType.W1;
			case 1u:
				return ChartNote2.NoteType.W2;
			case 2u:
				return ChartNote2.NoteType.W3;
			case 3u:
				return ChartNote2.NoteType.B1;
			case 4u:
				return ChartNote2.NoteType.B2;
			case 7u:
				return ChartNote2.NoteType.OPEN;
			case 8u:
				return ChartNote2.NoteType.B3;
			default:
				return ChartNote2.NoteType.NONE;
		}
	}

	/// <summary>
	/// Every number not listed, including 34 and above, returns NONE, so accent, ghost and cymbal
	/// markers become pending modifiers.
	/// </summary>
	private static ChartNote2.NoteType GetDrumNoteType(uint noteNumber)
	{
		switch (noteNumber)
		{
			case 0u:
				return ChartNote2.NoteType.KICK_ORANGE;
			case 1u:
				return ChartNote2.NoteType.TOM_RED;
			case 2u:
				return ChartNote2.NoteType.TOM_YELLOW;
			case 3u:
				return ChartNote2.NoteType.TOM_BLUE;
			case 4u:
				return ChartNote2.NoteType.TOM_GREEN;
			case 5u:
				return ChartNote2.NoteType.FIVELANE_DRUM_GREEN;
			case 32u:
				return ChartNote2.NoteType.DOUBLEKICK_ORANGE;
			default:
				return ChartNote2.NoteType.NONE;
		}
	}

	private static ChartNote2.NoteType GetGuitarNoteType(uint noteNumber)
	{
		switch (noteNumber)
		{
			case 0u:
				return ChartNote2.NoteType.GREEN;
			case 1u:
				return ChartNote2.NoteType.RED;
			case 2u:
				return ChartNote2.NoteType.YELLOW;
			case 3u:
				return ChartNote2.NoteType.BLUE;
			case 4u:
				return ChartNote2.NoteType.ORANGE;
			case 7u:
				return ChartNote2.NoteType.OPEN;
			default:
				return ChartNote2.NoteType.NONE;
		}
	}

	private void ParseNoteEvent(uint tick, ref ParseState state)
	{
		(uint noteNumber, uint length) = ReadNumberPair(ref state);
		ChartNote2.NoteType noteType = ChartNote2.NoteType.NONE;
		ChartNote2.NoteFlags noteFlags = ChartNote2.NoteFlags.NONE;
		switch (state.instrument)
		{
			case Chart.Instrument2.GHLGuitar:
			case Chart.Instrument2.GHLBass:
			case Chart.Instrument2.GHLRhythm:
			case Chart.Instrument2.GHLGuitarCoop:
				noteType = GetGhlNoteType(noteNumber);
				break;
			case Chart.Instrument2.Drums:
			case Chart.Instrument2.ProDrums:
				noteType = GetDrumNoteType(noteNumber);
				// Every non-kick drum note starts as a tom, including the five-lane green. Only
				// the 66 to 68 modifiers later change that.
				if (noteType != ChartNote2.NoteType.KICK_ORANGE && noteType != ChartNote2.NoteType.DOUBLEKICK_ORANGE)
				{
					noteFlags |= ChartNote2.NoteFlags.TOM;
				}
				if (noteType == ChartNote2.NoteType.FIVELANE_DRUM_GREEN)
				{
					HasFiveLaneNotes = true;
				}
				break;
			default:
				noteType = GetGuitarNoteType(noteNumber);
				break;
		}
		// NONE means the number is not a playable note here, so it is deferred with its tick for
		// ParseTrack to apply.
		if (noteType != ChartNote2.NoteType.NONE)
		{
			ChartNote2 item = new(tick, noteType, length, noteFlags);
			Add(item);
		}
		else
		{
			state.flags.Add(new PendingModifier
			{
				Tick = tick,
				NoteNumber = noteNumber,
				Length = length
			});
		}
	}

	private void ParseSpecialEvent(uint tick, ref ParseState state)
	{
		(uint eventNumber, uint length) = ReadNumberPair(ref state);
		// Event 2 feeds StarPowerPhrases, 64 feeds DrumFills, and 65 and 66 feed DrumLanes with
		// false and true respectively; any other number is skipped silently.
		switch (eventNumber)
		{
			case 2u:
				Add(new ChartLane(tick, length));
				break;
			case 64u:
				Add(new Bpm(tick, length));
				break;
			case 65u:
				Add(new PhraseMarker(tick, length, false));
				break;
			case 66u:
				Add(new PhraseMarker(tick, length, true));
				break;
		}
	}

	/// <summary>
	/// Takes everything up to the next '\n' or '\r' as the event text.
	/// </summary>
	private void ParseTextEvent(uint tick, ref ParseState state)
	{
		int position = state.position;
		while (true)
		{
			char c = state.fullChart[state.position];
			if (c == '\n' || c == '\r')
			{
				break;
			}
			state.position++;
		}
		int length = state.position - position;
		string text = state.fullChart.Substring(position, length);
		// Text that matches this check but does not split into exactly three '_' parts is dropped
		// entirely rather than kept as a CodaMarker. For example, "[mix_3_drums2d]" splits into
		// "[mix", "3" and "drums2d]", giving index 3 and name "drums2d". int.Parse throws if the
		// middle part is not an integer.
		if ((text.StartsWith("mix") || text.StartsWith("[mix")) && text.Contains("drums"))
		{
			string[] parts = text.Split('_');
			if (parts.Length == 3)
			{
				int difficultyIndex = int.Parse(parts[1]);
				ChartProcessor.RegisterDrumMix(difficultyIndex);
				string mixName = parts[2];
				if (mixName.EndsWith("]"))
				{
					mixName = mixName.Substring(0, mixName.Length - 1);
				}
				Add(new DrumEvent(difficultyIndex, mixName, tick));
			}
			return;
		}
		// Only plain text markers are trimmed; mix names keep whatever surrounds them apart from
		// the one trailing ']'.
		Add(new CodaMarker(tick, text.Trim()));
	}

	/// <summary>
	/// Conditional removes every call site unless SAFE_PARSING is defined, which is why the define
	/// sits at the top of the file. Without it, ParseEvent would skip five characters unchecked.
	/// </summary>
	[System.Diagnostics.Conditional("SAFE_PARSING")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	private void ValidateSeparator(string chartText, int position)
	{
		if (chartText[position] != ' ' || chartText[position + 1] != '=' || chartText[position + 2] != ' ')
		{
			Chart.ThrowTrackSectionLexError(song, chartText, position, null);
		}
	}
}
