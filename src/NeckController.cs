/*
 * Drives the per-lane hit effects of a five-lane guitar highway: held-fret states, flames, glows,
 * strikers, sustain sparks and particle bursts, plus a separate effect for open notes. Start fills
 * the lane colours from gameColorSettings, and Awake turns particle emission off when the
 * particles setting is off. HandleSustainHit plays effects for every lane in a note's fret mask,
 * and ResetFretMask or ResetAllFrets later stops the persistent sustain effects. Update recolours
 * the flames every 0.7 seconds while per-fret flame colours are on. The static particlesEnabled
 * flag is shared by every instance, and the last Start to run sets it.
 */
using CHNetwork.Guitar;
using Rewired;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NeckController : BaseNeckController
{
    public Animator[] noteAnimators;

    public Animator[] sustainAnimators;

    public Animator[] strikerAnimators;

    [SerializeField] private OpenHitAnimator openHitAnimator;

    [SerializeField] private ParticleSystem[] noteParticles;

    [SerializeField] private ParticleSystem[] sustainParticles;

    private float timeLeft = 0.15f;

    private ushort lastHeldFrets = 0;

    /// <summary>
    /// Set by DeactivateAll and never cleared here; once true it stops the open-note hit animation
    /// from playing.
    /// </summary>
    private bool hideStrum;

    private ParticleSystem.MinMaxGradient noteParticleColor;

    private ParticleSystem.MinMaxGradient hitParticleColor;

    private static bool particlesEnabled = true;
    private ParticleSystem.MainModule particleMain;

    /// <summary>
    /// Lane colours in index order green, red, yellow, blue, orange, used by lane index in Start
    /// and Update.
    /// </summary>
    Color[] noteColors;
    /// <summary>
    /// Seconds gathered toward the next 0.7 second flame recolour in Update.
    /// </summary>
    float ticker;
    /// <summary>
    /// Makes Update reset the flames to strikerFlame once per switch to shared colours, not every
    /// frame.
    /// </summary>
    bool colorsReset;
    #region strum
    public override void ResetAllFrets()
    {
        openHitAnimator.ResetPersistent();
        for (int i = 0; i < 5; i++)
        {
            fretAnimators[i].IsAnchored = false;
            sustainParticles[i].Stop();
            noteAnimators[i].ResetPersistent();
            sustainAnimators[i].ResetPersistent();
        }
    }
    /// <summary>
    /// Bit i of value is lane i; for example, 5 (binary 101) activates lanes 0 and 2. Other lanes
    /// are set inactive only if they are playing. Equal values return early, so a held chord
    /// doesn't re-trigger SetActive every frame.
    /// </summary>
    public override void SetFretHeldState(ushort value)
    {
        if (value == lastHeldFrets)
        {
            return;
        }
        for (int i = 0; i < 5; i++)
        {
            int mask = 1 << i;
            if ((value & mask) != 0)
            {
                fretAnimators[i].SetActive();
            }
            else if (fretAnimators[i].IsPlaying)
            {
                fretAnimators[i].SetInactive();
            }
        }
        lastHeldFrets = value;
    }
    /// <summary>
    /// When GlobalVariables.instance is null the emission modules keep their authored state.
    /// </summary>
    private void Awake()
    {
        if (GlobalVariables.instance == null)
        {
            return;
        }
        if (!(bool)SettingsController.particles)
        {
            foreach (ParticleSystem p in noteParticles)
            {
                ParticleSystem.EmissionModule em = p.emission;
                em.enabled = false;
            }
            foreach (ParticleSystem p in sustainParticles)
            {
                ParticleSystem.EmissionModule em = p.emission;
                em.enabled = false;
            }
        }
    }

    /// <summary>
    /// The effect arrays are reversed so each lane index points at the mirrored lane's object. Only
    /// the first five noteParticles are reversed. The fret objects are not reordered but trade
    /// places: i = 0 and 1 swap lanes 0/4 and 1/3, leaving lane 2 in place. Each gets its partner's
    /// scale with x negated to flip it, and z set to 1.
    /// </summary>
    public override void MirrorLayoutFour()
    {
        System.Array.Reverse(noteAnimators);
        System.Array.Reverse(sustainAnimators);
        System.Array.Reverse(glowAnimators);
        System.Array.Reverse(strikerAnimators);
        System.Array.Reverse(flameAnimators);
        System.Array.Reverse(noteParticles, 0, 5);
        System.Array.Reverse(sustainParticles);
        for (int i = 0; i < 2; i++)
        {
            Vector3 localPos = fretAnimators[i].transform.localPosition;
            Vector3 localPos2 = fretAnimators[4 - i].transform.localPosition;

            Vector3 localScale = fretAnimators[i].transform.localScale;
            Vector3 localScale2 = fretAnimators[4 - i].transform.localScale;

            fretAnimators[i].transform.localPosition = localPos2;
            fretAnimators[i].transform.localScale = new Vector3(-localScale2.x, localScale2.y, 1);

            fretAnimators[4 - i].transform.localPosition = localPos;
            fretAnimators[4 - i].transform.localScale = new Vector3(-localScale.x, localScale.y, 1);
        }
    }
    #endregion

    #region Color Assign Functions
    /// <summary>
    /// MainModule is a Unity proxy struct, so setting startColor on the copy changes the particle
    /// system. Star power takes the colour built from StrikerHitParticleSpActive.
    /// </summary>
    private void SetHitColor(ParticleSystem.MainModule ps, bool starPower)
    {
        if (starPower)
        {
            ps.startColor = noteParticleColor;
            return;
        }
        ps.startColor = hitParticleColor;
    }
    #endregion

    /// <summary>
    /// Clears frets one after another with 0.1 s gaps; with five frets the last clears 0.4 s after
    /// the first.
    /// </summary>
    protected override IEnumerator ResetFretsRoutineLate()
    {
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].SetAnimationState(false, false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// The colours apply to bursts emitted after this call.
    /// </summary>
    public override void SetHighlightAll(bool starPower)
    {
        for (int q = 0; q < 5; ++q)
        {
            SetHitColor(sustainParticles[q].main, starPower);
            SetHitColor(noteParticles[q].main, starPower);
            noteAnimators[q].LockInPlaceAnim(starPower);
        }
    }

    #region Starting
    private void Start()
    {
        Color green = gameColorSettings.guitarNoteGreen;
        Color red = gameColorSettings.guitarNoteRed;
        Color yellow = gameColorSettings.guitarNoteYellow;
        Color blue = gameColorSettings.guitarNoteBlue;
        Color orange = gameColorSettings.guitarNoteOrange;
        noteColors = new Color[] { green, red, yellow, blue, orange };
        openHitAnimator.spHitColor = gameColorSettings.strikerFlameSP;
        openHitAnimator.hitColor = gameColorSettings.openHitColor;
        int index = 0;
        foreach (Animator animator in flameAnimators)
        {
            if (Time.deltaTime == 1f)
            {
                animator.particleColor = gameColorSettings.strikerFlame;
            }
            else
            {
                animator.particleColor = noteColors[index];
            }
            index++;
            animator.altparticleColor = gameColorSettings.strikerFlameSP;
        }
        foreach (Animator animator in noteAnimators)
        {
            animator.particleColor = gameColorSettings.StrikerHoldSpark;
            animator.altparticleColor = gameColorSettings.StrikerHoldSparkSpActive;
        }
        foreach (Animator animator in strikerAnimators)
        {
            animator.particleColor = gameColorSettings.StrikerHitParticle;
        }
        // Both gradients are kept so SetHitColor can switch particle colour on each hit without
        // reading settings again.
        noteParticleColor = new ParticleSystem.MinMaxGradient(gameColorSettings.StrikerHitParticleSpActive);
        hitParticleColor = new ParticleSystem.MinMaxGradient(gameColorSettings.StrikerHitParticle);
        foreach (ParticleSystem p in noteParticles)
        {
            particleMain = p.main;
            particleMain.startColor = hitParticleColor;
        }
        foreach (ParticleSystem p in sustainParticles)
        {
            particleMain = p.main;
            particleMain.startColor = hitParticleColor;
        }
        // Gates all flame and particle playback in HandleSustainHit.
        particlesEnabled = (bool)SettingsController.noteFlames;
    }
    #endregion

    #region Open Hit animators
    public override void HandleSustainHit(Note note, bool showStriker, bool starPower)
    {
        // Any positive length counts as a sustain and selects the persistent effects.
        bool isSustain = note.Length > 0;
        // A mask of 64 takes the open-note path: the wide open effect, the middle lane's glow and
        // striker, and a non-sustain state on every fret that is neither playing nor anchored.
        if (note.FretMask == 64)
        {
            if (particlesEnabled && !hideStrum)
            {
                openHitAnimator.PlayAnimState(isSustain);
            }
            if (showStriker)
            {
                glowAnimators[2].PlayAnimState();
                strikerAnimators[2].PlayAnimState();
            }
            for (int q = 0; q < 5; ++q)
            {
                if (fretAnimators[q].IsPlaying == false && fretAnimators[q].IsAnchored == false)
                {
                    fretAnimators[q].SetAnimationState(false, true);
                }
            }
            return;
        }
        // GetFrets enumerates the lane indices set in the mask, and each one indexes the per-lane
        // arrays.
        var maskBase = (CHStrumMask)note.FretMask;
        var mask = maskBase.GetFrets();
        while (mask.MoveNext())
        {
            int curr = mask.Current;
            fretAnimators[curr].SetAnimationState(isSustain, false);
            if (particlesEnabled)
            {
                flameAnimators[curr].PlayAnimState(starPower);
                if (isSustain == true)
                {
                    SetHitColor(sustainParticles[curr].main, starPower);
                    // Toggling the object off and on before Play restarts the sustain particles
                    // from scratch even if they are still running.
                    sustainParticles[curr].gameObject.SetActive(false);
                    sustainParticles[curr].gameObject.SetActive(true);
                    sustainParticles[curr].Play();
                    noteAnimators[curr].PlayAnimState(starPower);
                    sustainAnimators[curr].PlayAnimState();
                }
                else
                {
                    SetHitColor(noteParticles[curr].main, starPower);
                    noteParticles[curr].Play();
                }
            }
            if (showStriker)
            {
                glowAnimators[curr].PlayAnimState();
                strikerAnimators[curr].PlayAnimState();
                // These colour changes come after the bursts above, so they affect the next
                // emission.
                SetHitColor(sustainParticles[curr].main, starPower);
                SetHitColor(noteParticles[curr].main, starPower);
            }
        }
    }

    /// <summary>
    /// Undoes the persistent parts of HandleSustainHit for the lanes in the mask, with 64 again
    /// meaning the open effect.
    /// </summary>
    public override void ResetFretMask(ushort fretMask)
    {
        if (fretMask == 64)
        {
            openHitAnimator.ResetPersistent();
            return;
        }
        var maskBase = (CHStrumMask)fretMask;
        var mask = maskBase.GetFrets();
        while (mask.MoveNext())
        {
            int curr = mask.Current;
            fretAnimators[curr].IsAnchored = false;
            sustainParticles[curr].Stop();
            noteAnimators[curr].ResetPersistent();
            sustainAnimators[curr].ResetPersistent();
        }
    }
    #endregion

    /// <summary>
    /// The loop length comes from fretAnimators, so each other per-lane array must have at least
    /// that many entries.
    /// </summary>
    public override void DeactivateAll()
    {
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            noteAnimators[i].gameObject.SetActive(false);
            sustainAnimators[i].gameObject.SetActive(false);
            strikerAnimators[i].gameObject.SetActive(false);
            noteParticles[i].gameObject.SetActive(false);
            sustainParticles[i].gameObject.SetActive(false);
            hideStrum = true;
            flameAnimators[i].gameObject.SetActive(false);
            glowAnimators[i].gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // With per-fret colours off, flames go back to the shared strikerFlame colour once, and
        // the timer stops.
        if (!cUtilityClass.perFretFlameColors)
        {
            if (!colorsReset)
            {
                colorsReset = true;
                foreach (Animator animator in flameAnimators)
                {
                    animator.particleColor = gameColorSettings.strikerFlame;
                }
            }
            return;
        }
        colorsReset = false;
        ticker += Time.deltaTime;
        // Subtracting keeps the extra time, so 0.75 leaves 0.05 toward the next recolour.
        if (ticker > 0.7f)
        {
            ticker -= 0.7f;
            Animator[] animators = flameAnimators;
            for (int i = 0; i < animators.Length; i++)
            {
                Color color = noteColors[i];
                float intensity = cUtilityClass.colorIntensity;
                // An intensity of -1 or less gives black. A positive value blends toward the
                // colour scaled so its brightest channel is 1: (0.8, 0.2, 0) at 0.5 becomes (0.9,
                // 0.225, 0). Values between -1 and 0 scale it down: -0.5 halves each channel.
                if (intensity <= -1)
                {
                    color = Color.black;
                }
                else if (intensity > 0)
                {
                    float max = color.maxColorComponent;
                    if (max > 0)
                    {
                        color = Color.Lerp(color, color * (1 / max), intensity);
                    }
                }
                else
                {
                    color *= 1 + intensity;
                }
                // Scaling also changes alpha, so it is set back to 1.
                color.a = 1;
                animators[i].particleColor = color;
            }
        }
    }
}
