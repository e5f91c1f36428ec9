/*
 * Drives the drum neck's per-lane visuals (fret animators, hit flames, accent and ghost flames,
 * particles and the open-hit flame) from fret bitmasks and note hits. SetFretsLegacy and
 * SetFretsModern turn an incoming bitmask into lane indexes, optionally remapping it first when
 * isProDrumsChart is set, and share lastBitmask so a repeated mask does nothing. OnNoteHit picks
 * the flame kind per lane from the note's accent or ghost flags and tints the hit particles. The
 * layout methods switch whole groups of per-lane objects on or off. Awake may turn particle
 * emission off, and Start then assigns colours from gameColorSettings.
 */
using System.Collections;
using UnityEngine;

public partial class DrumsNeckController : BaseNeckController
{
    public Animator[] SecondaryFlameAnimators;
    [SerializeField] private OpenHitAnimator openHitAnimator;
    [SerializeField] private ParticleSystem[] noteParticles;
    [SerializeField] private ParticleSystem[] accentParticles;
    public Animator[] HopoAnimators;
    public Animator[] AccentAnimators;
    /// <summary>
    /// Last mask handled by either SetFrets method, stored after any remap, so an unchanged input
    /// skips all animation work.
    /// </summary>
    private ushort lastBitmask;
    /// <summary>
    /// When true, OnNoteHit skips the open-hit flame; only the layout methods change it.
    /// </summary>
    private bool hideOpenHit;
    /// <summary>
    /// Set by EnableFretRemap or SetRemapOn and cleared by SetRemapOff; it decides whether incoming
    /// masks are remapped before use.
    /// </summary>
    private bool isProDrumsChart;
    private ParticleSystem.MinMaxGradient nonAccentNote;
    private ParticleSystem.MinMaxGradient accentNote;

    /// <summary>
    /// Hides every per-lane object. SecondaryFlameAnimators, noteParticles, accentParticles,
    /// flameAnimators, sustainFlameAnimators, HopoAnimators and AccentAnimators are indexed by the
    /// fret index, so each must be at least as long as fretAnimators.
    /// </summary>
    public override void ResetVisuals()
    {
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            SecondaryFlameAnimators[i].gameObject.SetActive(false);
            noteParticles[i].gameObject.SetActive(false);
            accentParticles[i].gameObject.SetActive(false);
            hideOpenHit = true;
            flameAnimators[i].gameObject.SetActive(false);
            sustainFlameAnimators[i].gameObject.SetActive(false);
            HopoAnimators[i].gameObject.SetActive(false);
            AccentAnimators[i].gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        // Without the global instance, particle settings are not read and emission stays as
        // configured.
        if (GlobalVariables.instance == null)
            return;
        if (!SettingsController.particles)
        {
            foreach (var particle in noteParticles)
            {
                var emission = particle.emission;
                emission.enabled = false;
            }
            foreach (var particle in accentParticles)
            {
                var emission = particle.emission;
                emission.enabled = false;
            }
        }
    }

    public override void SetFretsLegacy(ushort bitmask)
    {
        if (isProDrumsChart)
            bitmask = TranslateFretCode(bitmask);

        if (bitmask == lastBitmask)
            return;

        // Any sustain bit puts every fret into the sustain animation state before the per-lane
        // strikes are played.
        if ((bitmask & (ushort)DrumAndBassFretFlags.AnySustain) != 0)
        {
            for (int i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetAnimationState(true, true);
            }
        }

        for (int i = 0; i < fretAnimators.Length; i++)
        {
            // Bits with values 2, 4, 32 and 64 are kept in place, and 16 and 32 are shifted down
            // one bit. For example, 16 gives 8 (lane 3), 2 gives lane 1, and 32 sets both 32 and
            // 16. Only bits below fretAnimators.Length select a lane.
            int maskToCheck = (bitmask & 0b1100110) | ((bitmask & 0b0110001) >> 1);
            int fretBitmask = 1 << i;
            if ((maskToCheck & fretBitmask) != 0)
            {
                fretAnimators[i].SetInactive();
                // The fret is reset at once and returns to its normal state after _strumWaitTime.
                StartCoroutine(PlayStrumAnimationOnFret(fretAnimators[i]));
            }
        }
        lastBitmask = bitmask;
    }

    public override void EnableFretRemap()
    {
        isProDrumsChart = true;
    }

    public override void ApplyAltLayout()
    {
        // Lanes from index 1 upward are switched; index 0 keeps its current objects.
        for (int i = 1; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            SecondaryFlameAnimators[i].gameObject.SetActive(true);
            noteParticles[i].gameObject.SetActive(true);
            accentParticles[i].gameObject.SetActive(true);
            hideOpenHit = false;
            flameAnimators[i].gameObject.SetActive(true);
            sustainFlameAnimators[i].gameObject.SetActive(false);
            HopoAnimators[i].gameObject.SetActive(false);
            AccentAnimators[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Walks bits 1 to 128 and maps each set bit on its own. 1, 2, 4 and 8 are reversed, 16 and 32
    /// swap, 64 becomes 1, 128 stays, and other bits are dropped. For example, 5 (1|4) becomes 10
    /// (8|2).
    /// </summary>
    protected ushort SwapFretBits(ushort bitmask)
    {
        ushort swapped = 0;
        for (int bit = 1; bit <= 128; bit <<= 1)
        {
            swapped |= (bitmask & bit) == 0 ? (ushort)0 : bit switch
            {
                1 => (ushort)8,
                2 => (ushort)4,
                4 => (ushort)2,
                8 => (ushort)1,
                128 => (ushort)128,

                16 => (ushort)32,
                32 => (ushort)16,
                64 => (ushort)1,
                _ => (ushort)0,
            };
        }
        return swapped;
    }

    protected override IEnumerator OpenStrumRoutine()
    {
        // Open and close strums fade lanes from index 1, leaving lane 0 alone.
        return FadeFrets(1);
    }

    protected override IEnumerator CloseStrumRoutine()
    {
        return FadeFrets(1);
    }

    protected override IEnumerator StrumRoutine()
    {
        return IdleRoutine();
    }

    private void Start()
    {
        openHitAnimator.spHitColor = gameColorSettings.strikerFlameSP;
        openHitAnimator.hitColor = gameColorSettings.StrikerHitFlameKick;

        foreach (var item in flameAnimators)
        {
            item.particleColor = gameColorSettings.strikerFlame;
            item.altparticleColor = gameColorSettings.strikerFlameSP;
        }
        foreach (var item in SecondaryFlameAnimators)
        {
            item.particleColor = gameColorSettings.StrikerHoldSpark;
        }

        // Gradients are built once here and swapped into noteParticles in OnNoteHit.
        nonAccentNote = new ParticleSystem.MinMaxGradient(gameColorSettings.StrikerHitParticle);
        accentNote = new ParticleSystem.MinMaxGradient(gameColorSettings.StrikerHitParticleSpActive);

        foreach (var note in noteParticles)
        {
            var main = note.main;
            main.startColor = accentNote;
        }
    }

    protected override IEnumerator IdleRoutine()
    {
        return FadeFrets(0);
    }

    private IEnumerator FadeFrets(int firstFret)
    {
        // Each lane fades 0.1 seconds after the one before it.
        for (int i = firstFret; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].SetAnimationState(false, false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void OnOpenStateChanged(bool open) { }

    public override void SetFretsModern(ushort bitmask)
    {
        if (isProDrumsChart)
            bitmask = SwapFretBits(bitmask);

        if (bitmask == lastBitmask)
            return;

        if ((bitmask & (ushort)DrumAndBassFretFlags.AnySustain) != 0)
        {
            for (int i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetAnimationState(false, true);
            }
        }

        for (int i = 0; i < fretAnimators.Length; i++)
        {
            // The low four bits map straight to lanes 0–3, and bits 16, 32 and 64 shift down three
            // places to 2, 4 and 8. For example, 32 gives 4, which is lane 2.
            int maskToCheck = (bitmask & 0b1111) | ((bitmask & 0b1110000) >> 3);
            int fretBitmask = 1 << i;
            if ((maskToCheck & fretBitmask) != 0)
            {
                fretAnimators[i].SetInactive();
                StartCoroutine(PlayStrumAnimationOnFret(fretAnimators[i]));
            }
        }
        lastBitmask = bitmask;
    }

    public override void OnStrumEnded() { }

    public override void ApplyMutedLayout()
    {
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(true);
            SecondaryFlameAnimators[i].gameObject.SetActive(false);
            noteParticles[i].gameObject.SetActive(false);
            accentParticles[i].gameObject.SetActive(false);
            hideOpenHit = true;
            flameAnimators[i].gameObject.SetActive(false);
            sustainFlameAnimators[i].gameObject.SetActive(true);
            HopoAnimators[i].gameObject.SetActive(false);
            AccentAnimators[i].gameObject.SetActive(true);
        }
    }

    public override void OnNoteHit(Note firstNote, bool strumming, bool flame)
    {
        if (strumming)
        {
            // For a strum, every note in the chain lights a sustain flame. An open note (mask 128)
            // keeps lane 4. Any other note uses the first set lane, taking the mask shifted down
            // three bits when any of 16, 32 or 64 is set.
            var nextNote = firstNote.Chain.GetEnumerator();
            while (nextNote.MoveNext())
            {
                var checkNote = nextNote.CurrentNode;
                int lane = 4;
                ushort checkNoteMask = checkNote.FretMask;
                if (isProDrumsChart)
                    checkNoteMask = SwapFretBits(checkNoteMask);
                if (checkNoteMask != 128)
                {
                    for (lane = 0; lane < fretAnimators.Length; lane++)
                    {
                        int fourlaneBitmask = (checkNoteMask & 0b1110000) != 0 ? checkNoteMask >> 3 : checkNoteMask;
                        int bitmaskToCheck = 1 << lane;
                        if ((fourlaneBitmask & bitmaskToCheck) != 0)
                        {
                            SecondaryFlameAnimators[lane].PlayAnimState();
                            break;
                        }
                    }
                }
                sustainFlameAnimators[lane].PlayAnimState();
            }
        }
        // The remapped mask picks the lanes, but the open check below tests the raw FretMask. Both
        // agree on 128 because SwapFretBits leaves that bit unchanged.
        ushort currentBitMask = firstNote.FretMask;
        if (isProDrumsChart)
            currentBitMask = SwapFretBits(currentBitMask);

        if (firstNote.FretMask == 128)
        {
            // The open-hit flame plays only when note flames are enabled and the current layout
            // does not hide it.
            if (SettingsController.noteFlames && !hideOpenHit)
                openHitAnimator.DisableFlame(false);
            foreach (var item in fretAnimators)
            {
                item.SetAnimationState(false, true);
            }
        }
        else
        {
            for (int i = 0; i < fretAnimators.Length; i++)
            {
                int fourlaneBitmask = (currentBitMask & 0b1111) | ((currentBitMask & 0b1110000) >> 3);
                int bitmaskToCheck = 1 << i;
                if ((fourlaneBitmask & bitmaskToCheck) != 0)
                {
                    fretAnimators[i].SetAnimationState(false, false);
                    if (SettingsController.noteFlames)
                    {
                        // Accent takes priority over ghost, and both apply only to selected notes.
                        // Every other hit uses the normal flame.
                        if (firstNote.IsSelected && firstNote.HasDrumsAccent)
                        {
                            AccentAnimators[i].PlayAnimState(flame);
                            accentParticles[i].Play();
                        }
                        else if (firstNote.IsSelected && firstNote.HasDrumsGhost)
                        {
                            HopoAnimators[i].PlayAnimState(flame);
                        }
                        else
                        {
                            flameAnimators[i].PlayAnimState(flame);
                        }
                        // This is the particle main module; the flame flag chooses between the two
                        // gradients built in Start.
                        var emissionModule = noteParticles[i].main;
                        if (flame)
                            emissionModule.startColor = nonAccentNote;
                        else
                            emissionModule.startColor = accentNote;
                        noteParticles[i].Play();
                    }
                }
            }
        }
    }

    public override void OnFretChanged(ushort fret) { }

    /// <summary>
    /// Cached once and reused by every PlayStrumAnimationOnFret coroutine.
    /// </summary>
    private readonly YieldInstruction _strumWaitTime = new WaitForSeconds(0.033f);

    public override void SetRemapOn()
    {
        isProDrumsChart = true;
    }

    private IEnumerator PlayStrumAnimationOnFret(BaseFretAnimator fret)
    {
        yield return _strumWaitTime;
        fret.SetAnimationState(false, false);
    }

    public override void SetRemapOff()
    {
        isProDrumsChart = false;
    }
}
