/*
 * Rewrites a chart's note list in place, one transform per public method. The transforms cover
 * note techniques (strum, hopo, tap), the lane bitmasks held in FretMask, drum flags and kicks,
 * and the NextInChord/PreviousInChord links between notes of one chord. Most methods choose masks
 * from the instrument value and compare a note's FretMask with its ChordFretMask to see which
 * other lanes its chord holds. Methods that delete notes null out slots while iterating and call
 * RemoveAll afterwards, while SplitFlams inserts copies directly after their source note and steps
 * over them. RandomizeLanes reseeds UnityEngine.Random from the track checksum, and several
 * methods treat a run of adjacent notes with the same Tick as one chord.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System;

public static class NoteProcessor
{
    /// <summary>
    /// Gives the lane bits treated as the open note for each instrument: 64 for both guitar-style
    /// groups, 384 (128 + 256) for the two drum instruments, and 0 for any other instrument value.
    /// A 0 result matters to callers: ConvertAllToOpenNotes then clears every mask, and
    /// RandomizeLanes' open-note test passes for every note.
    /// </summary>
    private static ushort GetOpenNoteMask(StrikeCore.Instrument instrument)
    {
        switch (instrument)
        {
            case StrikeCore.Instrument.GUITAR_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_LEFTY_FLIP:
            case StrikeCore.Instrument.GUITAR_5_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_5_LEFTY_FLIP:
                return 64;
            case StrikeCore.Instrument.VOCALS:
            case StrikeCore.Instrument.KEYS:
            case StrikeCore.Instrument.GUITAR:
            case StrikeCore.Instrument.BASS:
            case StrikeCore.Instrument.GUITAR_5:
                return 64;
            case StrikeCore.Instrument.DRUMS:
            case StrikeCore.Instrument.DRUMS_PRO:
                return 384;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Drum instruments are returned untouched. Only notes whose IsHopo is true become taps; every
    /// other note keeps its kind.
    /// </summary>
    public static void ConvertHoposToTaps(List<Note> notes, StrikeCore.Instrument instrument)
    {
        if (instrument == StrikeCore.Instrument.DRUMS || instrument == StrikeCore.Instrument.DRUMS_PRO)
        {
            return;
        }
        foreach (Note note in notes)
        {
            if (note.IsHopo == true)
            {
                note.kind = ChartNote2.Technique.Tap;
            }
        }
    }

    /// <summary>
    /// Overwrites the kind of every note with Strum whatever it was before; drum instruments are
    /// skipped entirely, so their notes keep their kind.
    /// </summary>
    public static void ForceAllStrums(List<Note> notes, StrikeCore.Instrument instrument)
    {
        if (instrument == StrikeCore.Instrument.DRUMS || instrument == StrikeCore.Instrument.DRUMS_PRO)
        {
            return;
        }
        foreach (Note note in notes)
        {
            note.kind = ChartNote2.Technique.Strum;
        }
    }

    /// <summary>
    /// Same drum guard as ForceAllStrums, but every note becomes a Hopo.
    /// </summary>
    public static void ForceAllHopos(List<Note> notes, StrikeCore.Instrument instrument)
    {
        if (instrument == StrikeCore.Instrument.DRUMS || instrument == StrikeCore.Instrument.DRUMS_PRO)
        {
            return;
        }
        foreach (Note note in notes)
        {
            note.kind = ChartNote2.Technique.Hopo;
        }
    }

    /// <summary>
    /// Same drum guard as ForceAllStrums, but every note becomes a Tap.
    /// </summary>
    public static void ForceAllTaps(List<Note> notes, StrikeCore.Instrument instrument)
    {
        if (instrument == StrikeCore.Instrument.DRUMS || instrument == StrikeCore.Instrument.DRUMS_PRO)
        {
            return;
        }
        foreach (Note note in notes)
        {
            note.kind = ChartNote2.Technique.Tap;
        }
    }

    /// <summary>
    /// Any note touching bits 4–6 (mask 112) has its whole mask shifted down three bits, so 16
    /// becomes 2, 32 becomes 4 and 64 becomes 8. Low bits on the same note shift too: 17 (1 + 16)
    /// becomes 2 and loses bit 0. Masks with no bit in 112, such as 1 or 0x200, keep their value.
    /// RemapExtendedLanes relies on this shift running before its own switch.
    /// </summary>
    public static void ShiftUpperLanesDown(List<Note> notes, StrikeCore.Instrument instrument)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            if ((notes[index].FretMask & 112) != 0)
            {
                notes[index].FretMask = (ushort)((int)notes[index].FretMask >> 3);
            }
        }
    }

    /// <summary>
    /// Strips only the ghost and accent drum flags, on every note and for any instrument; all other
    /// flags survive because the mask is the complement of those two.
    /// </summary>
    public static void ClearExtraFlags(List<Note> notes, StrikeCore.Instrument instrument)
    {
        Note.NoteFlags keptFlags = ~(Note.NoteFlags.DRUMS_GHOST | Note.NoteFlags.DRUMS_ACCENT);
        for (int index = 0; index < notes.Count; index++)
        {
            notes[index].flags = notes[index].flags & keptFlags;
        }
    }

    /// <summary>
    /// Acts only on notes whose mask is exactly 2 or exactly 0x20; any other mask, including chords
    /// that contain those bits, passes through. The target depends on which lanes the note's chord
    /// already holds. For example, a note on 2 whose ChordFretMask is 34 (2 + 32) moves to 1, while
    /// one whose chord is 3 (1 + 2) moves to 4.
    /// </summary>
    public static void CollapseMiddleLanes(List<Note> notes, StrikeCore.Instrument instrument)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            switch (notes[index].FretMask)
            {
                case 0x0002:
                    if (((notes[index].ChordFretMask & 4) != 0) || ((notes[index].ChordFretMask & 32) != 0))
                    {
                        notes[index].FretMask = 1;
                        continue;
                    }
                    notes[index].FretMask = 4;
                    continue;

                case 0x0020:
                    // A note on 0x20 moves to 16 when its chord also holds 8 or 64, and to 64
                    // otherwise.
                    if (((notes[index].ChordFretMask & 8) != 0) || ((notes[index].ChordFretMask & 64) != 0))
                    {
                        notes[index].FretMask = 16;
                        continue;
                    }
                    notes[index].FretMask = 64;
                    continue;
            }
        }
    }

    /// <summary>
    /// Remaps lanes only when some note's mask is exactly 0x200 or forceRemap is true; otherwise
    /// the list is unchanged. The two passes run in a fixed order: ShiftUpperLanesDown first folds
    /// 16, 32 and 64 onto 2, 4 and 8, and the switch then reads those shifted values. So a note
    /// that began on 64 arrives as 8 and ends on 64, one that began on 16 arrives as 2 and ends on
    /// 16, and one that began on 32 stays on 4.
    /// </summary>
    public static void RemapExtendedLanes(List<Note> notes, StrikeCore.Instrument instrument, bool forceRemap = false)
    {
        bool hasExtendedLane = forceRemap;
        for (int index = 0; index < notes.Count; index++)
        {
            // One note on exactly 0x200 is enough; the scan stops at the first one.
            if (notes[index].FretMask == 0x200)
            {
                hasExtendedLane = true;
                break;
            }
        }
        if (hasExtendedLane == true)
        {
            ShiftUpperLanesDown(notes, instrument);
            for (int index = 0; index < notes.Count; index++)
            {
                // Only the exact values listed here change; 3 and any unlisted mask, such as 5,
                // keep their value. Notes that were already on 2 or 8 before the shift get the
                // same treatment as shifted ones, so 2 becomes 16 and 8 becomes 64.
                switch (notes[index].FretMask)
                {
                    case 0x0003:
                        continue;
                    case 0x0008:
                        notes[index].FretMask = 64;
                        continue;
                    case 0x0004:
                        notes[index].FretMask = 4;
                        continue;
                    case 0x0002:
                        notes[index].FretMask = 16;
                        continue;
                    case 0x0001:
                    {
                        notes[index].FretMask = 1;
                        continue;
                    }

                    case 0x0200:
                    {
                        // A note on 0x200 goes to 4 if its chord holds 8 or 64, and to 8
                        // otherwise.
                        if (((notes[index].ChordFretMask & 8) != 0) || ((notes[index].ChordFretMask & 64) != 0))
                        {
                            notes[index].FretMask = 4;
                            continue;
                        }
                        notes[index].FretMask = 8;
                        continue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only notes flagged DRUMS_DISCO whose mask is exactly 1, 2 or 16 change: 1 becomes 16, and
    /// both 2 and 16 become 1. Notes without the flag, and flagged notes with any other mask, are
    /// left alone. No instrument is checked here.
    /// </summary>
    public static void ApplyDiscoFlip(List<Note> notes)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            if ((notes[index].flags & Note.NoteFlags.DRUMS_DISCO) != 0)
            {
                switch (notes[index].FretMask)
                {
                    case 0x0001:
                        notes[index].FretMask = 16;
                        continue;

                    case 0x0002:
                    case 0x0010:
                        notes[index].FretMask = 1;
                        continue;
                }
            }
        }
    }

    /// <summary>
    /// Turns each qualifying flam into two adjacent notes, the original plus a copy on a
    /// neighbouring lane, linked as a chord. A flam qualifies when it has DRUMS_FLAM and no bit in
    /// 384, and is either not disjoint, or has a ChordSize of 2 or less with a chord holding bit
    /// 128 or 256. Because &amp;&amp; binds tighter than ||, the size test belongs only to the
    /// second alternative. activationNotes is consumed in order, one entry per split note carrying
    /// DRUM_ACTIVATION, so it needs at least that many entries.
    /// </summary>
    public static void SplitFlams(List<Note> notes, List<ChartNote> activationNotes)
    {
        // Records the index of each inserted copy so the loop does not split it again. Stored
        // indices stay valid because later insertions only happen further along the list.
        Dictionary<int, bool> insertedFlamIndices = new Dictionary<int, bool>(500);
        int activationIndex = 0;
        for (int index = 0; index < notes.Count; index++)
        {
            if (insertedFlamIndices.ContainsKey(index) == false && ((notes[index].flags & Note.NoteFlags.DRUMS_FLAM) != 0) && ((notes[index].FretMask & (256 + 128)) == 0))
            {
                if (!(notes[index].IsDisjoint == true) || notes[index].ChordSize <= 2 && ((notes[index].ChordFretMask & (256 + 128)) != 0))
                {
                    // The original is marked CHORD, DISJOINT and EXTENDED_SUSTAIN before the copy
                    // is made; the copy then has EXTENDED_SUSTAIN cleared from its flags.
                    notes[index].flags |= Note.NoteFlags.CHORD | Note.NoteFlags.DISJOINT | Note.NoteFlags.EXTENDED_SUSTAIN;
                    Note note = new Note(notes[index]);
                    note.flags = note.flags & ~Note.NoteFlags.EXTENDED_SUSTAIN;
                    // The activation flag moves from the original to the copy, and the next unused
                    // activationNotes entry is pointed at the copy, so activationIndex advances
                    // once per moved activation.
                    if ((notes[index].flags & Note.NoteFlags.DRUM_ACTIVATION) != 0)
                    {
                        notes[index].flags = notes[index].flags & ~Note.NoteFlags.DRUM_ACTIVATION;
                        note.flags |= Note.NoteFlags.DRUM_ACTIVATION;
                        activationNotes[activationIndex].CurrentNote = note;
                        activationIndex++;
                    }
                    // Picks lanes from the original's single lane: 1 gives copy 2; 2 gives copy 4;
                    // 4 gives original 2 and copy 8; 8 gives original 4 and copy 8; 16 gives copy
                    // 32; 32 gives copy 64; 64 gives original 32 and copy 64. Any other mask hits
                    // default, which continues the outer loop and skips the linking and insertion
                    // below for this note.
                    switch (notes[index].FretMask)
                    {
                        case 0x0001:
                            note.FretMask = 0x0002;
                            break;
                        case 0x0002:
                            note.FretMask = 0x0004;
                            break;
                        case 0x0004:
                            notes[index].FretMask = 0x0002;
                            note.FretMask = 0x0008;
                            break;
                        case 0x0008:
                            notes[index].FretMask = 0x0004;
                            note.FretMask = 0x0008;
                            break;
                        case 0x0010:
                            note.FretMask = 0x0020;
                            break;
                        case 0x0020:
                            note.FretMask = 0x0040;
                            break;
                        case 0x0040:
                            notes[index].FretMask = 0x0020;
                            note.FretMask = 0x0040;
                            break;
                        default:
                            continue;
                    }
                    // The original's NextInChord is replaced by the copy, and the copy's
                    // PreviousInChord points back at the original.
                    notes[index].NextInChord = note;
                    note.PreviousInChord = notes[index];
                    notes.Insert(index + 1, note);
                    insertedFlamIndices[index + 1] = true;
                    // Steps over the freshly inserted copy so the next pass reaches the following
                    // original note.
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Deletes notes whose mask is exactly 0x100; notes with 0x100 plus other bits stay. Each
    /// removed note is first unlinked by joining its PreviousInChord and NextInChord to each other,
    /// so chord chains skip it. Slots are nulled during the loop and removed in one RemoveAll pass
    /// afterwards, which keeps index positions fixed while iterating.
    /// </summary>
    public static void RemoveDoubleKicks(List<Note> notes, StrikeCore.Instrument instrument)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            if (notes[index].FretMask == 0x0100)
            {
                if (notes[index].PreviousInChord != null)
                {
                    notes[index].PreviousInChord.NextInChord = notes[index].NextInChord;
                }
                if (notes[index].NextInChord != null)
                {
                    notes[index].NextInChord.PreviousInChord = notes[index].PreviousInChord;
                }
                notes[index] = null;
            }
        }
        notes.RemoveAll((Note n) => n == null);
    }

    /// <summary>
    /// Moves every note on exactly 0x100 to 0x80. No slot is nulled here, so the RemoveAll pass
    /// only drops null entries the list already held.
    /// </summary>
    public static void ConvertDoubleKicksToKicks(List<Note> notes, StrikeCore.Instrument instrument)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            if (notes[index].FretMask == 0x0100)
            {
                notes[index].FretMask = 0x0080;
            }
        }
        notes.RemoveAll((Note n) => n == null);
    }

    /// <summary>
    /// Same unlink-then-null pattern as RemoveDoubleKicks, applied to notes whose mask is exactly
    /// 0x80.
    /// </summary>
    public static void RemoveKicks(List<Note> notes, StrikeCore.Instrument instrument)
    {
        for (int index = 0; index < notes.Count; index++)
        {
            Note note = notes[index];
            if (note.FretMask == 0x0080)
            {
                if (note.PreviousInChord != null)
                {
                    note.PreviousInChord.NextInChord = note.NextInChord;
                }
                if (note.NextInChord != null)
                {
                    note.NextInChord.PreviousInChord = note.PreviousInChord;
                }
                notes[index] = null;
            }
        }
        notes.RemoveAll((Note n) => n == null);
    }

    /// <summary>
    /// Keeps one note per tick, moves it to mask 0x80 and clears its chord links. It depends on
    /// notes at one tick being adjacent, because a note is dropped when its Tick equals that of the
    /// last kept note. For Ticks 0, 0, 120, 120, 240, only the notes at positions 0, 2 and 4
    /// survive.
    /// </summary>
    public static void ConvertAllToKicks(List<Note> notes, StrikeCore.Instrument instrument)
    {
        uint lastTick = 0;
        for (int index = 0; index < notes.Count; index++)
        {
            Note note = notes[index];
            // The index != 0 test is needed because lastTick starts at 0; without it, a first note
            // at tick 0 would be dropped as a duplicate.
            if (lastTick == note.Tick && index != 0)
            {
                notes[index] = null;
            }
            else
            {
                lastTick = note.Tick;
                if (note.FretMask != 0x0080)
                {
                    note.FretMask = 0x0080;
                }
                // Clearing both links on each kept note means no survivor points at a dropped note
                // from its tick.
                if (note.NextInChord != null)
                {
                    note.NextInChord = null;
                }
                if (note.PreviousInChord != null)
                {
                    note.PreviousInChord = null;
                }
            }
        }
        notes.RemoveAll((Note n) => n == null);
    }

    /// <summary>
    /// Sets every note, drums included, to the mask GetOpenNoteMask gives for this instrument and
    /// to Strum; for an instrument that maps to 0, every mask becomes 0.
    /// </summary>
    public static void ConvertAllToOpenNotes(List<Note> notes, StrikeCore.Instrument instrument)
    {
        ushort openMask = GetOpenNoteMask(instrument);
        foreach (Note note in notes)
        {
            note.FretMask = openMask;
            note.kind = ChartNote2.Technique.Strum;
        }
    }

    /// <summary>
    /// Reassigns the lanes of eligible notes at random while keeping each note's lane count.
    /// Eligible means no bit in the instrument's open mask and, outside drums, no extended sustain
    /// and a mask other than every lane (fullMask). Non-drum parts avoid repeating the previous
    /// randomized note's lanes. Drums avoid lanes already drawn at the same tick on either row, and
    /// copy lane positions when a chord matches the shape held in earlierChord.
    /// </summary>
    public static void RandomizeLanes(List<Note> notes, StrikeCore.Instrument instrument)
    {
        BitRange laneRange = new BitRange();
        int seed = 0;
        string checksum = GlobalVariables.instance.trackMetaData.checksumString;
        for (int index = 0; index < checksum.Length; index++)
        {
            // The seed is the sum of the checksum's character codes, so the same chart gives the
            // same lanes on every run. For example, "ab" gives 97 + 98 = 195 and an empty string
            // gives 0; different strings with equal sums share a seed.
            seed += checksum[index];
        }
        // InitState resets UnityEngine.Random's shared global state, so any other code using it
        // afterwards continues from this seed.
        UnityEngine.Random.InitState(seed);
        // Across notes, previousLanes holds the lanes to avoid (non-drum) or copy from (drums),
        // and currentLanes collects every lane drawn at the current drum tick. After each new drum
        // tick, previousChord holds that tick's chord shape (ChordFretMask & 127) and earlierChord
        // the shape of the tick before.
        ushort previousLanes = 0;
        ushort earlierChord = 0;
        ushort currentLanes = 0;
        uint lastTick = 0;
        ushort previousChord = 0;
        bool isDrums = instrument == StrikeCore.Instrument.DRUMS_PRO ||
                instrument == StrikeCore.Instrument.DRUMS;
        // The lane count becomes the exclusive upper bound for random bit indices; an instrument
        // not listed leaves range at 0.
        switch (instrument)
        {
            case StrikeCore.Instrument.GUITAR_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_LEFTY_FLIP:
            case StrikeCore.Instrument.GUITAR_5_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_5_LEFTY_FLIP:
                laneRange.range = 6;
                break;
            case StrikeCore.Instrument.VOCALS:
            case StrikeCore.Instrument.KEYS:
            case StrikeCore.Instrument.GUITAR:
            case StrikeCore.Instrument.BASS:
            case StrikeCore.Instrument.GUITAR_5:
                laneRange.range = 5;
                break;
            case StrikeCore.Instrument.DRUMS_PRO:
                laneRange.range = 7;
                break;
            case StrikeCore.Instrument.DRUMS:
                laneRange.range = 4;
                break;
        }
        // fullMask has one bit per lane; for example, range 5 gives (1 << 5) - 1 = 31.
        ushort fullMask = (ushort)((1 << laneRange.range) - 1);
        ushort openMask = GetOpenNoteMask(instrument);
        foreach (Note note in notes)
        {
            if ((ushort)(note.FretMask & openMask) == 0)
            {
                // Because && binds tighter than ||, drum notes pass whenever they hold no open
                // bit, while other notes also need no extended sustain and a mask short of
                // fullMask.
                if (isDrums == true || !(note.HasExtendedSustain == true) && note.FretMask != fullMask)
                {
                    int laneCount = NoteMath.PopCount(note.FretMask);
                    ushort lanes = 0;
                    // Only bits 0–6 of the chord take part in the shape comparison, so bits 7 and
                    // 8 are ignored.
                    ushort chordMask = (ushort)(note.ChordFretMask & 127);
                    // When a drum chord has the same shape as earlierChord, the note keeps its
                    // relative position instead of drawing afresh. It finds the rank of its own
                    // lane among the chord's set bits and takes what GetNthBit gives for that rank
                    // in previousLanes. For example, in chord 5 (1 + 4) a note on 4 has rank 1. If
                    // the note's mask matches none of those single bits, lanes stays 0.
                    if ((isDrums == true) && (earlierChord != 0) &&
                        (earlierChord == chordMask))
                    {
                        int bitIndex = 0;
                        NoteMath.BitSetEnumerator bits = NoteMath.EnumerateBits(chordMask).GetEnumerator();
                        while (bits.MoveNext())
                        {
                            if (bits.Current == note.FretMask)
                            {
                                lanes = NoteMath.GetNthBit(previousLanes, bitIndex);
                                break;
                            }
                            bitIndex++;
                        }
                    }
                    else
                    {
                        // Redraws until the rule holds. For drums, the draw must miss every lane
                        // already used at this tick, widened by ToPadAndCymbalBits so a lane on
                        // one row also blocks its partner on the other. For other parts, it only
                        // has to differ from the previous note's lanes.
                        do
                        {
                            lanes = PickRandomLanes(laneCount, ref laneRange);
                        }
                        while (isDrums
                            ? (lanes & ToPadAndCymbalBits(currentLanes)) != 0
                            : previousLanes == lanes);
                    }
                    // A drum note at the same tick as the last randomized note adds its lanes to
                    // currentLanes, while a new tick rolls currentLanes into previousLanes and
                    // previousChord into earlierChord. lastTick starts at 0, so a first drum note
                    // at tick 0 joins the current tick.
                    if (isDrums == true)
                    {
                        if (lastTick == note.Tick)
                        {
                            currentLanes |= lanes;
                        }
                        else
                        {
                            previousLanes = currentLanes;
                            currentLanes = lanes;
                            earlierChord = previousChord;
                            previousChord = chordMask;
                        }
                    }
                    else
                    {
                        previousLanes = lanes;
                    }
                    note.FretMask = lanes;
                    lastTick = note.Tick;
                }
            }
        }
    }

    /// <summary>
    /// Reverses lane order in place using a fixed bit table per instrument group. Notes whose mask
    /// equals 63, 31 or 15 (all six, five or four low lanes) are skipped. Bits a table does not
    /// list are dropped from the result.
    /// </summary>
    public static void MirrorLanes(List<Note> notes, StrikeCore.Instrument instrument)
    {
        switch (instrument)
        {
            case StrikeCore.Instrument.GUITAR_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_LEFTY_FLIP:
            case StrikeCore.Instrument.GUITAR_5_LEFTY_FLIP:
            case StrikeCore.Instrument.BASS_5_LEFTY_FLIP:
                // In the six-lane table, bits 1, 2 and 4 are reversed among themselves, as are 8,
                // 16 and 32, and 64 stays; for example, 9 (1 + 8) becomes 36 (4 + 32).
                foreach (Note note in notes)
                {
                    ushort lanes = note.FretMask;
                    if (lanes != 63)
                    {
                        ushort mirrored = 0;
                        if ((lanes & 8) != 0)
                        {
                            mirrored |= 32;
                        }
                        if ((lanes & 16) != 0)
                        {
                            mirrored |= 16;
                        }
                        if ((lanes & 32) != 0)
                        {
                            mirrored |= 8;
                        }
                        if ((lanes & 1) != 0)
                        {
                            mirrored |= 4;
                        }
                        if ((lanes & 2) != 0)
                        {
                            mirrored |= 2;
                        }
                        if ((lanes & 4) != 0)
                        {
                            mirrored |= 1;
                        }
                        if ((lanes & 64) != 0)
                        {
                            mirrored |= 64;
                        }
                        note.FretMask = mirrored;
                    }
                }
                break;
            case StrikeCore.Instrument.VOCALS:
            case StrikeCore.Instrument.KEYS:
            case StrikeCore.Instrument.GUITAR:
            case StrikeCore.Instrument.BASS:
            case StrikeCore.Instrument.GUITAR_5:
                // In the five-lane table, 1 swaps with 16 and 2 with 8, while 4 and 64 are kept;
                // for example, 3 (1 + 2) becomes 24 (16 + 8). Bit 32 and anything above 64 are
                // lost.
                foreach (Note note in notes)
                {
                    ushort lanes = note.FretMask;
                    if (lanes != 31)
                    {
                        ushort mirrored = 0;
                        if ((lanes & 1) != 0)
                        {
                            mirrored |= 16;
                        }
                        if ((lanes & 2) != 0)
                        {
                            mirrored |= 8;
                        }
                        if ((lanes & 4) != 0)
                        {
                            mirrored |= 4;
                        }
                        if ((lanes & 8) != 0)
                        {
                            mirrored |= 2;
                        }
                        if ((lanes & 16) != 0)
                        {
                            mirrored |= 1;
                        }
                        if ((lanes & 64) != 0)
                        {
                            mirrored |= 64;
                        }
                        note.FretMask = mirrored;
                    }
                }
                break;
            case StrikeCore.Instrument.DRUMS_PRO:
            case StrikeCore.Instrument.DRUMS:
                // The first drum pass swaps 1 with 8 and 2 with 4 by assignment rather than OR. A
                // note with several of these bits therefore ends on the mapping of its highest
                // one: 3 (1 + 2) is set to 8 and then to 4. A mask with none of bits 1, 2, 4 or 8
                // keeps its value.
                foreach (Note drum in notes)
                {
                    ushort lanes = drum.FretMask;
                    if (lanes != 15)
                    {
                        if ((lanes & 1) != 0)
                        {
                            drum.FretMask = 8;
                        }
                        if ((lanes & 2) != 0)
                        {
                            drum.FretMask = 4;
                        }
                        if ((lanes & 4) != 0)
                        {
                            drum.FretMask = 2;
                        }
                        if ((lanes & 8) != 0)
                        {
                            drum.FretMask = 1;
                        }
                    }
                }
                // The second pass works on the masks left by the first and moves bits 16, 32 and
                // 64. otherLanes is ChordFretMask XOR the note's mask, which is the chord's other
                // lanes when the note's lanes are in ChordFretMask. 16 goes to 64, or to 32 if
                // otherLanes holds 8. 32 stays, or goes to 16 if otherLanes holds 4. 64 goes to
                // 16, or to 32 if otherLanes holds 2. Later tests override earlier ones.
                foreach (Note note in notes)
                {
                    ushort lanes = note.FretMask;
                    ushort otherLanes = (ushort)(note.ChordFretMask ^ lanes);
                    if (lanes != 15)
                    {
                        if ((lanes & 16) != 0 && ((otherLanes & 8) == 0))
                        {
                            note.FretMask = 64;
                        }
                        if ((lanes & 16) != 0 && ((otherLanes & 8) != 0))
                        {
                            note.FretMask = 0x0020;
                        }
                        if ((lanes & 32) != 0 && ((otherLanes & 4) == 0))
                        {
                            note.FretMask = 0x0020;
                        }
                        if ((lanes & 32) != 0 && ((otherLanes & 4) != 0))
                        {
                            note.FretMask = 0x0010;
                        }
                        if ((lanes & 64) != 0 && ((otherLanes & 2) == 0))
                        {
                            note.FretMask = 0x0010;
                        }
                        if ((lanes & 64) != 0 && ((otherLanes & 2) != 0))
                        {
                            note.FretMask = 0x0020;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Adds one lane to the anchor note, the first note of each tick, when its chord has fewer than
    /// three lanes, making it a chord. The new lane is the first free one found by stepping outward
    /// from the chord and bouncing off lane 1 and highestLane, with lanes held during the anchor's
    /// sustain blocked. A repeat of the last searched chord shape without extended sustain reuses
    /// the lane added last time. controllerType only sets the top lane: 32 for FIVE, otherwise 16.
    /// </summary>
    public static void AddExtraChordNotes(List<Note> notes, StrikeCore.ControllerType controllerType)
    {
        int sustainStartIndex = 0;
        uint lastTick = 0;
        ushort previousChord = 0;
        ushort earlierChord = 0;
        ushort addedLane = 0;
        ushort openLane = 0;
        if (controllerType == StrikeCore.ControllerType.FIVE)
        {
            openLane = 0x0040;
        }
        else
        {
            openLane = 0x0040;
        }
        for (int index = 0; index < notes.Count; index++)
        {
            Note note = notes[index];
            // SourceIndex is set on every note, whether or not it starts a tick, to the count of
            // its own lanes.
            note.SourceIndex = NoteMath.PopCount(note.FretMask);
            // Only the first note at each new tick is examined; because lastTick starts at 0, a
            // first note at tick 0 is not considered.
            if (note.Tick != lastTick)
            {
                lastTick = note.Tick;
                int chordSize = NoteMath.PopCount(note.ChordFretMask);
                if (chordSize < 3 && note.FretMask != openLane)
                {
                    // sustainStartIndex marks the latest examined note without extended sustain,
                    // and GetHeldFrets starts from there.
                    if (note.HasExtendedSustain != true)
                    {
                        sustainStartIndex = index;
                    }
                    // anchor is the note that receives the extra lane; for a disjoint chord with
                    // extended sustain, it becomes the chord member with the smallest Length,
                    // found by walking Chain.
                    Note anchor = note;
                    ushort blockedLanes = note.ChordFretMask;
                    if (note.HasExtendedSustain == true && chordSize <= 2)
                    {
                        if (note.IsDisjoint == true)
                        {
                            Note.ChordEnumerator chord = note.Chain.GetEnumerator();
                            while (chord.MoveNext())
                            {
                                Note chordNote = chord.CurrentNode;
                                if (anchor.Length > chordNote.Length)
                                {
                                    anchor = chordNote;
                                }
                            }
                        }
                        // Adds frets held at the anchor's tick to the blocked set. It then finds
                        // rangeStart by walking back from index to the nearest earlier note with a
                        // different Tick (0 if none), and blocks every lane used within the
                        // anchor's TickLength, so the new lane avoids notes played during the
                        // sustain.
                        blockedLanes |= NoteRangeExtensions.GetHeldFrets(notes, anchor.Tick, sustainStartIndex);
                        int rangeStart = 0;
                        int back = index;
                        while (back > 0)
                        {
                            if (notes[back].Tick != anchor.Tick)
                            {
                                rangeStart = back;
                                break;
                            }
                            back--;
                        }
                        if (anchor.TickLength > 0)
                        {
                            foreach (Note rangeNote in NoteRangeExtensions.EnumerateTickRange<Note>(notes, anchor.Tick, (uint)anchor.TickLength, rangeStart))
                            {
                                blockedLanes |= rangeNote.FretMask;
                            }
                        }
                    }
                    ushort highestLane;
                    if (controllerType == StrikeCore.ControllerType.FIVE)
                    {
                        highestLane = 32;
                    }
                    else
                    {
                        highestLane = 16;
                    }
                    ushort lane = 0;
                    ushort chordLanes = anchor.ChordFretMask;
                    bool movingDown;
                    // If the anchor holds highestLane, the walk begins at the chord's lowest bit
                    // heading down; otherwise it begins at the highest bit heading up. For
                    // example, on FIVE a chord of 3 (1 + 2) without 32 starts at 2 and first tries
                    // 4.
                    if ((anchor.FretMask & highestLane) != 0)
                    {
                        lane = NoteMath.GetNthBit(chordLanes, 0);
                        movingDown = true;
                    }
                    else
                    {
                        int bitCount = NoteMath.PopCount(chordLanes);
                        lane = NoteMath.GetNthBit(chordLanes, bitCount - 1);
                        movingDown = false;
                    }
                    // When this shape equals the one searched last time and the anchor has no
                    // extended sustain, addedLane is ORed in without checks, and CHORD is set only
                    // if earlierChord has more than one bit.
                    if (previousChord == chordLanes && anchor.HasExtendedSustain != true)
                    {
                        anchor.FretMask |= addedLane;
                        if (NoteMath.PopCount(earlierChord) > 1)
                        {
                            anchor.flags |= Note.NoteFlags.CHORD;
                        }
                    }
                    else
                    {
                        // Each step moves one lane, reversing at lane 1 and at highestLane, with
                        // 12 steps allowed. A lane is accepted when it is not blocked, not already
                        // in the chord, and chordLanes | lane differs from earlierChord unless the
                        // shape repeats previousChord. For example, a chord of 32 alone on FIVE
                        // starts at 32 moving down and takes 16 if free. If all steps fail,
                        // nothing is added and addedLane keeps its older value.
                        int attempts = 0;
                        do
                        {
                            if (movingDown)
                            {
                                if (lane == 1)
                                {
                                    movingDown = false;
                                    lane <<= 1;
                                }
                                else
                                {
                                    lane >>= 1;
                                }
                            }
                            else if (lane == highestLane)
                            {
                                movingDown = true;
                                lane >>= 1;
                            }
                            else
                            {
                                lane <<= 1;
                            }
                            attempts++;
                            if ((blockedLanes & lane) == 0 && (chordLanes & lane) == 0 &&
                                (previousChord == chordLanes || earlierChord != (chordLanes | lane)))
                            {
                                break;
                            }
                        } while (attempts < 12);
                        // previousChord is read from ChordFretMask before the lane is added and
                        // earlierChord after it; both feed the checks at the next examined tick.
                        previousChord = anchor.ChordFretMask;
                        if (attempts < 12)
                        {
                            anchor.FretMask |= lane;
                            anchor.flags |= Note.NoteFlags.CHORD;
                            addedLane = lane;
                        }
                        earlierChord = anchor.ChordFretMask;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exchanges the row of bits 1, 2, 4 with the row 8, 16, 32; for example, 3 becomes 24 and 9
    /// stays 9. A note holding 64 becomes exactly 64, dropping its other bits, and bits above 64
    /// are lost on every note.
    /// </summary>
    public static void SwapLaneRows(List<Note> notes)
    {
        foreach (Note note in notes)
        {
            ushort lanes = note.FretMask;
            ushort swapped = 0;
            if ((lanes & 64) != 0)
            {
                swapped = 64;
            }
            else
            {
                if ((lanes & 8) != 0)
                {
                    swapped |= 1;
                }
                if ((lanes & 16) != 0)
                {
                    swapped |= 2;
                }
                if ((lanes & 32) != 0)
                {
                    swapped |= 4;
                }
                if ((lanes & 1) != 0)
                {
                    swapped |= 8;
                }
                if ((lanes & 2) != 0)
                {
                    swapped |= 16;
                }
                if ((lanes & 4) != 0)
                {
                    swapped |= 32;
                }
            }
            note.FretMask = swapped;
        }
    }

    /// <summary>
    /// Copies bits 1–3 (2, 4, 8) up into 16, 32 and 64 while keeping the input bits. Because &amp;
    /// binds before |, only the shifted part is masked with 112, so bit 0 shifted to 8 is cut from
    /// the copy. For example, 2 becomes 18 and 1 stays 1.
    /// </summary>
    internal static ushort WithCymbalBits(ushort padLanes)
    {
        return (ushort)(padLanes | (padLanes << 3) & 112);
    }

    /// <summary>
    /// Keeps bits 0–3 and folds bits 4–6 onto 1–3, clearing anything higher: 16 becomes 2, 32
    /// becomes 4, 64 becomes 8, and 17 becomes 3.
    /// </summary>
    internal static ushort ToPadBits(ushort lanes)
    {
        return (ushort)((lanes & 15) | ((lanes & 112) >> 3));
    }

    internal static ushort ToPadAndCymbalBits(ushort lanes)
    {
        // Together, a lane on either row yields both partners, for example 16 → 2 → 18;
        // RandomizeLanes uses this to block both rows of a lane already taken.
        return WithCymbalBits(ToPadBits(lanes));
    }

    /// <summary>
    /// Draws laneCount distinct bits with UnityEngine.Random.Range(0, range), whose integer form
    /// excludes range, so bits fall in 0..range−1. A repeated bit is not counted, because i--
    /// undoes the step, so the loop ends only once laneCount different bits are found, which
    /// requires laneCount ≤ range. A laneCount of 0 returns 0.
    /// </summary>
    private static ushort PickRandomLanes(int laneCount, ref BitRange laneRange)
    {
        ushort lanes = 0;
        int i = 0;
        for (; i < laneCount; i++)
        {
            int bit = UnityEngine.Random.Range(0, laneRange.range);
            ushort lane = (ushort)(1 << bit);
            if ((lanes & lane) == 0)
            {
                lanes |= lane;
            }
            else
            {
                i--;
            }
        }
        return lanes;
    }

    /// <summary>
    /// Holds the lane count that RandomizeLanes passes to PickRandomLanes by ref; Auto layout
    /// leaves field arrangement to the runtime.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct BitRange
    {
        public int range;
    }
}
