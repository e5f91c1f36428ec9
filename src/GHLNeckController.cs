/*
 * Drives fret, flame and lane-effect animator objects on a neck display. Flames are chosen by
 * testing bits of a note's FretMask, and ApplyFretColors folds a six-bit mask into three per-lane
 * values. The MirrorLayout methods reverse the fret and lane-effect arrays in place, swap two
 * flame entries and set or clear forcedOn, which ApplyFretColors reads when it builds each lane
 * value. Each of the four coroutines walks one set bit from 1 up to 0x40 and calls ApplyFretColors
 * every frame; lastFretMask makes repeat calls with the same mask return at once.
 */
using System.Collections;
using UnityEngine;

public class GHLNeckController : BaseNeckController {
    /// <summary>
    /// Real-time seconds between bit shifts in the pulse coroutines; with 0.1 and six shifts before
    /// the loop ends, a sequence lasts at least about 0.6 s, rounded up to frame boundaries.
    /// </summary>
    float pulseStepInterval = 0.1f;

    /// <summary>
    /// Set true by MirrorLayoutOne, Two and Three and false by MirrorLayoutFour; ApplyFretColors
    /// uses it to add bit 0b100 to every lit lane.
    /// </summary>
    private bool forcedOn;

    /// <summary>
    /// The loop bound comes from fretAnimators, so flameAnimators and laneEffectAnimators need at
    /// least as many entries, and flameAnimators also needs index 6 for the lines after the loop.
    /// </summary>
    public override void ShowFlames() {
        for (int i = 0; i < fretAnimators.Length; i += 1) {
            fretAnimators[i].gameObject.SetActive(true);
            flameAnimators[i].gameObject.SetActive(true);
            laneEffectAnimators[i].gameObject.SetActive(false);
        }

        flameAnimators[6].gameObject.SetActive(false);
        flameAnimators[4].gameObject.SetActive(false);

    }

    /// <summary>
    /// The four tests are independent, so one note can fire several flames; for FretMask 0b1 the
    /// tests at 25, 33 and 37 match (flames 1, 4, 5 and 3), and the test at 29 does not, because 1
    /// &amp; ~1 is 0.
    /// </summary>
    public override void PlayNoteFlames(Note note, bool playLaneEffect, bool isSustain) {
        if (!SettingsController.noteFlames) return;

        if ((note.FretMask & 0b101) != 0) {
            flameAnimators[1].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[0].PlayAnimState();
        }
        if ((note.FretMask & ~0b1) != 0) {
            flameAnimators[0].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[0].PlayAnimState();
        }
        if ((note.FretMask & 0b100011) != 0) {
            flameAnimators[4].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[6].PlayAnimState();
        }
        if ((note.FretMask & ~0b11000) != 0) {
            flameAnimators[5].PlayAnimState(isSustain);
            flameAnimators[3].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[0].PlayAnimState();
        }
    }

    /// <summary>
    /// Calling this twice puts both arrays and the swapped flames back in their first order, but
    /// forcedOn stays true.
    /// </summary>
    public override void MirrorLayoutOne() {
        System.Array.Reverse(fretAnimators);
        System.Array.Reverse(laneEffectAnimators);
        var first = flameAnimators[0];
        var second = flameAnimators[2];
        flameAnimators[0] = second;
        flameAnimators[2] = first;

        forcedOn = true;
    }

    /// <summary>
    /// i doubles only once more than pulseStepInterval real seconds have passed since the last
    /// step, so masks 1, 2, 4 … 0x40 are each shown for one or more frames. realtimeSinceStartup
    /// keeps the pace independent of Time.timeScale.
    /// </summary>
    protected override IEnumerator RunPulseSequence() {
        ushort i = 1;
        float lastStep = Time.realtimeSinceStartup;
        while (i < 0x80) {
            ApplyFretColors(i);
            if (lastStep + pulseStepInterval < Time.realtimeSinceStartup) {
                i <<= 1;
                lastStep = Time.realtimeSinceStartup;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Bits 0–2 set bit 0 of lanes one to three, and bits 3–5 set bit 1; higher bits are ignored.
    /// For example, 0b001010 gives firstLane 0b10 and secondLane 0b1, which become 0b110 and 0b101
    /// when forcedOn is set. Mask 0x40 leaves all three lanes at zero. Each fret animator must be a
    /// GHLFret_Animator, because the as-cast yields null otherwise.
    /// </summary>
    public override void ApplyFretColors(ushort fretMask) {
        if (fretMask == lastFretMask) return;

        ushort firstLane = 0;
        ushort secondLane = 0;
        ushort thirdLane = 0;

        if ((fretMask & 0b1) != 0) firstLane |= 0b1;
        if ((fretMask & 0b10) != 0) secondLane |= 0b1;
        if ((fretMask & 0b100) != 0) thirdLane |= 0b1;

        if ((fretMask & 0b1000) != 0) firstLane |= 0b10;
        if ((fretMask & 0b10000) != 0) secondLane |= 0b10;
        if ((fretMask & 0b100000) != 0) thirdLane |= 0b10;


        //Forced On
        if (forcedOn) {
            if (firstLane != 0) firstLane |= 0b100;
            if (secondLane != 0) secondLane |= 0b100;
            if (thirdLane != 0) thirdLane |= 0b100;
        }


        (fretAnimators[0] as GHLFret_Animator).ShowFretFrameFour(gameColorSettings, 0, firstLane);
        (fretAnimators[1] as GHLFret_Animator).ShowFretFrameFour(gameColorSettings, 1, secondLane);
        (fretAnimators[2] as GHLFret_Animator).ShowFretFrameFour(gameColorSettings, 2, thirdLane);
        // Stored only after all three frets are drawn; the early return compares only the mask,
        // not forcedOn.
        lastFretMask = fretMask;
    }

    /// <summary>
    /// Chord masks are ignored by this controller.
    /// </summary>
    public override void ApplyChordMask(ushort chordMask) {
        return;
    }

    /// <summary>
    /// For FretMask 0b1, the first three tests match (flames 1, 0 and 8) and the fourth does not. A
    /// mask of only 0b1000000 matches none of the tests. flameAnimators needs index 8 and
    /// laneEffectAnimators needs index 7.
    /// </summary>
    public override void PlayReleaseFlames(Note note, bool playLaneEffect, bool isSustain) {
        if (!SettingsController.noteFlames) return;

        if ((note.FretMask & ~0b1000000) != 0) {
            flameAnimators[1].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[0].PlayAnimState();
        }
        if ((note.FretMask & ~0b1100100) != 0) {
            flameAnimators[0].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
        if ((note.FretMask & 0b101111) != 0) {
            flameAnimators[8].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[7].PlayAnimState();
        }
        if ((note.FretMask & ~0b1010111) != 0) {
            flameAnimators[4].PlayAnimState(isSustain);
            flameAnimators[6].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
    }

    /// <summary>
    /// Same as MirrorLayoutOne but swaps flames 1 and 3.
    /// </summary>
    public override void MirrorLayoutTwo() {
        System.Array.Reverse(fretAnimators);
        System.Array.Reverse(laneEffectAnimators);
        var first = flameAnimators[1];
        var second = flameAnimators[3];
        flameAnimators[1] = second;
        flameAnimators[3] = first;

        forcedOn = true;
    }

    /// <summary>
    /// Uses the same stepping as RunPulseSequence.
    /// </summary>
    protected override IEnumerator RunPulseSequenceCopy() {
        ushort i = 1;
        float lastStep = Time.realtimeSinceStartup;
        while (i < 0x80) {
            ApplyFretColors(i);
            if (lastStep + pulseStepInterval < Time.realtimeSinceStartup) {
                i <<= 1;
                lastStep = Time.realtimeSinceStartup;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Addition binds tighter than &amp;, so the masks are 69 (bits 0, 2, 6), 10 (bits 1, 3), 61
    /// (bits 0, 2–5) and every bit except bit 1.
    /// </summary>
    public override void PlayStrumFlames(Note note, bool playLaneEffect, bool isSustain) {
        if (!SettingsController.noteFlames) return;

        if ((note.FretMask & 65 + 4) != 0) {
            flameAnimators[0].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
        if ((note.FretMask & 8 + 2) != 0) {
            flameAnimators[1].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
        if ((note.FretMask & 16 + 32 + 8 + 4 + 1) != 0) {
            flameAnimators[2].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[6].PlayAnimState();
        }
        if ((note.FretMask & ~(2)) != 0) {
            flameAnimators[4].PlayAnimState(isSustain);
            flameAnimators[6].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
    }

    /// <summary>
    /// Uses the same length rule as ShowFlames; the lines after the loop need flameAnimators index
    /// 4.
    /// </summary>
    public override void HideAllFlames() {
        for (int i = 0; i < fretAnimators.Length; i++) {
            fretAnimators[i].gameObject.SetActive(false);
            flameAnimators[i].gameObject.SetActive(false);
            laneEffectAnimators[i].gameObject.SetActive(false);
        }

        flameAnimators[3].gameObject.SetActive(false);
        flameAnimators[4].gameObject.SetActive(false);

    }

    /// <summary>
    /// Uses the same stepping as RunPulseSequence.
    /// </summary>
    protected override IEnumerator RunDecayRoutine() {
        ushort i = 1;
        float lastStep = Time.realtimeSinceStartup;
        while (i < 0x80) {
            ApplyFretColors(i);
            if (lastStep + pulseStepInterval < Time.realtimeSinceStartup) {
                i <<= 1;
                lastStep = Time.realtimeSinceStartup;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Uses the same stepping as RunPulseSequence.
    /// </summary>
    protected override IEnumerator RunShortRoutine() {
        ushort i = 1;
        float lastStep = Time.realtimeSinceStartup;
        while (i < 0x80) {
            ApplyFretColors(i);
            if (lastStep + pulseStepInterval < Time.realtimeSinceStartup) {
                i <<= 1;
                lastStep = Time.realtimeSinceStartup;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Tap state has no effect on this controller.
    /// </summary>
    public override void SetTapEnabled(bool tapEnabled) {
        return;
    }

    /// <summary>
    /// Same as MirrorLayoutOne but swaps flames 1 and 6.
    /// </summary>
    public override void MirrorLayoutThree() {
        System.Array.Reverse(fretAnimators);
        System.Array.Reverse(laneEffectAnimators);
        var first = flameAnimators[1];
        var second = flameAnimators[6];
        flameAnimators[1] = second;
        flameAnimators[6] = first;

        forcedOn = true;
    }

    /// <summary>
    /// Swaps flames 0 and 4 and clears forcedOn, so later ApplyFretColors calls stop adding 0b100.
    /// </summary>
    public override void MirrorLayoutFour() {
        System.Array.Reverse(fretAnimators);
        System.Array.Reverse(laneEffectAnimators);
        var first = flameAnimators[0];
        var second = flameAnimators[4];
        flameAnimators[0] = second;
        flameAnimators[4] = first;

        forcedOn = false;
    }

    /// <summary>
    /// The masks pair bit k with bit k+3 for lanes 0–2 (9, 18, 36), the same pairing
    /// ApplyFretColors uses; bit 6 fires flames 3 and 4 together.
    /// </summary>
    public override void PlayHitFlames(Note note, bool playLaneEffect, bool isSustain) {
        if (!SettingsController.noteFlames) return;

        if ((note.FretMask & 0b1 + 0b1000) != 0) {
            flameAnimators[0].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[0].PlayAnimState();
        }
        if ((note.FretMask & 2 + 16) != 0) {
            flameAnimators[1].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
        if ((note.FretMask & 4 + 32) != 0) {
            flameAnimators[2].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[2].PlayAnimState();
        }
        if ((note.FretMask & 64) != 0) {
            flameAnimators[3].PlayAnimState(isSustain);
            flameAnimators[4].PlayAnimState(isSustain);
            if (playLaneEffect) laneEffectAnimators[1].PlayAnimState();
        }
    }

    /// <summary>
    /// There is nothing to clear here; the call returns at once.
    /// </summary>
    public override void ClearNoteFlames() {
        return;
    }
}
