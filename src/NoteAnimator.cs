/*
 * Keeps a shared animation frame and short-lived note hit and miss effects. Each UpdateAnimations
 * call advances a 16-frame cycle at 30 frames per second and drops effects older than a quarter
 * second. ReportNoteHit and ReportNoteMiss add effects stamped with Time.time.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteAnimator : MonoBehaviour
{
    public const int FrameCount = 16;

    public const float FrameRate = 30f;

    public const float EffectLength = 0.25f;

    /// <summary>
    /// Static, so every instance shares it, and the most recently updated animator sets it.
    /// </summary>
    public static int currentFrame;

    public readonly List<NoteEffect> effects = new List<NoteEffect>();

    private float elapsed;

    public struct NoteEffect
    {
        public BasePlayer player;

        public Note note;

        public ushort frets;

        public bool hit;

        public float startTime;
    }

    public void UpdateAnimations()
    {
        elapsed += Time.deltaTime;
        // Example: with 1.0 s elapsed, 30 % 16 gives frame 14.
        currentFrame = (int)(elapsed * FrameRate) % FrameCount;
        effects.RemoveAll(e => Time.time - e.startTime > EffectLength);
    }

    public void ReportNoteHit(BasePlayer player, Note note, ushort frets)
    {
        effects.Add(new NoteEffect { player = player, note = note, frets = frets, hit = true, startTime = Time.time });
    }

    public void ReportNoteMiss(BasePlayer player, Note note, ushort frets)
    {
        effects.Add(new NoteEffect { player = player, note = note, frets = frets, hit = false, startTime = Time.time });
    }
}
