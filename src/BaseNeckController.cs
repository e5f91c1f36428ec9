/*
 * Serves as the base for neck visuals. Almost every member is an empty virtual hook for fret,
 * flame, layout and strum effects, for derived controllers to override, and the coroutine hooks
 * end at once. The one working piece is the intro. PlayIntro starts it on the neck transform, or
 * on this object's own transform when no neck is assigned, and it slides that transform up from
 * below into the position it held when the intro began. The palette field is written from outside,
 * by the player's color setup.
 */
using System.Collections;
using UnityEngine;

public class BaseNeckController : MonoBehaviour
{
    /// <summary>
    /// Duration of the intro slide in seconds; the offset reaches zero at this point.
    /// </summary>
    public const float IntroLength = 0.5f;

    public Transform neck;

    /// <summary>
    /// How far below its resting spot, in local units, the neck starts the intro.
    /// </summary>
    public float introDrop = 5f;

    public ColorPalette gameColorSettings;

    public BaseFretAnimator[] fretAnimators;

    public Animator[] flameAnimators;

    public Animator[] glowAnimators;

    public Animator[] sustainFlameAnimators;

    public Animator[] laneEffectAnimators;

    protected ushort lastFretMask;

    public virtual void PlayIntro()
    {
        StartCoroutine(IntroRoutine(neck != null ? neck : transform));
    }

    protected ushort TranslateFretCode(ushort fretCode)
    {
        return fretCode;
    }

    public virtual void ResetAllFrets() { }

    public virtual void SetFretHeldState(ushort frets) { }

    public virtual void ResetFretMask(ushort frets) { }

    public virtual void HandleSustainHit(Note note, bool showStriker, bool starPower) { }

    public virtual void SetHighlightAll(bool starPower) { }

    public virtual void DeactivateAll() { }

    public virtual void MirrorLayoutOne() { }

    public virtual void MirrorLayoutTwo() { }

    public virtual void MirrorLayoutThree() { }

    public virtual void MirrorLayoutFour() { }

    public virtual void ShowFlames() { }

    public virtual void HideAllFlames() { }

    public virtual void ClearNoteFlames() { }

    public virtual void PlayHitFlames(Note note, bool playLaneEffect, bool isSustain) { }

    public virtual void PlayNoteFlames(Note note, bool playLaneEffect, bool isSustain) { }

    public virtual void PlayReleaseFlames(Note note, bool playLaneEffect, bool isSustain) { }

    public virtual void PlayStrumFlames(Note note, bool playLaneEffect, bool isSustain) { }

    public virtual void ApplyFretColors(ushort frets) { }

    public virtual void ApplyChordMask(ushort chordMask) { }

    public virtual void SetTapEnabled(bool tapEnabled) { }

    public virtual void OnNoteHit(Note note, bool strumming, bool flame) { }

    public virtual void SetFretsModern(ushort pads) { }

    public virtual void SetFretsLegacy(ushort pads) { }

    public virtual void OnFretChanged(ushort fret) { }

    public virtual void OnOpenStateChanged(bool open) { }

    public virtual void OnStrumEnded() { }

    public virtual void EnableFretRemap() { }

    public virtual void SetRemapOn() { }

    public virtual void SetRemapOff() { }

    public virtual void ApplyAltLayout() { }

    public virtual void ApplyMutedLayout() { }

    public virtual void ResetVisuals() { }

    protected virtual IEnumerator ResetFretsRoutineLate() { yield break; }

    protected virtual IEnumerator RunPulseSequence() { yield break; }

    protected virtual IEnumerator RunPulseSequenceCopy() { yield break; }

    protected virtual IEnumerator RunDecayRoutine() { yield break; }

    protected virtual IEnumerator RunShortRoutine() { yield break; }

    protected virtual IEnumerator OpenStrumRoutine() { yield break; }

    protected virtual IEnumerator CloseStrumRoutine() { yield break; }

    protected virtual IEnumerator StrumRoutine() { yield break; }

    protected virtual IEnumerator IdleRoutine() { yield break; }

    private IEnumerator IntroRoutine(Transform target)
    {
        // The position at the start is taken as the resting spot the neck rises back to.
        Vector3 end = target.localPosition;
        for (float t = 0f; t < IntroLength; t += Time.deltaTime)
        {
            // The offset shrinks linearly: with the default 5-unit drop, halfway (t = 0.25 s) puts
            // the neck 2.5 units below its resting spot.
            target.localPosition = end - new Vector3(0f, introDrop * (1f - t / IntroLength), 0f);
            yield return null;
        }
        // Snaps to the exact resting spot, because the last frame's step usually stops short of
        // the full length.
        target.localPosition = end;
    }
}
