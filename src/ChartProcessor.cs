/*
 * Converts one parsed chart track into the playable Note list for a player and annotates those
 * notes and sections with flags. BuildPlayerTrack is the entry point: it fetches the ChartParser
 * for the profile's instrument and difficulty, lets BuildNotes turn the ChartNote2 entries into
 * Note objects, then runs instrument-specific NoteProcessor passes picked by profile modifiers
 * before adding star power, solo and coda data. Most steps work by OR-ing NoteFlags into the same
 * shared Note objects, so later passes see what earlier ones set. Some steps also change the
 * parser itself: ApplyDiscoFlips adds DISCO flags to parser.Notes, AddSoloSections appends to
 * parser.SoloSections, and MarkSoloNotes removes sections from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// All members are static; the only static state is the drumMixDifficulties set.
/// </summary>
public static class ChartProcessor
{
	/// <summary>
	/// Maps a single chart note type to its button bit. Unknown types give None, which adds nothing
	/// when GetGhlFretMask ORs the results together.
	/// </summary>
	private static Note.ButtonFlags ToButtonFlags(ChartNote2.NoteType noteType)
	{
		switch (noteType)
		{
			case ChartNote2.NoteType.OPEN:
				return Note.ButtonFlags.Open;
			case ChartNote2.NoteType.W1:
				return Note.ButtonFlags.W1;
			case ChartNote2.NoteType.W2:
				return Note.ButtonFlags.W2;
			case ChartNote2.NoteType.W3:
				return Note.ButtonFlags.W3;
			case ChartNote2.NoteType.B1:
				return Note.ButtonFlags.B1;
			case ChartNote2.NoteType.B2:
				return Note.ButtonFlags.B2;
			case ChartNote2.NoteType.B3:
				return Note.ButtonFlags.B3;
			default:
				return Note.ButtonFlags.None;
		}
	}

	/// <summary>
	/// Any value other than Easy, Medium or Hard, including unknown ones, becomes Expert.
	/// </summary>
	public static StrikeCore.Difficulty ToCoreDifficulty(Chart.Difficulty2 difficulty)
	{
		switch (difficulty)
		{
			case Chart.Difficulty2.Easy:
				return StrikeCore.Difficulty.Easy;
			case Chart.Difficulty2.Medium:
				return StrikeCore.Difficulty.Medium;
			case Chart.Difficulty2.Hard:
				return StrikeCore.Difficulty.Hard;
			default:
				return StrikeCore.Difficulty.Expert;
		}
	}

	/// <summary>
	/// As in ToCoreDifficulty, anything not Easy, Medium or Hard falls back to Expert.
	/// </summary>
	public static Chart.Difficulty2 ToChartDifficulty(StrikeCore.Difficulty difficulty)
	{
		switch (difficulty)
		{
			case StrikeCore.Difficulty.Easy:
				return Chart.Difficulty2.Easy;
			case StrikeCore.Difficulty.Medium:
				return Chart.Difficulty2.Medium;
			case StrikeCore.Difficulty.Hard:
				return Chart.Difficulty2.Hard;
			default:
				return Chart.Difficulty2.Expert;
		}
	}

	/// <summary>
	/// Instruments without a case map to Instrument2.None.
	/// </summary>
	public static Chart.Instrument2 ToChartInstrument(StrikeCore.Instrument instrument)
	{
		switch (instrument)
		{
			case StrikeCore.Instrument.Guitar:
				return Chart.Instrument2.Guitar;
			case StrikeCore.Instrument.Bass:
				return Chart.Instrument2.Bass;
			case StrikeCore.Instrument.Rhythm:
				return Chart.Instrument2.Rhythm;
			case StrikeCore.Instrument.GHLBass:
				return Chart.Instrument2.GHLBass;
			case StrikeCore.Instrument.GHLGuitar:
				return Chart.Instrument2.GHLGuitar;
			case StrikeCore.Instrument.GHLRhythm:
				return Chart.Instrument2.GHLRhythm;
			case StrikeCore.Instrument.GHLGuitarCoop:
				return Chart.Instrument2.GHLGuitarCoop;
			case StrikeCore.Instrument.Drums:
				return Chart.Instrument2.Drums;
			case StrikeCore.Instrument.ProDrums:
				return Chart.Instrument2.ProDrums;
			case StrikeCore.Instrument.GuitarCoop:
				return Chart.Instrument2.GuitarCoop;
			case StrikeCore.Instrument.Keys:
				return Chart.Instrument2.Keys;
			default:
				return Chart.Instrument2.None;
		}
	}

	/// <summary>
	/// Pairs each "solo" text event with the first "soloend" after it. Setting i = k makes the
	/// outer loop resume after that end marker, so a second "solo" before the end is never paired.
	/// A "solo" with no later "soloend" produces no section.
	/// </summary>
	private static void AddSoloSections(ChartParser parser)
	{
		Chart song = parser.ParsedSong;
		for (int i = 0; i < parser.TextEvents.Count; i++)
		{
			CodaMarker solo = parser.TextEvents[i];
			if (solo.Text == "solo")
			{
				uint startTick = solo.Tick;
				for (int k = i + 1; k < parser.TextEvents.Count; k++)
				{
					CodaMarker soloEnd = parser.TextEvents[k];
					if (soloEnd.Text == "soloend")
					{
						// The end is one tick past the soloend marker, so a note sitting exactly
						// on the marker still falls before EndTick. For example, solo at 960 and
						// soloend at 1920 give EndTick 1921 and TickLength 961.
						uint endTicks = soloEnd.Tick + 1;
						Section item = new Section
						{
							Time = song.GetTimeAtTick(parser.TextEvents[i].Tick),
							Duration = song.GetTimeBetweenTicks(startTick, endTicks),
							Tick = startTick,
							TickLength = (int)(endTicks - startTick),
							EndTick = endTicks
						};
						parser.SoloSections.Add(item);
						i = k;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the chord member whose FretMask equals a target bit pattern, or null if no member
	/// matches exactly. The low seven bits (mask 127) are the frets and bits 7–8 (mask 384) are the
	/// open bits.
	/// </summary>
	private static Note GetHighestNote(Note note, bool includeOpen = false)
	{
		uint chordMask = note.ChordFretMask;
		uint targetMask;
		// With includeOpen, any set open bits are taken together as the target rather than a
		// single bit. Otherwise the target is HighestBit of the fret bits; for example, a chord
		// mask of 5 targets the member whose FretMask is 4.
		if (includeOpen && (chordMask & 384) != 0)
		{
			targetMask = chordMask & 384;
		}
		else
		{
			targetMask = NoteMath.HighestBit(chordMask & 127);
		}
		Note.ChordEnumerator chord = note.Chain.GetEnumerator();
		while (chord.MoveNext())
		{
			Note chordNote = chord.CurrentNode;
			if (chordNote.FretMask == targetMask)
			{
				return chordNote;
			}
		}
		return null;
	}

	/// <summary>
	/// Fret bits take priority: the open bits are used only when no fret bit is set and includeOpen
	/// is true. In that case HighestBit, not LowestBit, picks among the open bits. With neither,
	/// the target stays 0 and only a member whose FretMask is 0 can match.
	/// </summary>
	private static Note GetLowestNote(Note note, bool includeOpen = false)
	{
		ushort chordMask = note.ChordFretMask;
		uint fretBits = (uint)(chordMask & 127);
		uint openBits = (uint)(chordMask & 384);
		uint targetMask = 0;
		if (fretBits > 0)
		{
			targetMask = NoteMath.LowestBit(fretBits);
		}
		else if (includeOpen && openBits != 0)
		{
			targetMask = NoteMath.HighestBit(openBits);
		}
		Note.ChordEnumerator chord = note.Chain.GetEnumerator();
		while (chord.MoveNext())
		{
			Note chordNote = chord.CurrentNode;
			if (chordNote.FretMask == targetMask)
			{
				return chordNote;
			}
		}
		return null;
	}

	private static Note GetChordNote(Note note, bool highest = false, bool includeOpen = false)
	{
		if (highest)
		{
			return GetHighestNote(note, includeOpen);
		}
		return GetLowestNote(note, includeOpen);
	}

	/// <summary>
	/// Returns timing for the drum fill phrase that starts exactly on the coda event's tick.
	/// Returns null when there is no coda event or no fill begins on that tick.
	/// </summary>
	public static NoteData BuildCodaSection(List<Note> notes, Chart chart, ChartParser parser)
	{
		if (chart.CodaEvent != null)
		{
			foreach (Bpm phrase in parser.DrumFills)
			{
				if (chart.CodaEvent.Tick == phrase.Tick)
				{
					uint endTick = phrase.Tick + phrase.Length;
					return new NoteData
					{
						Time = phrase.Time,
						Length = parser.ParsedSong.GetTimeBetweenTicks(phrase.Tick, endTick),
						Tick = phrase.Tick,
						TickLength = (int)phrase.Length
					};
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Used when the track has no drum fill phrases; it derives fills from measure boundaries
	/// instead. Each candidate fill runs from halfway through measure i-1 to the start of measure i
	/// and needs a note within 0.25 s of that boundary.
	/// </summary>
	public static List<ChartNote> BuildDrumFillsFromMarkers(List<Note> notes, ChartParser parser)
	{
		List<float> markerTimes = parser.ParsedSong.BeatMap.MeasureTimes;
		List<ChartNote> fills = new List<ChartNote>();
		// An empty note list yields no fills.
		if (notes?.Count == 0)
		{
			return fills;
		}
		int searchStart = 0;
		// Each fill is extended this many ticks past its activation note; the value scales with
		// the chart resolution.
		uint tailTicks = (uint)Mathf.RoundToInt((12f * parser.ParsedSong.ResolutionInt) / ChartConstants.ResolutionDivisor);
		// A successful fill advances i by 4, so fills are at least four measures apart. A miss
		// subtracts 3 first, so the next attempt is just one measure later. With measures every 2
		// s, i=1 checks 1.0–2.0 s: a note at 2.1 s accepts it and moves to i=5, while a note at
		// 2.4 s moves to i=2.
		for (int i = 1; i < markerTimes.Count; i += 4)
		{
			float fillStart = markerTimes[i - 1] + (markerTimes[i] - markerTimes[i - 1]) / 2;
			float fillEnd = markerTimes[i];
			// searchStart only moves forward after a success, so each lookup begins at the
			// previous activation note and the scan stays in tick order.
			int noteIndex = NoteRangeExtensions.FindClosestIndex(notes, parser.ParsedSong.GetTickAtSeconds(fillEnd, true), searchStart);
			if (noteIndex == -1)
			{
				i -= 3;
				continue;
			}
			Note endNote = notes[noteIndex];
			float distance = endNote.Time - fillEnd;
			distance = distance < 0 ? -distance : distance;
			if (distance > 0.25f)
			{
				i -= 3;
				continue;
			}
			searchStart = noteIndex;
			// The activation note is the lowest pad of the closest chord, or its open bits when it
			// has no fret bits. If no chord member matches, no fill is added, but i still advances
			// by 4.
			Note activationNote = GetChordNote(endNote, false, true);
			if (activationNote != null)
			{
				activationNote.flags |= Note.NoteFlags.DRUM_ACTIVATION;
				uint startTick = parser.ParsedSong.GetTickAtSeconds(fillStart, true);
				ChartNote item = new ChartNote
				{
					Time = fillStart,
					Length = parser.ParsedSong.GetTimeBetweenTicks(startTick, activationNote.Tick + tailTicks),
					CurrentNote = activationNote,
					Tick = startTick,
					TickLength = (int)(activationNote.Tick + tailTicks - startTick),
					IsActive = true
				};
				fills.Add(item);
			}
		}
		return fills;
	}

	/// <summary>
	/// Builds one fill per drum fill phrase, skipping the phrase that BuildCodaSection turns into
	/// the coda. The fill starts on the phrase tick and ends tailTicks after the activation note
	/// found near the phrase end.
	/// </summary>
	public static List<ChartNote> BuildDrumFillsFromPhrases(List<Note> notes, Chart chart, ChartParser parser)
	{
		List<ChartNote> fills = new List<ChartNote>(parser.DrumFills.Count);
		// The search window reaches past the phrase end by 6 units, half of the tail's 12, so a
		// note landing slightly late can still end the fill.
		uint searchTicks = (uint)Mathf.RoundToInt((6f * chart.ResolutionInt) / ChartConstants.ResolutionDivisor);
		uint tailTicks = (uint)Mathf.RoundToInt((12f * parser.ParsedSong.ResolutionInt) / ChartConstants.ResolutionDivisor);
		foreach (Bpm fillPhrase in parser.DrumFills)
		{
			if (chart.CodaEvent != null && chart.CodaEvent.Tick == fillPhrase.Tick)
			{
				continue;
			}
			uint phraseEnd = fillPhrase.Tick + fillPhrase.Length;
			// Looks for the note nearest the phrase end, bounded by the phrase start and by the
			// phrase end plus searchTicks.
			Note endNote = NoteRangeExtensions.FindClosestInWindow(notes, phraseEnd, fillPhrase.Tick, phraseEnd + searchTicks, 0);
			if (endNote == null)
			{
				continue;
			}
			Note activationNote = GetChordNote(endNote, false, true);
			if (activationNote != null)
			{
				activationNote.flags |= Note.NoteFlags.DRUM_ACTIVATION;
				ChartNote item = new ChartNote
				{
					Time = fillPhrase.Time,
					Length = parser.ParsedSong.GetTimeBetweenTicks(fillPhrase.Tick, activationNote.Tick + tailTicks),
					CurrentNote = activationNote,
					Tick = fillPhrase.Tick,
					TickLength = (int)(activationNote.Tick - fillPhrase.Tick + tailTicks),
					IsActive = true
				};
				fills.Add(item);
			}
		}
		return fills;
	}

	/// <summary>
	/// Walks notes and SoloSections together in one pass. noteIndex is never reset between
	/// sections, so both lists must be sorted by tick. Notes before a section start are still
	/// consumed by the scan.
	/// </summary>
	public static void MarkSoloNotes(List<Note> notes, ChartParser parser)
	{
		int noteIndex = 0;
		bool isDrums = parser.instrument2 == Chart.Instrument2.Drums || parser.instrument2 == Chart.Instrument2.ProDrums;
		for (int i = 0; i < parser.SoloSections.Count; i++)
		{
			Section section = parser.SoloSections[i];
			Note firstNote = null;
			int noteCount = 0;
			for (; noteIndex < notes.Count; noteIndex++)
			{
				Note note = notes[noteIndex];
				// Slave notes (extra disjoint members on non-drum tracks) are not counted, except
				// on drums, where every note counts.
				if (note.Tick >= section.Tick && (!note.HasSlave || isDrums))
				{
					if (note.Tick >= section.EndTick)
					{
						break;
					}
					if (firstNote == null)
					{
						firstNote = note;
					}
					noteCount++;
				}
			}
			// Sections with no countable notes are removed from parser.SoloSections. The i-- keeps
			// the loop on the section that shifted into this slot.
			if (noteCount == 0)
			{
				parser.SoloSections.RemoveAt(i);
				i--;
				continue;
			}
			section.NoteCount = noteCount;
			// Every chord member of the first counted note gets SOLO_BEGIN.
			Note.ChordEnumerator chord = firstNote.Chain.GetEnumerator();
			while (chord.MoveNext())
			{
				chord.CurrentNode.flags |= Note.NoteFlags.SOLO_BEGIN;
			}
			// noteIndex stops on the first note at or past EndTick, or at the list end, so
			// noteIndex - 1 is the last note inside the section. Its whole chord gets SOLO_END.
			chord = notes[noteIndex - 1].Chain.GetEnumerator();
			while (chord.MoveNext())
			{
				chord.CurrentNode.flags |= Note.NoteFlags.SOLO_END;
			}
		}
	}

	/// <summary>
	/// Out-of-range values map to 3. For 0–3 this is the inverse of IndexToDifficulty.
	/// </summary>
	public static int DifficultyToIndex(Chart.Difficulty2 difficulty)
	{
		switch (difficulty)
		{
			case Chart.Difficulty2.Easy:
				return 0;
			case Chart.Difficulty2.Medium:
				return 1;
			case Chart.Difficulty2.Hard:
				return 2;
			case Chart.Difficulty2.Expert:
				return 3;
			default:
				return 3;
		}
	}

	public static Chart.Difficulty2 IndexToDifficulty(int index)
	{
		switch (index)
		{
			case 0:
				return Chart.Difficulty2.Easy;
			case 1:
				return Chart.Difficulty2.Medium;
			case 2:
				return Chart.Difficulty2.Hard;
			case 3:
				return Chart.Difficulty2.Expert;
			default:
				return Chart.Difficulty2.Expert;
		}
	}

	/// <summary>
	/// Linear scan after startIndex for the next event with the same difficulty index. Returns -1
	/// when none remains.
	/// </summary>
	private static int FindNextMixEvent(List<DrumEvent> mixEvents, int startIndex, int difficultyIndex)
	{
		for (int i = startIndex + 1; i < mixEvents.Count; i++)
		{
			if (mixEvents[i].DifficultyIndex == difficultyIndex)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// For the current difficulty, an event whose text ends in 'd' opens a range. The range closes
	/// at the next same-difficulty event whose text does not end in 'd', and further 'd' events in
	/// between are passed over. Red tom, yellow tom and yellow cymbal notes inside the range get
	/// the DISCO flag.
	/// </summary>
	private static void ApplyDiscoFlips(ChartParser parser)
	{
		List<DrumEvent> mixEvents = parser.DrumMixes;
		int difficultyIndex = DifficultyToIndex(parser.difficulty);
		long lastEndTick = 0;
		for (int i = 0; i < mixEvents.Count; i++)
		{
			DrumEvent mixEvent = mixEvents[i];
			string text = mixEvent.Text;
			// The lastEndTick check stops a 'd' event that lies inside an already processed range
			// from opening an overlapping one.
			if (mixEvent.DifficultyIndex == difficultyIndex && text[text.Length - 1] == 'd' && mixEvent.Tick >= lastEndTick)
			{
				int endIndex = -1;
				int searchIndex = i;
				DrumEvent endEvent = null;
				while (true)
				{
					searchIndex = FindNextMixEvent(mixEvents, searchIndex, difficultyIndex);
					if (searchIndex == -1)
					{
						break;
					}
					endEvent = mixEvents[searchIndex];
					string endText = endEvent.Text;
					if (endText[endText.Length - 1] != 'd')
					{
						endIndex = searchIndex;
						break;
					}
				}
				uint startTick = mixEvent.Tick;
				uint endTick = endEvent != null ? endEvent.Tick : 0u;
				if (endIndex == -1)
				{
					// With no closing event, the range runs past the last note: adding 2 keeps
					// endTick - 1, the bound passed to FindRange, beyond the last note's tick.
					endTick = parser.Notes[parser.Notes.Count - 1].Tick + 2;
				}
				lastEndTick = endTick;
				(int, int) range = IndexRangeFinder.FindRange<ChartNote2>(parser.Notes, startTick, endTick - 1);
				// Only these three types are flagged. BuildNotes later reads IsDisco to swap their
				// snare and cymbal roles.
				for (int k = range.Item1; k < range.Item2; k++)
				{
					ChartNote2.NoteType noteType = parser.Notes[k].Type;
					if (noteType == ChartNote2.NoteType.TOM_RED || noteType == ChartNote2.NoteType.TOM_YELLOW || noteType == ChartNote2.NoteType.CYM_YELLOW)
					{
						parser.Notes[k].Flags |= ChartNote2.NoteFlags.DISCO;
					}
				}
			}
		}
	}

	/// <summary>
	/// For each lane marker, takes the highest pad of the first chord at the marker, plus for
	/// double lanes the lowest pad of the next chord. It then flags every note from there to the
	/// marker end that uses one of those pads. A marker whose range holds only its first note adds
	/// no section and sets no flags.
	/// </summary>
	public static List<DrumLaneSection> BuildDrumLanes(List<Note> notes, ChartParser parser)
	{
		List<DrumLaneSection> lanes = new List<DrumLaneSection>(parser.DrumLanes.Count);
		if (notes.Count == 0)
		{
			return lanes;
		}
		// 127 keeps the search to the low seven pad bits.
		ushort laneMask = 127;
		uint paddingTicks = (uint)Mathf.RoundToInt((12f * parser.ParsedSong.ResolutionInt) / ChartConstants.ResolutionDivisor);
		foreach (PhraseMarker marker in parser.DrumLanes)
		{
			int startIndex = NoteRangeExtensions.FindNextIndexWithFret(notes, marker.Tick - 1, laneMask, 0);
			Note firstNote = notes[startIndex];
			ushort fretMask = GetChordNote(firstNote, true, false).FretMask;
			Note secondNote = null;
			if (marker.IsDouble)
			{
				int secondIndex = NoteRangeExtensions.FindNextIndexWithFret(notes, firstNote.Tick, laneMask, startIndex);
				secondNote = notes[secondIndex];
				Note lowestNote = GetChordNote(secondNote, false, false);
				fretMask |= lowestNote.FretMask;
			}
			// The end is the note before the first one past marker.Tick + marker.Length + 1. When
			// no later note exists, the lane runs to the final note.
			int endIndex = NoteRangeExtensions.FindIndexBeforeNext(notes, marker.Tick + marker.Length + 1, startIndex);
			if (endIndex == -1)
			{
				endIndex = notes.Count() - 1;
			}
			int lastLaneIndex = startIndex;
			if (startIndex != endIndex)
			{
				for (int i = startIndex; i <= endIndex; i++)
				{
					if ((notes[i].FretMask & fretMask) != 0)
					{
						if (marker.IsDouble)
						{
							notes[i].flags |= Note.NoteFlags.DRUMS_LANE_DOUBLE;
						}
						notes[i].flags |= Note.NoteFlags.DRUMS_LANE;
						lastLaneIndex = i;
					}
				}
				// Only the last note matching the lane pads gets DRUMS_LANE_END, not the last note
				// in the range.
				notes[lastLaneIndex].flags |= Note.NoteFlags.DRUMS_LANE_END;
				// The padding widens the section on both sides. For example, a marker at 1000, a
				// last lane note at 1480 and 20 padding ticks give TickLength 480 + 40 = 520.
				DrumLaneSection lane = new DrumLaneSection
				{
					Time = parser.ParsedSong.GetTimeAtTick(marker.Tick - paddingTicks),
					Length = parser.ParsedSong.GetTimeBetweenTicks(marker.Tick - paddingTicks, notes[lastLaneIndex].Tick + paddingTicks),
					FirstNote = firstNote,
					SecondNote = secondNote,
					Tick = marker.Tick,
					TickLength = (int)(notes[lastLaneIndex].Tick - marker.Tick) + (int)paddingTicks * 2,
					IsDouble = marker.IsDouble
				};
				lanes.Add(lane);
			}
		}
		return lanes;
	}

	/// <summary>
	/// GHL instruments combine the button bits of the whole chord. Drums use the single pad of this
	/// chart note. All other instruments, including unknown ones, use the five-fret mask.
	/// </summary>
	private static ushort GetFretMask(ChartNote2 chartNote, StrikeCore.Instrument instrument)
	{
		switch (instrument)
		{
			case StrikeCore.Instrument.GHLGuitar:
			case StrikeCore.Instrument.GHLBass:
			case StrikeCore.Instrument.GHLRhythm:
			case StrikeCore.Instrument.GHLGuitarCoop:
				return GetGhlFretMask(chartNote);
			case StrikeCore.Instrument.Guitar:
			case StrikeCore.Instrument.Bass:
			case StrikeCore.Instrument.Rhythm:
			case StrikeCore.Instrument.GuitarCoop:
			case StrikeCore.Instrument.Keys:
				return GetFiveFretMask(chartNote);
			case StrikeCore.Instrument.Drums:
			case StrikeCore.Instrument.ProDrums:
				return (ushort)GetDrumPad(chartNote);
			default:
				return GetFiveFretMask(chartNote);
		}
	}

	/// <summary>
	/// Each PhraseStart is closed by the next PhraseEnd or PhraseStart. A start with no later
	/// closer is dropped because endTime stays -1.
	/// </summary>
	public static List<VocalPhrase> BuildVocalPhrases(Chart chart)
	{
		List<VocalPhrase> phrases = new List<VocalPhrase>();
		for (int i = 0; i < chart.Events.Count; i++)
		{
			if (chart.Events[i].Type != ChartEvent.EventType.PhraseStart)
			{
				continue;
			}
			double startTime = chart.GetTimeAtTick(chart.Events[i].Tick);
			double endTime = -1;
			uint endTick = 0;
			for (int k = i + 1; k < chart.Events.Count; k++)
			{
				ChartEvent chartEvent = chart.Events[k];
				if (chartEvent.Type == ChartEvent.EventType.PhraseEnd || chartEvent.Type == ChartEvent.EventType.PhraseStart)
				{
					endTick = chartEvent.Tick;
					endTime = chart.GetTimeAtTick(endTick);
					break;
				}
			}
			if (endTime != -1)
			{
				VocalPhrase phrase = new VocalPhrase
				{
					StartTime = startTime,
					EndTime = endTime,
					StartTick = chart.Events[i].Tick,
					EndTick = endTick,
					Length = endTime - startTime
				};
				phrases.Add(phrase);
			}
		}
		// Each phrase rescans every event, so the cost is phrases times events. Lyrics are counted
		// when their tick lies within [StartTick, EndTick] inclusive, but a lyric exactly on the
		// next phrase's StartTick is left to that next phrase. Empty lyrics and "+" are skipped.
		if (phrases.Count > 0)
		{
			for (int i = 0; i < phrases.Count; i++)
			{
				int syllableCount = 0;
				for (int k = 0; k < chart.Events.Count; k++)
				{
					ChartEvent chartEvent = chart.Events[k];
					if (chartEvent.Type == ChartEvent.EventType.LyricText)
					{
						string lyric = chartEvent.Text;
						if (lyric != null && lyric.Length != 0 && !(lyric == "+"))
						{
							uint tick = chartEvent.Tick;
							if (tick >= phrases[i].StartTick && tick <= phrases[i].EndTick && (i >= phrases.Count - 1 || tick != phrases[i + 1].StartTick))
							{
								syllableCount++;
								// Start and end times are both the lyric tick's time, so each
								// syllable has zero duration.
								LyricSyllable syllable = new LyricSyllable
								{
									Text = lyric,
									StartTime = chart.GetTimeAtTick(tick),
									EndTime = chart.GetTimeAtTick(tick)
								};
								phrases[i].Syllables.Add(syllable);
							}
						}
					}
				}
				// Phrases with no syllables are removed. Stepping i back re-examines the phrase
				// that shifted into this index.
				if (syllableCount == 0)
				{
					phrases.RemoveAt(i);
					if (phrases.Count > 0)
					{
						i--;
					}
				}
			}
		}
		return phrases;
	}

	/// <summary>
	/// Only the first chart note of each chord group creates a Note. lastChordRoot is set to that
	/// note, and later entries whose ChordRoot refers to it are skipped. The chord's combined mask
	/// comes from GetFretMask on the root.
	/// </summary>
	public static List<Note> BuildNotes(Chart chart, ChartParser parser, StrikeCore.Instrument instrument, StrikeCore.ControllerType controllerType)
	{
		List<Note> notes = new List<Note>();
		if (parser.Notes.Count == 0)
		{
			return notes;
		}
		// For MIDI charts, sustains at or below resolution/3 ticks get zero Length. With
		// resolution 480, a 160-tick sustain is dropped and a 161-tick one is kept. TickLength
		// still receives the raw SustainTicks.
		int minSustainTicks = (int)chart.ResolutionInt / 3;
		bool isMidiChart = GlobalVariables.instance.trackMetaData.isMIDIChart;
		bool isGuitarController = controllerType == StrikeCore.ControllerType.Guitar;
		ChartNote2 lastChordRoot = null;
		ChartNote2 previousChartNote = null;
		Note previousNote = null;
		if (instrument == StrikeCore.Instrument.Drums || instrument == StrikeCore.Instrument.ProDrums)
		{
			// Disco flags must be set on parser.Notes before the loop reads IsDisco.
			ApplyDiscoFlips(parser);
		}
		foreach (ChartNote2 chartNote in parser.Notes)
		{
			if (!ReferenceEquals(chartNote.ChordRoot, lastChordRoot))
			{
				lastChordRoot = chartNote;
				float sustainTime = 0;
				if (!isMidiChart || (isMidiChart && chartNote.SustainTicks > minSustainTicks))
				{
					sustainTime = chart.GetTimeBetweenTicks(chartNote.Tick, chartNote.Tick + chartNote.SustainTicks);
				}
				Note.NoteFlags noteFlags = Note.NoteFlags.NONE;
				if (chartNote.IsChord)
				{
					noteFlags |= Note.NoteFlags.CHORD;
				}
				if (chartNote.IsDisco)
				{
					noteFlags |= Note.NoteFlags.DRUMS_DISCO;
				}
				if (chartNote.IsFlam)
				{
					noteFlags |= Note.NoteFlags.DRUMS_FLAM;
				}
				// Accent takes precedence, so a note never gets both ACCENT and GHOST.
				if (chartNote.HasDrumsAccent)
				{
					noteFlags |= Note.NoteFlags.DRUMS_ACCENT;
				}
				else if (chartNote.HasDrumsGhost)
				{
					noteFlags |= Note.NoteFlags.DRUMS_GHOST;
				}
				// Inside a disco range the roles swap: a yellow cymbal is treated as SNARE and a
				// red tom as CYMBAL.
				if (chartNote.IsDisco)
				{
					if (chartNote.Type == ChartNote2.NoteType.CYM_YELLOW)
					{
						noteFlags |= Note.NoteFlags.DRUMS_SNARE;
					}
					else if (chartNote.Type == ChartNote2.NoteType.TOM_RED)
					{
						noteFlags |= Note.NoteFlags.DRUMS_CYMBAL;
					}
				}
				else
				{
					if (chartNote.Type == ChartNote2.NoteType.TOM_RED)
					{
						noteFlags |= Note.NoteFlags.DRUMS_SNARE;
					}
					else if (chartNote.HasBasicFrets)
					{
						noteFlags |= Note.NoteFlags.DRUMS_TOM;
					}
					else if (chartNote.HasHighFrets)
					{
						noteFlags |= Note.NoteFlags.DRUMS_CYMBAL;
					}
				}
				ushort fretMask = GetFretMask(chartNote, instrument);
				// Handles a disjoint chart note on the same tick as the previously built note. On
				// a guitar controller it is first merged into an earlier chain member that shares
				// a lane. When the merge succeeds, no Note is created and previousNote stays
				// unchanged.
				if (chartNote.IsDisjoint && previousNote != null && previousChartNote.Tick == chartNote.Tick)
				{
					if (isGuitarController && TryMergeIntoDisjoint(fretMask, previousNote))
					{
						continue;
					}
					previousNote.flags |= Note.NoteFlags.DISJOINT | Note.NoteFlags.EXTENDED_SUSTAIN;
					if (instrument == StrikeCore.Instrument.Drums || instrument == StrikeCore.Instrument.ProDrums)
					{
						noteFlags |= Note.NoteFlags.DISJOINT;
					}
					else
					{
						noteFlags |= Note.NoteFlags.DISJOINT | Note.NoteFlags.SLAVE | Note.NoteFlags.EXTENDED_SUSTAIN;
					}
				}
				Note note = new Note(chartNote.Time, sustainTime, fretMask, chartNote.RawType, noteFlags, chartNote.Tick, (int)chartNote.SustainTicks);
				// The DISJOINT flag added above is what links the new note behind previousNote in
				// the chord chain.
				if (note.IsDisjoint)
				{
					previousNote.NextInChord = note;
					note.PreviousInChord = previousNote;
				}
				notes.Add(note);
				previousNote = note;
				previousChartNote = chartNote;
			}
		}
		// Runs after all notes exist because it compares each sustain with every later note. Solo
		// sections come from text events only for non-MIDI charts.
		MarkExtendedSustains(notes);
		if (!isMidiChart)
		{
			AddSoloSections(parser);
		}
		return notes;
	}

	/// <summary>
	/// The order of passes matters. Lane remapping comes before BuildDrumLanes so lane masks use
	/// the final pads. Fills are built after the modifier passes so DRUM_ACTIVATION lands on notes
	/// that stay in the list. Solo marking runs last so its counts reflect the final notes.
	/// </summary>
	public static PlayerTrack BuildPlayerTrack(BasePlayer player, Chart chart, bool applyStarPower = true)
	{
		StrikeCore.Instrument instrument = player.playerStuff.playerProfile.instrument;
		StrikeCore.ControllerType controllerType = player.playerStuff.playerProfile.controllerType.GetControllerType;
		PlayerProfile profile = player.playerStuff.playerProfile;
		Chart.Instrument2 trackInstrument = profile.ChartInstrument;
		// Pro drums read the Drums track, while BuildNotes still gets profile.instrument, so
		// pro-drums behaviour is kept.
		if (profile.ChartInstrument == Chart.Instrument2.ProDrums)
		{
			trackInstrument = Chart.Instrument2.Drums;
		}
		PlayerTrack track = default(PlayerTrack);
		ChartParser parser = chart.GetTrack(trackInstrument, profile.ChartDifficulty);
		track.Notes = BuildNotes(chart, parser, profile.instrument, controllerType);
		track.DrumLanes = null;
		track.DrumFills = null;
		// With no notes, DrumLanes and DrumFills stay null and CodaSection keeps its default.
		if (track.Notes.Count == 0)
		{
			return track;
		}
		if (profile.IsDrumsInstrument)
		{
			NoteProcessor.RemapExtendedLanes(track.Notes, instrument, GlobalVariables.instance.trackMetaData.forceFiveLane);
			track.DrumLanes = BuildDrumLanes(track.Notes, parser);
			if (!profile.HasModifier(StrikeCore.Modifier.ExtendedSustains))
			{
				NoteProcessor.RemoveDoubleKicks(track.Notes, instrument);
			}
			if (controllerType == StrikeCore.ControllerType.Drums)
			{
				NoteProcessor.ConvertDoubleKicksToKicks(track.Notes, instrument);
			}
			if (instrument != StrikeCore.Instrument.ProDrums)
			{
				NoteProcessor.ShiftUpperLanesDown(track.Notes, instrument);
				NoteProcessor.ClearExtraFlags(track.Notes, instrument);
			}
			else
			{
				NoteProcessor.ApplyDiscoFlip(track.Notes);
			}
			if (profile.HasModifier(StrikeCore.Modifier.PowerChill))
			{
				NoteProcessor.RemoveKicks(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.PowerMidi))
			{
				NoteProcessor.MirrorLanes(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.Shuffle))
			{
				NoteProcessor.CollapseMiddleLanes(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.Randomization))
			{
				NoteProcessor.RandomizeLanes(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.ExtendedSustains))
			{
				NoteProcessor.ConvertAllToKicks(track.Notes, instrument);
			}
			if (parser.DrumFills.Count == 0)
			{
				track.DrumFills = BuildDrumFillsFromMarkers(track.Notes, parser);
			}
			else
			{
				track.DrumFills = BuildDrumFillsFromPhrases(track.Notes, chart, parser);
			}
			NoteProcessor.SplitFlams(track.Notes, track.DrumFills);
		}
		else
		{
			if (profile.HasModifier(StrikeCore.Modifier.PowerChill))
			{
				NoteProcessor.RemoveKicks(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.PowerMidi))
			{
				NoteProcessor.MirrorLanes(track.Notes, instrument);
			}
			if (profile.HasModifier(StrikeCore.Modifier.PowerValue))
			{
				NoteProcessor.AddExtraChordNotes(track.Notes, controllerType);
			}
			// This else-if chain makes these five modifiers mutually exclusive; the first one
			// present wins.
			if (profile.HasModifier(StrikeCore.Modifier.AltStrum))
			{
				NoteProcessor.ForceAllStrums(track.Notes, instrument);
			}
			else if (profile.HasModifier(StrikeCore.Modifier.Randomization))
			{
				NoteProcessor.ForceAllTaps(track.Notes, instrument);
			}
			else if (profile.HasModifier(StrikeCore.Modifier.Shuffle))
			{
				NoteProcessor.ConvertAllToOpenNotes(track.Notes, instrument);
			}
			else if (profile.HasModifier(StrikeCore.Modifier.ExtendedSustains))
			{
				NoteProcessor.ForceAllHopos(track.Notes, instrument);
			}
			else if (profile.HasModifier(StrikeCore.Modifier.NoExt))
			{
				NoteProcessor.ConvertHoposToTaps(track.Notes, instrument);
			}
		}
		List<ChartLane> starPowerPhrases = parser.StarPowerPhrases;
		// Star power is applied only when requested and the track has phrases, which
		// ApplyStarPower needs because it dereferences spPhrase.
		applyStarPower = (starPowerPhrases.Count > 0) & applyStarPower;
		if (applyStarPower)
		{
			ApplyStarPower(track.Notes, starPowerPhrases);
		}
		MarkSoloNotes(track.Notes, parser);
		track.CodaSection = BuildCodaSection(track.Notes, chart, parser);
		return track;
	}

	/// <summary>
	/// Moves one cursor through phrases sorted by tick while walking the notes in order. Each
	/// phrase covers [Tick, Tick + Length).
	/// </summary>
	public static void ApplyStarPower(List<Note> notes, List<ChartLane> starPowerPhrases)
	{
		StarPowerState state;
		state.spPhrases = starPowerPhrases;
		state.currentStarpowerIndex = 0;
		state.spPhrase = null;
		state.spEnd = 0u;
		LoadStarPowerPhrase(ref state);
		for (int i = 0; i < notes.Count; i++)
		{
			Note note = notes[i];
			Note nextNote = notes.Count > i + 1 ? notes[i + 1] : null;
			// Skips every phrase that ends at or before this note. Once the index passes the end,
			// LoadStarPowerPhrase keeps the last phrase, so later notes fail the spEnd test.
			while (note.Tick >= state.spEnd && state.currentStarpowerIndex < state.spPhrases.Count)
			{
				state.currentStarpowerIndex++;
				LoadStarPowerPhrase(ref state);
			}
			// For a phrase at tick 1920 with length 960, notes from 1920 to 2879 are flagged and a
			// note at 2880 is not.
			if (note.Tick >= state.spPhrase.Tick && note.Tick < state.spEnd)
			{
				note.flags |= Note.NoteFlags.STAR_POWER;
				// The last note of a phrase is the one with no next note or whose next note is
				// past the end. Its whole chord gets STAR_POWER_END.
				if (nextNote == null || nextNote.Tick >= state.spEnd)
				{
					Note.ChordEnumerator chord = note.Chain.GetEnumerator();
					while (chord.MoveNext())
					{
						chord.CurrentNode.flags |= Note.NoteFlags.STAR_POWER_END;
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds the difficulty indices passed to RegisterDrumMix; registering an index twice has no
	/// effect.
	/// </summary>
	private static readonly HashSet<int> drumMixDifficulties = new HashSet<int>();

	public static void RegisterDrumMix(int difficultyIndex)
	{
		drumMixDifficulties.Add(difficultyIndex);
	}

	/// <summary>
	/// DrumLanes and DrumFills are null for non-drum or empty tracks. CodaSection is null when the
	/// chart has no coda.
	/// </summary>
	public struct PlayerTrack
	{
		public List<Note> Notes;
		public List<DrumLaneSection> DrumLanes;
		public List<ChartNote> DrumFills;
		public NoteData CodaSection;
	}

	/// <summary>
	/// Cursor state for ApplyStarPower. spEnd is the exclusive end tick of spPhrase.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct StarPowerState
	{
		public int currentStarpowerIndex;

		public List<ChartLane> spPhrases;

		public ChartLane spPhrase;

		public uint spEnd;
	}

	/// <summary>
	/// Folds bits 3–5 onto bits 0–2, keeps bits 0–2, then masks the result to four bits. For
	/// example, 9 gives 1, 16 gives 2, 64 gives 8, and 128 gives 0.
	/// </summary>
	internal static Note.LaneFlags ToLaneFlags(ushort fretMask)
	{
		return (Note.LaneFlags)((ushort)((ushort)(0 | (fretMask >> 3)) | (ushort)(fretMask & 7)) & 15);
	}

	/// <summary>
	/// Walks back along PreviousInChord from lastNote and ORs the mask into the first note that
	/// shares a lane. The byte cast keeps only the low eight bits. Returns false when no chain
	/// member shares a lane.
	/// </summary>
	private static bool TryMergeIntoDisjoint(ushort fretMask, Note lastNote)
	{
		Note.LaneFlags lanes = ToLaneFlags(fretMask);
		for (Note note = lastNote; note != null; note = note.PreviousInChord)
		{
			if ((ToLaneFlags(note.FretMask) & lanes) != 0)
			{
				note.FretMask |= (byte)fretMask;
				return true;
			}
		}
		return false;
	}

	private static ushort GetGhlFretMask(ChartNote2 chartNote)
	{
		ushort fretMask = 0;
		foreach (ChartNote2 chordNote in chartNote.GetChord())
		{
			fretMask |= (ushort)ToButtonFlags(chordNote.Type);
		}
		return fretMask;
	}

	/// <summary>
	/// When bit 5 (32) is set, the result is 64 alone and all other bits are dropped. Otherwise the
	/// mask is returned unchanged.
	/// </summary>
	private static ushort GetFiveFretMask(ChartNote2 chartNote)
	{
		int fretMask = chartNote.FretMask;
		if ((fretMask & 32) != 0)
		{
			return 64;
		}
		return (ushort)fretMask;
	}

	/// <summary>
	/// Maps one chart note to one pad. Unlisted types give None.
	/// </summary>
	private static Note.DrumPads GetDrumPad(ChartNote2 chartNote)
	{
		switch (chartNote.Type)
		{
			case ChartNote2.NoteType.DOUBLEKICK_ORANGE:
				return Note.DrumPads.DoubleKickOrange;
			case ChartNote2.NoteType.KICK_ORANGE:
				return Note.DrumPads.KickOrange;
			case ChartNote2.NoteType.TOM_RED:
				return Note.DrumPads.TomRed;
			case ChartNote2.NoteType.TOM_YELLOW:
				return Note.DrumPads.TomYellow;
			case ChartNote2.NoteType.TOM_BLUE:
				return Note.DrumPads.TomBlue;
			case ChartNote2.NoteType.TOM_GREEN:
				return Note.DrumPads.TomGreen;
			case ChartNote2.NoteType.CYM_YELLOW:
				return Note.DrumPads.CymbalYellow;
			case ChartNote2.NoteType.CYM_BLUE:
				return Note.DrumPads.CymbalBlue;
			case ChartNote2.NoteType.CYM_GREEN:
				return Note.DrumPads.CymbalGreen;
			case ChartNote2.NoteType.FIVELANE_DRUM_GREEN:
				return Note.DrumPads.FiveLaneGreen;
			default:
				return Note.DrumPads.None;
		}
	}

	/// <summary>
	/// Rebuilds solo sections for a note list that may have been trimmed. Sections lying entirely
	/// outside the notes' tick span are skipped. searchStart carries forward, so both lists must be
	/// in tick order.
	/// </summary>
	public static List<Section> GetSoloSections(Chart chart, List<Note> notes, Chart.Instrument2 instrument, Chart.Difficulty2 difficulty)
	{
		List<Section> trackSections = chart.GetTrack(instrument, difficulty).SoloSections;
		bool isDrums = instrument == Chart.Instrument2.Drums || instrument == Chart.Instrument2.ProDrums;
		List<Section> sections = new List<Section>();
		if (notes.Count == 0)
		{
			return sections;
		}
		int searchStart = 0;
		uint firstTick = notes[0].Tick;
		Note lastNote = notes[notes.Count - 1];
		uint lastTick = lastNote.Tick + (uint)lastNote.TickLength;
		foreach (Section section in trackSections)
		{
			if (section.EndTick < firstTick || section.Tick > lastTick)
			{
				continue;
			}
			int noteCount = 0;
			bool inSolo = false;
			Note soloStart = null;
			foreach (var item in NoteRangeExtensions.EnumerateIndexedTickRange(notes, section.Tick, section.EndTick, searchStart))
			{
				int index = item.Item1;
				Note note = item.Item2;
				// Counting starts at the first SOLO_BEGIN note in the section's range. Non-slave
				// notes are counted until a SOLO_END note closes it. A range with no SOLO_END adds
				// nothing.
				if (note.HasSoloBegin && !inSolo)
				{
					inSolo = true;
					soloStart = note;
				}
				if (!inSolo)
				{
					continue;
				}
				searchStart = index;
				if (!note.HasSlave)
				{
					noteCount++;
				}
				// On drums, a SOLO_END on a multi-note chord closes the solo only at the chord's
				// last member, so every member is counted first.
				if (isDrums && note.ChordSize != 1 && note.NextInChord != null)
				{
					continue;
				}
				if (!note.HasSoloEnd)
				{
					continue;
				}
				// When the count differs from the stored NoteCount, a new section spans from the
				// solo start to the end note's tail. For example, a start at 1000 and an end note
				// at 1900 with length 120 give TickLength 1020 and EndTick 2020.
				if (noteCount != section.NoteCount)
				{
					Section trimmed = new Section
					{
						Time = soloStart.Time,
						Duration = (note.Time + note.Length) - soloStart.Time,
						NoteCount = noteCount,
						Tick = soloStart.Tick,
						TickLength = (int)((long)note.Tick + note.TickLength - (long)soloStart.Tick)
					};
					trimmed.EndTick = trimmed.Tick + (uint)trimmed.TickLength;
					sections.Add(trimmed);
				}
				else
				{
					sections.Add(section);
				}
				break;
			}
		}
		return sections;
	}

	/// <summary>
	/// Returns notes with ticks in [startTick, endTick]. Solo state is tracked from the list start,
	/// including notes before startTick. When the range begins mid-solo, the first returned note's
	/// chord gets SOLO_BEGIN. When it ends mid-solo, the last returned note's chord gets SOLO_END.
	/// These flags are written onto the shared Note objects.
	/// </summary>
	public static List<Note> GetNotesInRange(List<Note> notes, uint startTick, uint endTick)
	{
		List<Note> result = new List<Note>();
		bool solo = false;
		bool soloMarked = false;
		foreach (Note note in notes)
		{
			if (note.Tick > endTick)
			{
				break;
			}
			if (!solo && note.HasSoloBegin)
			{
				solo = true;
				soloMarked = false;
			}
			if (solo && note.HasSoloEnd)
			{
				solo = false;
			}
			if (note.Tick < startTick)
			{
				continue;
			}
			if (solo)
			{
				if (!soloMarked)
				{
					if (!note.HasSoloBegin)
					{
						soloMarked = true;
						Note.ChordEnumerator chord = note.Chain.GetEnumerator();
						while (chord.MoveNext())
						{
							chord.CurrentNode.flags |= Note.NoteFlags.SOLO_BEGIN;
						}
					}
				}
				if (note.HasSoloBegin)
				{
					soloMarked = true;
				}
				if (note.HasSoloEnd)
				{
					solo = false;
				}
			}
			result.Add(note);
		}
		// Still inside a solo after the loop means the range cut the solo short, so the last
		// returned chord is closed here.
		if (result.Count > 0 && solo)
		{
			Note.ChordEnumerator chord = result[result.Count - 1].Chain.GetEnumerator();
			while (chord.MoveNext())
			{
				chord.CurrentNode.flags |= Note.NoteFlags.SOLO_END;
			}
		}
		return result;
	}

	/// <summary>
	/// Flags a sustained note and any later note that starts strictly inside its sustain. A
	/// zero-tick-length note starting at or before the sustain end is flagged too. For a note at 0
	/// ending at 480, notes at 240 or at 480 with length 0 are flagged, but one at 480 with length
	/// 120 is not.
	/// </summary>
	private static void MarkExtendedSustains(List<Note> notes)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			Note note = notes[i];
			// Notes whose time Length is zero are skipped, including short MIDI sustains that
			// still have a nonzero TickLength.
			if (note.Length == 0)
			{
				continue;
			}
			uint endTick = (uint)((int)note.Tick + note.TickLength);
			for (int k = i + 1; k < notes.Count; k++)
			{
				Note other = notes[k];
				if (other.Tick > endTick)
				{
					break;
				}
				if ((other.Tick > note.Tick && other.Tick < endTick) || (other.TickLength == 0 && other.Tick <= endTick))
				{
					note.flags |= Note.NoteFlags.EXTENDED_SUSTAIN;
					other.flags |= Note.NoteFlags.EXTENDED_SUSTAIN;
				}
			}
		}
	}

	/// <summary>
	/// An index past the end leaves the previous phrase and spEnd loaded.
	/// </summary>
	private static void LoadStarPowerPhrase(ref StarPowerState state)
	{
		if (state.currentStarpowerIndex > state.spPhrases.Count - 1)
		{
			return;
		}
		state.spPhrase = state.spPhrases[state.currentStarpowerIndex];
		state.spEnd = state.spPhrase.Tick + state.spPhrase.Length;
	}
}
