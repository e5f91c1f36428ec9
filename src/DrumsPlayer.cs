/*
 * Turns pad presses into per-frame fret bitmasks, matches them against the upcoming chord notes
 * and scores each hit, with extra rules for lanes of repeated notes and for hit velocity.
 * ReadDrumInput or ReadGuitarInput fills inputBits, analogInput and laneVelocities. Update or
 * UpdateGuitarTrack then handles stem volume and freestyle sounds and calls UpdateScore, which
 * walks the visible notes and sends accepted ones to PlayAndScoreNote. Lane tracking lives in
 * shared fields (expectedNoteMask, normalLaneTokens, tappingToken, strummingToken,
 * performedRuntimeTap/Strum, hasValidPlayerState and three timestamps). UpdateLaneStreamingEffect
 * grows that state, ResetLaneTimer refreshes it, and FailLock clears it. HandleNoteHit and
 * HandleDoubleLaneHit decide whether a hit continues a lane or falls back to the base handler.
 */
using System;
using StrikeCore;
using UnityEngine;

public partial class DrumsPlayer : BasePlayer
{
    /// <summary>
    /// Fill markers are hidden only on the frame where star power crosses 0.5 while it is inactive.
    /// For example, 0.45 + 0.1 = 0.55 crosses and triggers the hide, but 0.55 + 0.1 does not. The
    /// base call always gets true for fillsHidden, whatever the caller passed.
    /// </summary>
    protected override void AdvanceTime(float starPowerGained, bool fillsHidden)
    {
        if (starPower < 0.5f && starPower + starPowerGained >= 0.5f && !isStarPowerActive)
        {
            HideExpiredTimelineMarkers(_GameManager.songTime);
        }

        base.AdvanceTime(starPowerGained, true);
    }
    
    /// <summary>
    /// Points per gem are built in two steps: starPowerPoints is added for notes with HasHighFrets,
    /// and the total is doubled when IsSelected was set by a dynamics match in PlayAndScoreNote.
    /// For example, if starPowerPoints is 25, a 50-point high-fret note becomes 75, and 150 if it
    /// is also selected.
    /// </summary>
    protected override void ApplyScoreMultipliers(Note note, int pointsPerGem = 50)
    {
        if (note.HasHighFrets) { pointsPerGem += starPowerPoints; }
        if (note.IsSelected) { pointsPerGem *= 2; }
        
        base.AddScore(note, pointsPerGem);
    }

    /// <summary>
    /// Requires every bit of the note's mask to be pressed, and extra pressed bits don't matter.
    /// For example, mask 0b0101 matches pressed 0b0111 but not 0b0001. A zero mask matches any
    /// input.
    /// </summary>
    protected override bool IsNoteFlagged(Note note, ushort pressed)
    {
        return (pressed & note.FretMask) == note.FretMask;
    }

    /// <summary>
    /// Unlike Awake, this starts with hasValidPlayerState true and nonzero timestamps, marks the
    /// player single-track with no face-off, and treats GHLGuitar as lane-less. It does not assign
    /// isPro, so the branch below uses whatever isPro already holds.
    /// </summary>
    protected override void InitializeDrums()
    {
        expectedNoteMask = 0;
        normalLaneTokens = 0;
        hasValidPlayerState = true;
        timeOfLastNoteComplete = 1856.0;
        timeOfLastStrum = 1425.0;
        timeOfLastTap = 368.0;
        tappingToken = 0u;
        strummingToken = 0u;
        performedRuntimeStrum = false;
        performedRuntimeTap = false;
        // The dynamics threshold separates ghost velocities (below it) from accent velocities (at
        // or above it) in PlayAndScoreNote.
        playerFretMin = (uint)playerStuff.playerProfile.dynamicsThreshold.CurrentValue;
        laneVelocities.ResetAllVelocities();
        isLefty = playerStuff.playerProfile.leftyFlip.GetBoolValue;
        // Every field assigned after this call keeps its value here, whatever base.Awake set for
        // it.
        base.Awake();

        hasFaceOff = false;
        if (isPro)
        {
            vrSpawnH = 391f;
            vrSpawnW = 735f;
            trackSidebarLeft.SetColorMode(ColorMode.PrecisionMode);
            trackSidebarRight.SetColorMode(ColorMode.PrecisionMode);
        }
        else
        {
            vrSpawnH = 794f;
            vrSpawnW = 1750f;
        }

        isSingleTrack = true;
        usesControllerInput = playerStuff.InputMethodIsController();
        isLaneLess = playerStuff.playerProfile.instrument == StrikeCore.Instrument.GHLGuitar;
    }
    
    #region Score Algorithm - Mechanics

    /// <summary>
    /// Receives the pressed bits that matched no note in UpdateScore and decides whether they break
    /// the current lane. Freestyle mode ignores them entirely.
    /// </summary>
    private void UpdateLaneColors(ushort extraFrets)
    {
        if (freestyleActive) { return; }

        // If every stray bit is already an expected lane bit, the hit counts as the lane
        // continuing. For example, with expected 0b0011, stray 0b0001 only refreshes the lane
        // timer.
        if ((extraFrets & expectedNoteMask) == extraFrets)
        {
            ResetLaneTimer(extraFrets);
            tappingToken = 0u;
            return;
        }

        // Once per lane, one stray hit on bit 7 or 8 (the kick bit is 7) is tolerated by setting
        // performedRuntimeStrum. A second such hit falls through to the overhit path.
        if (expectedNoteMask != 0 && hasValidPlayerState && !performedRuntimeStrum && (extraFrets & 0b110000000) != 0)
        { 
            performedRuntimeStrum = true;
            tappingToken = 0u;
            return;
        }

        // For lefty players, bits 0 and 6 held together are ignored when the stray bits overlap
        // idleAnimationTrigger, which the constructor sets to those same two bits.
        if (isLefty && (inputBits & 0b01) == 0b01 && (inputBits & 0b01000000) == 0b01000000 && extraFrets != 0 && (extraFrets & idleAnimationTrigger) != 0u)
        {
            return;
        }
        
        // The lane is cleared before the overhit is registered and overstrums is counted.
        FailLock();
        RegisterOverhit(true);
        overstrums++;
    }

    /// <summary>
    /// Runs once per scoring frame. hitFrets collects the bits already claimed by a scored note, so
    /// every pressed bit can score at most one note.
    /// </summary>
    private void UpdateScore()
    {
        ushort hitFrets = 0;
        Note activationNote = null;

        if (noteCount > 0)
        {
            foreach (Note note in EnumerableRanges.EnumerateRange<Note>(notes, 0, noteCount))
            {
                if (note == null)
                    continue;

                // This is positive while the note is still ahead of the song clock. The value
                // saved below comes from the last note scored this frame.
                double timeToNote = note.Time - _GameManager.songTime;
                Note.ChordEnumerator chord = note.Chain.GetEnumerator();
                while (chord.MoveNext())
                {
                    Note chordNote = chord.CurrentNode;
                    if (chordNote.IsNotPlayable)
                        continue;
                    // This records the last playable activation note, even when it isn't hit, so
                    // the leftover-input check below can still score it.
                    if ((chordNote.flags & Note.NoteFlags.DRUM_ACTIVATION) != 0) { activationNote = chordNote; }
                    // A note is accepted if any of its bits is pressed and not yet claimed; full
                    // coverage is not required. For example, with input 0b0011, a note 0b0001
                    // claims bit 0, a second 0b0001 note is skipped, and a 0b0010 note is
                    // accepted.
                    if (((ushort)((inputBits ^ hitFrets) & inputBits) & chordNote.FretMask) == 0)
                        continue;

                    hitFrets |= chordNote.FretMask;
                    
                    // Remote players never trigger star power from here.
                    if (!playerStuff.IsRemote && canActivateStarPower & chordNote.HasDrumActivation) { ActivateStarPower(); }

                    // A lane note resets both tokens, consumes its lane token and joins the lane,
                    // all before it is scored.
                    if ((chordNote.flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) != 0)
                    {
                        tappingToken = 0u;
                        strummingToken = 0u;
                        ResetLaneTimer(chordNote.FretMask);
                        UpdateLaneStreamingEffect(chordNote);
                    }

                    timeSinceNoteHappen = (float) timeToNote;
                    IncrementMultiplier();
                    PlayAndScoreNote(chordNote);
                }
            }
        }

        // After a lane-end note has been played, the lane is cleared 0.5 after timeOfLastStrum.
        // For example, an end at 10.0 clears the lane on the first frame past 10.5.
        if (_GameManager.songTime - timeOfLastStrum > 0.5 && expectedNoteMask != 0 && performedRuntimeTap) { FailLock(); }
        // Without a lane end, the lane fails with an overhit if the token set hasn't been refilled
        // by ResetLaneTimer within DoubleStrumSensitivity of timeOfLastTap. This applies only
        // while hasValidPlayerState is true.
        if (_GameManager.songTime - timeOfLastTap > DoubleStrumSensitivity && expectedNoteMask != 0 && hasValidPlayerState && !performedRuntimeTap) { RegisterOverhit(true); FailLock(); }
        // When pressed bits are left over and an unplayed activation note exists, that note is
        // scored instead. The early return keeps the leftovers from being treated as overhits.
        if (activationNote != null && !activationNote.IsMissing && canActivateStarPower && (inputBits ^ hitFrets) != 0 && eagerPlayerTimeEnable)
        {
            if ((activationNote.flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) != 0)
            {
                tappingToken = 0u;
                strummingToken = 0u;
                ResetLaneTimer(activationNote.FretMask);
                UpdateLaneStreamingEffect(activationNote);
            }
            PlayAndScoreNote(activationNote);
            return;
        }

        // Any bits still unclaimed are judged by UpdateLaneColors.
        if ((inputBits ^ hitFrets) != 0 && eagerPlayerTimeEnable) { UpdateLaneColors((ushort) (inputBits ^ hitFrets)); }
    }

    /// <summary>
    /// This uses the same all-bits rule as IsNoteFlagged. IsNoteInputActive and IsNoteHeld apply it
    /// to inputBits.
    /// </summary>
    protected override bool IsInputMatched(Note note, ushort pressed)
    {
        return (pressed & note.FretMask) == note.FretMask;
    }

    /// <summary>
    /// Replaces inputBits with the union of the front chord's masks, as if those notes were
    /// pressed. Ghost and accent notes also get a velocity that passes the dynamics test in
    /// PlayAndScoreNote.
    /// </summary>
    protected override void UpdateInputState()
    {
        inputBits = 0;
        if (noteCount == 0) { return; }

        for (var chord = notes[0].Chain.GetEnumerator(); chord.MoveNext();)
        {
            Note chordNote = chord.CurrentNode;
            inputBits |= chordNote.FretMask;

            if (!chordNote.HasDrumsAccent && !chordNote.HasDrumsGhost) { continue; }
            // A ghost gets one below the threshold and an accent gets 127. For example, with
            // playerFretMin 40 a ghost gets 39, which is under 40, so it matches. If the threshold
            // is 0, the ghost gets -1, and that fails the velocity >= 0 check.
            int velocity = chordNote.HasDrumsGhost ? (int) playerFretMin - 1 : chordNote.HasDrumsAccent ? 127 : 0;
            // Only single-bit masks set a lane velocity. Notes with several bits fall to default
            // and leave the velocities unchanged.
            switch (chordNote.FretMask)
            {
                case 1:
                {
                    laneVelocities.r = velocity;
                    break;
                }
                case 2:
                {
                    laneVelocities.g = velocity;
                    break;
                }
                case 4:
                {
                    laneVelocities.b = velocity;
                    break;
                }
                case 8:
                {
                    laneVelocities.y = velocity;
                    break;
                }
                case 128:
                {
                    laneVelocities.bl = velocity;
                    break;
                }
                case 32:
                {
                    laneVelocities.p = velocity;
                    break;
                }
                case 64:
                {
                    laneVelocities.o = velocity;
                    break;
                }
                case 16:
                {
                    laneVelocities.replaceOpenNote = velocity;
                    break;
                }
                default:
                {
                    break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// idleAnimationTrigger covers bits 0 and 6, which is the pair the lefty exception in
    /// UpdateLaneColors checks. hasDifferentIdleAnimations enables the pause-driven input
    /// suspension in Update.
    /// </summary>
    public DrumsPlayer()
    {
        hasDifferentIdleAnimations = true;
        idleAnimationTrigger = 0b1000001;
    }

    /// <summary>
    /// Consumes the lane tokens for the hit frets and refills them from expectedNoteMask once all
    /// are used. The refill restarts the DoubleStrumSensitivity window. For example, with expected
    /// and tokens both 0b0011, a hit on 0b0001 leaves 0b0010, and a hit on 0b0010 empties the set,
    /// which refills it to 0b0011 and stamps timeOfLastTap.
    /// </summary>
    private void ResetLaneTimer(ushort frets)
    {
        // This is updated on every call. The laneHitWindow checks in the two hit handlers measure
        // from it.
        timeOfLastNoteComplete = _GameManager.songTime;
        normalLaneTokens &= (ushort) ~frets;
        
        if (normalLaneTokens != 0) { return; }
        timeOfLastTap = _GameManager.songTime;
        normalLaneTokens = expectedNoteMask;
    }

    /// <summary>
    /// Deactivates fills that are already behind the given time and clears CHORD on their notes.
    /// The loop stops at the first fill past the time plus markerLookahead, so fills after it in
    /// DrumFills order are left untouched.
    /// </summary>
    public void HideExpiredTimelineMarkers(double _audioHitOffset)
    {
        foreach (ChartNote fill in DrumFills)
        {
            if (fill.Time > _audioHitOffset + markerLookahead)
            {
                return;
            }

            if (fill.Time < _audioHitOffset + fill.Length * 1f ||
                fill.Time < _audioHitOffset + hitDetectionAdvanceOffset)
            {
                fill.IsActive = false;
                fill.CurrentNote.flags &= ~Note.NoteFlags.CHORD;
            }
        }
    }

    protected override bool IsNoteInputActive(Note note)
    {
        return IsInputMatched(note, inputBits);
    }

    /// <summary>
    /// The argument is multiplied by 1000, run through a quadratic and divided by 1000 again. For
    /// example, with 0.01, x is 10: the pro branch gives (13 + 0.44 × 12.4805915) / 1000 ≈ 0.0185,
    /// and the other branch gives (-20 + 0.1083 × 170) / 1000 ≈ -0.0016.
    /// </summary>
    protected override float ConvertMsToPosition(float _Ed)
    {
        _Ed *= 1000f;
        return isPro
            ? (float) (13d - (-0.04 * _Ed - 0.0004 * Math.Pow(_Ed, 2d)) * 12.4805915) / 1000f
            : (float) (-20d + (0.0110924369747899 * _Ed - 2.628539e-05 * Math.Pow(_Ed, 2d)) * 170d) / 1000f;
    }

    /// <summary>
    /// strumScore counts accent hits and tapScore counts ghost hits, both in PlayAndScoreNote.
    /// </summary>
    public override void ResetCounters()
    {
        base.ResetCounters();
        strumScore = 0;
        tapScore = 0;
    }

    #region Score Algorithm - Input States

    /// <summary>
    /// This is the lefty remap used by ReadGuitarInput. It swaps bits 0↔3, 1↔2 and 4↔5, keeps bits
    /// 6 and 7, and drops every higher bit. For example, 0b0001 becomes 0b1000 and 0b00010000
    /// becomes 0b00100000.
    /// </summary>
    private ushort CorrectFlagsForDrums(ushort frets)
    {
        ushort flipped = 0;

        if ((frets & 0b1000) != 0) { flipped |= 0b1; }
        if ((frets & 0b0010) != 0) { flipped |= 0b100; }
        if ((frets & 0b0100) != 0) { flipped |= 0b010; }
        if ((frets & 0b0001) != 0) { flipped |= 0b1000; }
        if ((frets & 0b01000000) != 0) { flipped |= 0b01000000; }
        if ((frets & 0b00010000) != 0) { flipped |= 0b00100000; }
        if ((frets & 0b00100000) != 0) { flipped |= 0b00010000; }
        if ((frets & 0b10000000) != 0) { flipped |= 0b10000000; }
        return flipped;
    }

    #endregion

    #region Score Algorithm

    /// <summary>
    /// If a lane end was already played, the lane is cleared first, so this note starts a new lane.
    /// A note whose frets are already expected changes nothing here.
    /// </summary>
    private void UpdateLaneStreamingEffect(Note note)
    {
        if (performedRuntimeTap)
        {
            FailLock();
        }

        if ((expectedNoteMask & note.FretMask) == 0)
        {
            // hasValidPlayerState records whether the note that widened the lane was a double-lane
            // note. For example, with expected 0b0001, a double-lane note 0b0010 gives expected
            // 0b0011 and turns the flag on.
            hasValidPlayerState = (note.flags & Note.NoteFlags.DRUMS_LANE_DOUBLE) != 0;
            performedRuntimeTap = false;
            expectedNoteMask |= note.FretMask;
            normalLaneTokens |= note.FretMask;
            timeOfLastTap = _GameManager.songTime;
        }
    }

    /// <summary>
    /// Per-frame driver: it runs the base update, mirrors inputBits on the neck, manages suspension
    /// and the drum stem, then plays freestyle sounds, scores, or both.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (neckController != null)
        {
            neckController.SetFretsModern(inputBits);
        }
        if (hasDifferentIdleAnimations && _GameManager.isPaused && !inputSuspended)
        {
            inputSuspended = true;
        }
        else if (inputSuspended && noteCount != 0)
        {
            inputSuspended = false;
        }

        // Freestyle mode turns the drum stem down to 0.15. Otherwise, when restoreStemVolume is
        // set, the stem is turned back on with -1.
        if (freestyleActive)
        {
            BassAudioManager.instance.SetInstrumentVolume(Chart.Instrument2.Drums, false, 0.15f);
        }
        else if (restoreStemVolume)
        {
            BassAudioManager.instance.SetInstrumentVolume(Chart.Instrument2.Drums, true, -1f);
        }

        // While paused or suspended, or with no notes unless eagerPlayerTimeEnable is set, only
        // freestyle sounds play and nothing is scored.
        if (_GameManager.isPaused || inputSuspended || (noteCount == 0 && !eagerPlayerTimeEnable))
        {
            PlayFreestyleSounds();
            return;
        }

        if (freestyleActive)
        {
            PlayFreestyleSounds();
            UpdateScore();
            return;
        }

        UpdateScore();
    }

    /// <summary>
    /// The star-power state picks the highlight flag. A kick note (mask 128) also gives the track a
    /// small vertical shake.
    /// </summary>
    protected void ShowNeckHit(Note note)
    {
        if (isStarPowerActive)
        {
            neckController.OnNoteHit(note, true, noteHitColor);
        }
        else
        {
            neckController.OnNoteHit(note, false, noteHitColor);
        }

        if (note.FretMask == 128)
        {
            trackShaker.ShakeAt(new Vector3(0f, 0.0225f, 0f), 0.25f);
        }
    }

    /// <summary>
    /// Unlike FailLock, this leaves expectedNoteMask at 1 and strummingToken at 1. Checks that need
    /// an active lane therefore stay armed, with bit 0 as the only expected lane.
    /// </summary>
    private void ResetLaneStatePartial()
    {
        strummingToken = 1u;
        expectedNoteMask = 1;
        normalLaneTokens = 0;
        hasValidPlayerState = false;
        performedRuntimeStrum = false;
        performedRuntimeTap = false;
    }

    protected override void PlayAndScoreNote(Note note)
    {
        // While a lane is active, each plain non-lane, non-kick note adds a strumming token, and
        // the third one clears the lane. For example, three such snare hits in a row give tokens
        // 1, 2, 3 and then FailLock. Lane notes in UpdateScore set the count back to 0.
        if ((note.FretMask & 0b110000000) == 0 && expectedNoteMask != 0 && (note.flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) == 0)
        {
            strummingToken++;
            if (strummingToken >= 3u) { FailLock(); }
        }

        if ((note.flags & Note.NoteFlags.DRUMS_LANE_END) != 0)
        {
            // This arms the 0.5 timeout that UpdateScore measures from timeOfLastStrum.
            performedRuntimeTap = true;
            timeOfLastStrum = _GameManager.songTime;
        }

        // A ghost needs a velocity in [0, playerFretMin) and an accent needs at least
        // playerFretMin. For example, with threshold 64, a ghost at 30 is selected, but at 90 it
        // goes unmarked and is dropped under strictDynamics. A velocity of -1 never matches.
        int velocity = GetLaneVelocity(note);
        if (note.HasDrumsGhost)
        {
            if (velocity < playerFretMin && velocity >= 0)
            {
                note.IsSelected = true;
                tapScore++;
            }
            else if (strictDynamics)
            {
                return;
            }
        }
        else if (note.HasDrumsAccent)
        {
            if (velocity >= playerFretMin && velocity >= 0)
            {
                note.IsSelected = true;
                strumScore++;
            }
            else if (strictDynamics)
            {
                return;
            }
        }

        // Only notes that reach this point are scored, at a base of 50 per gem, and get their neck
        // effect and their effects stream turned back on, except in freestyle.
        note.IsMissing = true;
        pendingMiss = false;
        base.PlayAndScoreNote(note);
        ApplyScoreMultipliers(note, 50);
        ShowNeckHit(note);
        int fxId = BassAudioManager.GetFxIdForPart(audioPartIndex, note.HasDrumsTom, note.HasDrumsCymbal, note.FretMask == 128, note.HasDrumsSnare);
        if (!freestyleActive)
        {
            BassAudioManager.instance.SetStreamVolume(fxId, true, -1f);
        }
    }

    /// <summary>
    /// Plays one freestyle sound for each bit set in analogInput, which holds the bits as read
    /// before the lanes were collapsed. A negative (unset) velocity plays at 127.
    /// </summary>
    private void PlayFreestyleSounds()
    {
        if (!inputEnabled) { return; }

        if ((analogInput & 0b00001000) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleTom3, (short) (laneVelocities.y < 0 ? 127 : laneVelocities.y));
        }

        if ((analogInput & 0b00000010) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleTom1, (short) (laneVelocities.g < 0 ? 127 : laneVelocities.g));
        }

        if ((analogInput & 0b00000100) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleTom2, (short) (laneVelocities.b < 0 ? 127 : laneVelocities.b));
        }

        if ((analogInput & 0b00000001) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleSnare, (short) (laneVelocities.r < 0 ? 127 : laneVelocities.r));
        }

        if ((analogInput & 0b01000000) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleCymbal3, (short) (laneVelocities.o < 0 ? 127 : laneVelocities.o));
        }

        if ((analogInput & 0b00010000) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleCymbal1, (short) (laneVelocities.replaceOpenNote < 0 ? 127 : laneVelocities.replaceOpenNote));
        }

        if ((analogInput & 0b00100000) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleCymbal2, (short) (laneVelocities.p < 0 ? 127 : laneVelocities.p));
        }

        if ((analogInput & 0b10000000) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(SoundID.FreestyleKick, (short) (laneVelocities.bl < 0 ? 127 : laneVelocities.bl));
        }
    }

    /// <summary>
    /// Clears every lane-tracking field except tappingToken and the timestamps.
    /// </summary>
    private void FailLock()
    {
        strummingToken = 0u;
        expectedNoteMask = 0;
        normalLaneTokens = 0;
        hasValidPlayerState = false;
        performedRuntimeStrum = false;
        performedRuntimeTap = false;
    }

    /// <summary>
    /// The checks run in a fixed order, and the first one that applies wins: activation notes, then
    /// in-lane hits under the tapping limit, then flagged notes that extend the lane, then in-lane
    /// hits within laneHitWindow. Anything else falls back to the base double-lane handler with its
    /// effects stream muted.
    /// </summary>
    public override void HandleNoteHit(Note note)
    {
        if (canActivateStarPower && note.HasDrumActivation)
        {
            PlayAndScoreNote(note);
            return;
        }

        if ((note.FretMask & expectedNoteMask) != 0)
        {
            // The limit is 6 tokens when hasValidPlayerState is true and 7 otherwise. This step
            // does not increment tappingToken, so only the flagged-note branch below raises it.
            if (tappingToken < (hasValidPlayerState ? 6u : 7u))
            {
                PlayAndScoreNote(note);
                return;
            }
        }

        // A note carrying any of these flags, outside an active lane, widens the lane and takes a
        // tapping token before it is scored.
        if ((note.flags & (Note.NoteFlags.CHORD | Note.NoteFlags.DISJOINT | Note.NoteFlags.SLAVE | Note.NoteFlags.STAR_POWER_END | Note.NoteFlags.SOLO_BEGIN)) != 0 && expectedNoteMask != 0 && (expectedNoteMask & note.FretMask) == 0)
        {
            UpdateLaneStreamingEffect(note);
            tappingToken++;
            PlayAndScoreNote(note);
            return;
        }

        if ((note.FretMask & expectedNoteMask) != 0 && _GameManager.songTime - timeOfLastNoteComplete < laneHitWindow)
        {
            PlayAndScoreNote(note);
            return;
        }

        // Non-kick misses only partly reset the lane (see ResetLaneStatePartial). Hits on bits 7
        // or 8 leave it alone.
        if ((note.FretMask & 0b110000000) == 0)
        {
            ResetLaneStatePartial();
        }

        // The base class's implementation runs here, not the override below, so there is no
        // recursion into it.
        base.HandleDoubleLaneHit(note);
        int fxId = BassAudioManager.GetFxIdForPart(audioPartIndex, note.HasDrumsTom, note.HasDrumsCymbal, note.FretMask == 128, note.HasDrumsSnare);
        if (!freestyleActive)
        {
            BassAudioManager.instance.SetStreamVolume(fxId, false, -1f);
        }
    }

    /// <summary>
    /// The per-frame flow matches Update, except the neck frets aren't refreshed and the paused or
    /// idle path plays PlayLegacyFreestyleSounds.
    /// </summary>
    protected override void UpdateGuitarTrack()
    {
        base.Update();
        if (hasDifferentIdleAnimations && _GameManager.isPaused && !inputSuspended)
        {
            inputSuspended = true;
        }
        else if (inputSuspended && noteCount != 0)
        {
            inputSuspended = false;
        }

        if (freestyleActive)
        {
            BassAudioManager.instance.SetInstrumentVolume(Chart.Instrument2.Drums, false, 0.15f);
        }
        else if (restoreStemVolume)
        {
            BassAudioManager.instance.SetInstrumentVolume(Chart.Instrument2.Drums, true, -1f);
        }

        if (_GameManager.isPaused || inputSuspended || (noteCount == 0 && !eagerPlayerTimeEnable))
        {
            PlayLegacyFreestyleSounds();
            return;
        }

        if (freestyleActive)
        {
            PlayFreestyleSounds();
            UpdateScore();
            return;
        }

        UpdateScore();
    }

    protected override bool IsGuitarInputMatched(Note note, ushort pressed)
    {
        return (pressed & note.FretMask) == note.FretMask;
    }

    /// <summary>
    /// This works like ShowNeckHit, but the relative shake is triggered by mask 8.
    /// </summary>
    protected void ShowNeckFlash(Note note)
    {
        if (isStarPowerActive)
        {
            neckController.OnNoteHit(note, true, noteHitColor);
        }
        else
        {
            neckController.OnNoteHit(note, false, noteHitColor);
        }

        if (note.FretMask == 8)
        {
            trackShaker.ShakeRelative(new Vector3(67f, 161f, 1084f), 415f);
        }
    }

    /// <summary>
    /// Maps single-bit masks to their lane velocity. Any other mask, such as a multi-bit chord or
    /// bit 8, reads the r lane.
    /// </summary>
    private int GetLaneVelocity(Note note)
    {
        if (note.FretMask == 1) { return laneVelocities.r; }
        if (note.FretMask == 2) { return laneVelocities.g; }
        if (note.FretMask == 4) { return laneVelocities.b; }
        if (note.FretMask == 8) { return laneVelocities.y; }
        if (note.FretMask == 128) { return laneVelocities.bl; }
        if (note.FretMask == 16) { return laneVelocities.replaceOpenNote; }
        if (note.FretMask == 32) { return laneVelocities.p; }
        if (note.FretMask == 64) { return laneVelocities.o; }
        return laneVelocities.r;
    }

    /// <summary>
    /// This follows the same order as HandleNoteHit with tighter rules. In-lane hits are limited to
    /// 4 tokens (valid state) or 2 and each one increments tappingToken, only double-lane notes
    /// widen the lane, and a failed non-kick hit clears the lane fully with FailLock. For example,
    /// with a valid state, four in-lane hits pass, and a fifth needs laneHitWindow.
    /// </summary>
    public override void HandleDoubleLaneHit(Note note)
    {
        if (canActivateStarPower && note.HasDrumActivation)
        {
            PlayAndScoreNote(note);
            return;
        }

        if ((note.FretMask & expectedNoteMask) != 0)
        {
            if (tappingToken < (hasValidPlayerState ? 4u : 2u))
            {
                tappingToken++;
                PlayAndScoreNote(note);
                return;
            }
        }

        if ((note.flags & Note.NoteFlags.DRUMS_LANE_DOUBLE) != 0 && expectedNoteMask != 0 && (expectedNoteMask & note.FretMask) == 0)
        {
            UpdateLaneStreamingEffect(note);
            tappingToken++;
            PlayAndScoreNote(note);
            return;
        }

        if ((note.FretMask & expectedNoteMask) != 0 && _GameManager.songTime - timeOfLastNoteComplete < laneHitWindow)
        {
            PlayAndScoreNote(note);
            return;
        }

        if ((note.FretMask & 0b110000000) == 0)
        {
            FailLock();
        }

        base.HandleDoubleLaneHit(note);
        int fxId = BassAudioManager.GetFxIdForPart(audioPartIndex, note.HasDrumsTom, note.HasDrumsCymbal, note.FretMask == 128, note.HasDrumsSnare);
        if (!freestyleActive)
        {
            BassAudioManager.instance.SetStreamVolume(fxId, false, -1f);
        }
    }

    /// <summary>
    /// The highlight flag passed to OnNoteHit is true whether or not star power is active.
    /// </summary>
    protected void ShowNeckPulse(Note note)
    {
        if (isStarPowerActive)
        {
            neckController.OnNoteHit(note, true, noteHitColor);
        }
        else
        {
            neckController.OnNoteHit(note, true, noteHitColor);
        }
    }

    #endregion

    /// <summary>
    /// Reads only for local players with input enabled. The controller path builds a held mask and
    /// keeps only the newly pressed bits. The other path takes press-down events and computes a
    /// velocity from an axis for each one.
    /// </summary>
    protected override void ReadDrumInput()
    {
        if (!inputEnabled) { return; }
        if (playerStuff.playerProfile.isRemotePlayer) { return; }

        analogInput = 0;
        inputBits = 0;
        if (usesControllerInput)
        {
            bool dyl = playerStuff.rewiredPlayer.GetButton(3);
            bool blu = playerStuff.rewiredPlayer.GetButton(2);
            bool red = playerStuff.rewiredPlayer.GetButton(0);
            bool yel = playerStuff.rewiredPlayer.GetButton(1);
            bool dbl = playerStuff.rewiredPlayer.GetButton(40);
            bool dfp = playerStuff.rewiredPlayer.GetButton(41);
            bool frp = playerStuff.rewiredPlayer.GetButton(42);
            bool flp = playerStuff.rewiredPlayer.GetButton(43);
            ushort fullInput = 0;
            if (dbl & dfp)
            {
                // Counts the groups in use, where the last term counts when red is held or when
                // neither frp nor flp is. For example, yel with frp gives 1 + 1 + 0 + 0 = 2, so
                // bit 4 is set and blu and dfp are cleared. The pad block then adds bit 0, giving
                // 0b00010001.
                int dvCount = (yel ? 1 : 0)
                    + ((blu | frp) ? 1 : 0)
                    + ((dyl | flp) ? 1 : 0)
                    + ((red || !(frp | flp)) ? 1 : 0);
                if (dvCount > 1)
                {
                    if (frp) { fullInput |= 0b00010000; blu = false; dfp = false; }
                    if (flp) { fullInput |= 0b00100000; dyl = false; dfp = false; }
                    if (!(frp | flp)) { fullInput |= 0b01000000; red = false; dfp = false; }
                }
            }
            
            // The pad bits are skipped only when dfp is still held without dbl. In that case the
            // dfp block below maps blu, dyl and red to bits 4 to 6.
            if (dbl || !dfp)
            {
                if (yel) { fullInput |= 0b00000001; }
                if (blu) { fullInput |= 0b00000010; }
                if (dyl) { fullInput |= 0b00000100; }
                if (red) { fullInput |= 0b00001000; }
            }
            
            if (dfp)
            {
                if (blu) { fullInput |= 0b00010000; }
                if (dyl) { fullInput |= 0b00100000; }
                if (red) { fullInput |= 0b01000000; }
            }
            // Because & binds tighter than ^, this keeps only the bits that were not held last
            // frame. For example, held 0b0011 followed by 0b0111 yields 0b0100.
            inputBits = (ushort) (fullInput ^ inputHeldTracker & fullInput);
            inputHeldTracker = fullInput;
        }
        else
        {
            if (playerStuff.rewiredPlayer.GetButtonDown(1))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(1);
                // The axis maps to a velocity of (axis − 0.5) × 254, rounded to even, so 1.0 gives
                // 127, 0.75 gives 64 (63.5 rounded to even) and anything under 0.5 goes negative.
                // A sensitivity setting of -1 stores -1 instead.
                laneVelocities.r = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b001;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(2))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(2);
                laneVelocities.g = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b0010;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(3))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(3);
                laneVelocities.b = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b0100;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(0))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(0);
                laneVelocities.y = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b01000;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(37))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(37);
                laneVelocities.replaceOpenNote = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b0010000;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(38))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(38);
                laneVelocities.p = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b0100000;
            }
            
            if (playerStuff.rewiredPlayer.GetButtonDown(39))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(39);
                laneVelocities.o = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b1000000;
            }
        }

        if (isLefty) { inputBits = FlipLeftHandBitsV2(inputBits); }

        // analogInput keeps the uncollapsed bits for the freestyle sounds. Unless the player is
        // lane-less, bits 4 to 6 are then folded onto bits 1 to 3. For example, 0b0010001 becomes
        // 0b0011.
        analogInput = inputBits;
        if (!isLaneLess) { inputBits = (ushort) ((inputBits & 0b1111) | ((inputBits & 0b1110000) >> 3)); }
        // The kick is added after the flip and the fold, so it always sits on bit 7 in both masks.
        if (playerStuff.rewiredPlayer.GetButtonDown(4) || playerStuff.rewiredPlayer.GetButtonDown(24))
        {
            inputBits |= 0b10000000;
            analogInput |= 0b10000000;
        }
    }

    protected override bool IsNoteHeld(Note note)
    {
        return IsInputMatched(note, inputBits);
    }

    /// <summary>
    /// Several of these masks cover more than one bit: -22 tests bits 1, 3, 5, 6 and above, and -8
    /// tests bit 3 and above. One press can therefore trigger several sounds. Lanes tested with
    /// &lt; 1 fall back to the default velocity at 0 as well.
    /// </summary>
    private void PlayLegacyFreestyleSounds()
    {
        if (!inputEnabled)
        {
            return;
        }

        if ((analogInput & 0b00001000) != 0)
        {
            BassAudioManager.instance.PlaySound(
                SoundID.FreestyleTom1,
                (short) (laneVelocities.y < 1 ? 127 : laneVelocities.y)
            );
        }

        if ((analogInput & 0b00000100) != 0)
        {
            BassAudioManager.instance.PlaySound(
                SoundID.FreestyleTom3,
                (short) (laneVelocities.g < 1 ? 101 : laneVelocities.g)
            );
        }

        if ((analogInput & 0b011) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(
                SoundID.FreestyleKick,
                (short) (laneVelocities.b < 0 ? 55 : laneVelocities.b)
            );
        }

        if ((analogInput & -22) != 0)
        {
            BassAudioManager.instance.PlaySound(
                SoundID.FreestyleCymbal3,
                (short) (laneVelocities.o < 0 ? 127 : laneVelocities.o)
            );
        }

        if ((analogInput & 0b00101010) != 0)
        {
            BassAudioManager.instance.PlaySound(
                SoundID.FreestyleCymbal2,
                (short) (laneVelocities.replaceOpenNote < 0 ? 77 : laneVelocities.replaceOpenNote)
            );
        }

        if ((analogInput & -8) != 0)
        {
            BassAudioManager.instance.PlaySoundWithOffset(
                SoundID.FreestyleCymbal1,
                (short) (laneVelocities.p < 1 ? 127 : laneVelocities.p)
            );
        }

        if ((analogInput & 0b10010000) != 0)
        {
            BassAudioManager.instance.PlaySound(
                SoundID.FreestyleHiHat,
                (short) (laneVelocities.bl < 1 ? 127 : laneVelocities.bl)
            );
        }
    }

    /// <summary>
    /// This applies the same swaps as CorrectFlagsForDrums but drops bit 7. The kick bit is only
    /// added after this flip.
    /// </summary>
    private ushort FlipLeftHandBitsV2(ushort frets)
    {
        ushort flipped = 0;

        if ((frets & 0b1000) != 0) { flipped |= 0b1; }
        if ((frets & 0b0010) != 0) { flipped |= 0b100; }
        if ((frets & 0b0100) != 0) { flipped |= 0b10; }
        if ((frets & 0b0001) != 0) { flipped |= 0b1000; }
        if ((frets & 0b01000000) != 0) { flipped |= 0b01000000; }
        if ((frets & 0b00010000) != 0) { flipped |= 0b00100000; }
        if ((frets & 0b00100000) != 0) { flipped |= 0b00010000; }
        return flipped;
    }

    /// <summary>
    /// This has the same structure as ReadDrumInput, with a different button layout, a separate
    /// group count and CorrectFlagsForDrums for lefty players.
    /// </summary>
    protected override void ReadGuitarInput()
    {
        if (!inputEnabled) { return; }
        if (playerStuff.playerProfile.isRemotePlayer) { return; }

        analogInput = 0;
        inputBits = 0;
        if (usesControllerInput)
        {
            bool blu = playerStuff.rewiredPlayer.GetButton(3);
            bool yel = playerStuff.rewiredPlayer.GetButton(2);
            bool grn = playerStuff.rewiredPlayer.GetButton(0);
            bool red = playerStuff.rewiredPlayer.GetButton(1);
            bool dbl = playerStuff.rewiredPlayer.GetButton(40);
            bool dfp = playerStuff.rewiredPlayer.GetButton(41);
            bool ycy = playerStuff.rewiredPlayer.GetButton(42);
            bool bcy = playerStuff.rewiredPlayer.GetButton(43);
            ushort fullInput = 0;
            if (dbl & dfp)
            {
                int padCount = (red ? 1 : 0)
                    + ((yel | ycy) ? 1 : 0)
                    + ((blu | bcy) ? 1 : 0);
                // The green term counts 0 only when grn is released while ycy or bcy is held.
                int greenCount = (!grn && (ycy | bcy)) ? 0 : 1;
                if (padCount + greenCount > 1)
                {
                    if (ycy) { fullInput |= 0b00010000; yel = false; dfp = false; }
                    if (bcy) { fullInput |= 0b00100000; blu = false; dfp = false; }
                    if (!(ycy | bcy)) { fullInput |= 0b01000000; grn = false; dfp = false; }
                }
            }

            if (dbl || !dfp)
            {
                if (red) { fullInput |= 0b00000001; }
                if (yel) { fullInput |= 0b00000010; }
                if (blu) { fullInput |= 0b00000100; }
                if (grn) { fullInput |= 0b00001000; }
            }

            if (dfp)
            {
                if (yel) { fullInput |= 0b00010000; }
                if (blu) { fullInput |= 0b00100000; }
                if (grn) { fullInput |= 0b01000000; }
            }
            inputBits = (ushort) (fullInput ^ inputHeldTracker & fullInput);
            inputHeldTracker = fullInput;
        }
        else
        {
            if (playerStuff.rewiredPlayer.GetButtonDown(1))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(1);
                laneVelocities.r = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00000001;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(2))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(2);
                laneVelocities.g = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00000010;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(3))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(3);
                laneVelocities.b = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00000100;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(0))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(0);
                laneVelocities.y = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00001000;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(37))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(37);
                laneVelocities.replaceOpenNote = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00010000;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(38))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(38);
                laneVelocities.p = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b00100000;
            }

            if (playerStuff.rewiredPlayer.GetButtonDown(39))
            {
                float axis = playerStuff.rewiredPlayer.GetAxis(39);
                laneVelocities.o = playerStuff.playerProfile.velocitySensitivity.CurrentValue == -1 ? -1 : (int)Math.Round((axis - 0.5f) * 2f * 127f, 0);
                inputBits |= 0b01000000;
            }
        }

        if (isLefty) { inputBits = CorrectFlagsForDrums(inputBits); }

        analogInput = inputBits;
        if (!isLaneLess) { inputBits = (ushort) ((inputBits & 0b1111) | ((inputBits & 0b1110000) >> 3)); }
        if (playerStuff.rewiredPlayer.GetButtonDown(4) || playerStuff.rewiredPlayer.GetButtonDown(24))
        {
            inputBits |= 0b10000000;
            analogInput |= 0b10000000;
        }
    }

    /// <summary>
    /// Resets the lane state, reads the profile and runs base.Awake. After that it sets isPro from
    /// the instrument and configures face-off, spawn sizes, two-track mode and DrumsPro
    /// lane-lessness.
    /// </summary>
    protected override void Awake()
    {
        expectedNoteMask = 0;
        normalLaneTokens = 0;
        hasValidPlayerState = false;
        timeOfLastNoteComplete = 0d;
        timeOfLastStrum = 0d;
        timeOfLastTap = 0d;
        tappingToken = 0u;
        strummingToken = 0u;
        performedRuntimeStrum = false;
        performedRuntimeTap = false;
        playerFretMin = (uint)playerStuff.playerProfile.dynamicsThreshold.CurrentValue;
        laneVelocities.ResetVelocities();
        isLefty = playerStuff.playerProfile.leftyFlip.GetBoolValue;
        base.Awake();
        isPro = playerStuff.playerProfile.instrument == StrikeCore.Instrument.ProDrums;

        hasFaceOff = true;
        if (isPro)
        {
            vrSpawnH = 0.04f;
            vrSpawnW = 0.025f;
            trackSidebarLeft.SetColorMode(ColorMode.PrecisionMode);
            trackSidebarRight.SetColorMode(ColorMode.PrecisionMode);
        }
        else
        {
            vrSpawnH = 0.085f;
            vrSpawnW = 0.0375f;
        }

        isSingleTrack = false;
        usesControllerInput = playerStuff.InputMethodIsController();
        isLaneLess = playerStuff.playerProfile.instrument == StrikeCore.Instrument.DrumsPro;
    }

    private partial struct LaneVelocities
    {
        /// <summary>
        /// -1 means the lane has no recorded velocity: freestyle playback then uses its default,
        /// and dynamics checks fail.
        /// </summary>
        public void ResetVelocities()
        {
            r = g = b = y = -1;
            bl = replaceOpenNote = p = o = -1;
        }

        /// <summary>
        /// The body is the same as ResetVelocities and sets all eight lanes to -1.
        /// </summary>
        public void ResetAllVelocities()
        {
            r = g = b = y = -1;
            bl = replaceOpenNote = p = o = -1;
        }
    }
}
