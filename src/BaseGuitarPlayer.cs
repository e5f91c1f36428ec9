using System.Collections.Generic;
using UnityEngine;

public abstract class BaseGuitarPlayer : BasePlayer
{
    public const int StrumAction = 8;

    public const int StarPowerAction = 7;

    public const int WhammyAction = 10;

    public float whammyValue;

    private ushort lastInputBits;

    private bool strummed;

    public int openStrumCounter;

    public bool anchoringEnabled = true;

    public bool strictFretting;

    private Note sustainNote;

    private float sustainScored;

    private Note heldSustain;

    private readonly List<Note> heldNotes = new List<Note>();

    private double strumForgivenUntil;

    public virtual ushort HoldFlag => 64;

    protected virtual void PollFretInput()
    {
        openStrumCounter++;
        strummed = playerStuff.rewiredPlayer.GetButtonDown(StrumAction) && canStrum;
        whammyValue = playerStuff.rewiredPlayer.GetAxis(WhammyAction);
        canStrum |= !playerStuff.rewiredPlayer.GetButton(StrumAction);
        if (playerStuff.rewiredPlayer.GetButtonDown(StarPowerAction))
        {
            ActivateStarPower();
        }
    }

    protected abstract bool IsHitValid(Note note, ushort pressed);

    protected virtual bool IsHoldValid(Note note, ushort pressed) => false;

    protected virtual bool IsReleaseValid(Note note, ushort pressed) => false;

    protected virtual bool IsStrumValid(Note note, ushort pressed) => false;

    protected virtual bool IsSustainValid(Note note, ushort pressed) => false;

    protected virtual bool IsFlickValid(Note note, ushort pressed) => false;

    protected virtual bool IsTapValid(Note note, ushort pressed) => false;

    protected virtual void OnNoteStrummed(Note note)
    {
        HitNote(note);
        DispatchMidBitsNote(note);
    }

    protected virtual void DispatchMidBitsNote(Note note)
    {
    }

    public override void ConfigurePlayerSettings()
    {
        base.ConfigurePlayerSettings();
        RefreshLeftyFlipMode();
    }

    public virtual void RefreshLeftyFlipMode()
    {
    }

    protected virtual void OnNoteReleased(Note note)
    {
        OnNoteMissed(note);
    }

    protected override void OnNoteMissed(Note note)
    {
        if (note == sustainNote)
        {
            sustainNote = null;
            playbackActive = false;
            return;
        }
        base.OnNoteMissed(note);
    }

    public override void ResetNotes()
    {
        base.ResetNotes();
        sustainNote = null;
        strumForgivenUntil = 0d;
    }

    protected override void Update()
    {
        base.Update();
        if (_GameManager == null || IsRemote || !_GameManager.playersSpawned)
        {
            return;
        }
        double time = SongTime;
        lastInputBits = inputBits;
        strummed = false;
        if (IsBot)
        {
            PlayAsBot(time);
        }
        else
        {
            if (inputEnabled)
            {
                PollFretInput();
            }
            Judge(time);
        }
        ShowStrikeline();
    }

    private void ShowStrikeline()
    {
        if (heldSustain != null && heldSustain != sustainNote && neckController != null)
        {
            neckController.ResetFretMask(NoteMask(heldSustain));
        }
        heldSustain = sustainNote;
        heldNotes.Clear();
        if (sustainNote != null)
        {
            Note.ChordEnumerator chord = sustainNote.Chain.GetEnumerator();
            while (chord.MoveNext())
            {
                heldNotes.Add(chord.CurrentNode);
            }
        }
        if (noteRenderer != null)
        {
            noteRenderer.notes = heldNotes;
        }
        if (neckController != null)
        {
            neckController.SetFretHeldState(inputBits);
            neckController.ApplyFretColors(inputBits);
        }
    }

    private void PlayAsBot(double time)
    {
        Note note;
        while ((note = NextNote) != null && note.Time <= time)
        {
            inputBits = NoteMask(note);
            strummed = true;
            Judge(time);
            lastInputBits = inputBits;
        }
        inputBits = sustainNote != null ? NoteMask(sustainNote) : (ushort)0;
        if (starPower >= 0.5f)
        {
            ActivateStarPower();
        }
        UpdateSustain(time);
    }

    private void Judge(double time)
    {
        Note target = NextNote;
        bool inWindow = target != null && target.Time - HitWindow <= time;
        bool fretPressed = (inputBits & ~lastInputBits & ~HoldFlag) != 0;
        if (strummed)
        {
            if (inWindow && IsHitValid(target, inputBits))
            {
                PlayNote(target);
            }
            else if (time > strumForgivenUntil)
            {
                RegisterOverstrum();
                sustainNote = null;
                playbackActive = false;
            }
            strumForgivenUntil = 0d;
        }
        else if (inputBits != lastInputBits && inWindow && target.IsTapOrHopo && (target.IsTap || combo > 0))
        {
            if (IsHitValid(target, inputBits))
            {
                PlayNote(target);
                strumForgivenUntil = time + HitWindow;
            }
            else if (fretPressed)
            {
                ghostCounter++;
            }
        }
        UpdateSustain(time);
    }

    private void PlayNote(Note note)
    {
        UpdateSustain(SongTime);
        OnNoteStrummed(note);
        if (neckController != null)
        {
            neckController.HandleSustainHit(note, true, isStarPowerActive);
            neckController.PlayHitFlames(note, true, note.Length > 0f);
        }
        if (note.Length > 0f)
        {
            sustainNote = note;
            sustainScored = 0f;
            playbackActive = true;
        }
        else
        {
            sustainNote = null;
            playbackActive = false;
        }
    }

    private void UpdateSustain(double time)
    {
        if (sustainNote == null)
        {
            return;
        }
        Note note = sustainNote;
        float held = Mathf.Clamp01((float)(time - note.Time) / note.Length);
        float points = 25f * note.TickLength / _GameManager.Chart.ResolutionInt * held;
        score += ((int)points - (int)sustainScored) * Multiplier;
        sustainScored = points;
        if (held >= 1f)
        {
            sustainNote = null;
            playbackActive = false;
        }
        else if (!IsBot && !IsSustainHeld(note))
        {
            OnNoteReleased(note);
        }
    }

    private bool IsSustainHeld(Note note)
    {
        ushort mask = NoteMask(note);
        if (mask == HoldFlag)
        {
            return (inputBits & ~HoldFlag) == 0;
        }
        return (inputBits & mask) == mask;
    }

    private static ushort NoteMask(Note note)
    {
        return note.IsDisjoint ? note.ChordFretMask : note.FretMask;
    }
}
