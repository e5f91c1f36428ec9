/*
 * Runs one player's gameplay state: scoring, combo, health, star power, solo tracking and judging
 * notes against the chart. Awake wires up the scene's game manager and sibling components, builds
 * the note list from the chart and resets it. After that, Update drains active star power each
 * frame, misses notes whose window has passed, and hands input to the bot or local reader hooks
 * that subclasses fill in. Hits and misses funnel into Judged, which moves the note cursor and
 * updates health, star power phrases and the solo counter. LateUpdate then pushes combo and health
 * to the on-screen meters. Remote players skip judging and get their numbers through
 * ApplyRemoteStatus.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasePlayer : MonoBehaviour
{
    /// <summary>
    /// Seconds after a note's time before it counts as missed.
    /// </summary>
    public const float HitWindow = 0.07f;

    public CHPlayer playerStuff;

    public List<Note> notes = new List<Note>();

    public ChartProcessor.PlayerTrack fullTrack;

    public List<ChartNote> DrumFills;

    public List<DrumLaneSection> DrumLanes;

    public NoteData Sustains;

    public GameManager _GameManager;

    public BeatRenderer beatlines;

    public BaseNoteRenderer noteRenderer;

    public BaseNeckController neckController;

    public SoloCounter soloCounter;

    public ComboColor comboMeter;

    public HealthContainer rockMeter;

    public bool inputEnabled;

    public ushort inputBits;

    public bool canStrum = true;

    public bool canPitchShift = true;

    public bool playbackActive;

    public int score;

    public int combo;

    public int highestCombo;

    public int notesHitCount;

    public int overstrums;

    public int ghostCounter;

    public int challengeScore;

    public int starPowerActivations;

    public float timeInStarPower;

    public float starPower;

    public bool isStarPowerActive;

    public float health = StartHealth;

    /// <summary>
    /// Health starts at 0.5; hits add 0.02 up to a cap of 1, while misses and overhits take away
    /// 0.05 with no lower clamp here.
    /// </summary>
    public const float StartHealth = 0.5f, HealthGain = 0.02f, HealthLoss = 0.05f;

    public int multiplierAccumulator;

    public int multiplierModulo;

    /// <summary>
    /// Index of the first note still open; Judged moves it past every note already marked
    /// unplayable.
    /// </summary>
    protected int noteIndex;

    private Note lastNote;

    private bool phraseFailed;

    private bool inSolo;

    private double lastTime;

    private uint lastTicks;

    /// <summary>
    /// Starts at -1 so the first LateUpdate always pushes the combo to the meter.
    /// </summary>
    private int shownCombo = -1;

    private bool shownStarPower;

    public Note LastNote => lastNote;

    /// <summary>
    /// Returns the first note from the cursor that is playable and for which HasSlave is false, or
    /// null when none is left.
    /// </summary>
    public Note NextNote
    {
        get
        {
            for (int i = noteIndex; i < notes.Count; i++)
            {
                if (!notes[i].HasSlave && notes[i].IsPlayable)
                {
                    return notes[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Half a meter is needed, which two clean phrases of 0.25 each provide.
    /// </summary>
    public bool activationLanesEnabled => starPower >= 0.5f && !isStarPowerActive;

    /// <summary>
    /// One step per 10 combo, capped at 4, and doubled while star power is active: combo 25 gives
    /// 3, or 6 in star power; combo 40 and up gives 4, or 8.
    /// </summary>
    public int Multiplier => System.Math.Min(combo / 10 + 1, 4) * (isStarPowerActive ? 2 : 1);

    protected bool IsBot => playerStuff.IsBot();

    protected bool IsRemote => playerStuff.playerProfile.isRemotePlayer;

    protected double SongTime => _GameManager.songTime;

    protected virtual void Awake()
    {
        // Without a Game Manager object nothing is wired, and Update returns at once.
        GameObject manager = GameObject.Find("Game Manager");
        if (manager == null)
        {
            return;
        }
        _GameManager = manager.GetComponent<GameManager>();
        beatlines = GetComponent<BeatRenderer>();
        noteRenderer = GetComponent<BaseNoteRenderer>();
        neckController = GetComponent<BaseNeckController>();
        comboMeter = GetComponentInChildren<ComboColor>(true);
        rockMeter = GetComponentInChildren<HealthContainer>(true);
        // Runs after the neck controller lookup so that the palette reaches it too.
        ShowColors(ColorPalette.FromProfile(SettingsController.colorProfile.CurrentValue));
        soloCounter = GetComponentInChildren<SoloCounter>(true);
        if (soloCounter != null)
        {
            soloCounter.Manager = _GameManager;
        }
        Countdown countdown = GetComponentInChildren<Countdown>(true);
        if (countdown != null)
        {
            countdown.gameManager = _GameManager;
        }
        // Builds this player's notes, fills, drum lanes and sustain data from the loaded chart
        // before the notes are reset.
        fullTrack = ChartProcessor.BuildPlayerTrack(this, _GameManager.Chart, true);
        notes = fullTrack.Notes;
        DrumFills = fullTrack.DrumFills;
        DrumLanes = fullTrack.DrumLanes;
        Sustains = fullTrack.CodaSection;
        ResetNotes();
    }

    protected virtual void Start()
    {
    }

    public virtual void ConfigurePlayerSettings()
    {
        // Remote players are never driven by local input.
        inputEnabled = !IsRemote;
        if (soloCounter != null)
        {
            soloCounter.LoadSections(_GameManager.Chart);
        }
    }

    public virtual void ResetCounters()
    {
        score = combo = highestCombo = notesHitCount = overstrums = ghostCounter = challengeScore = starPowerActivations = 0;
        timeInStarPower = starPower = 0f;
        isStarPowerActive = false;
        health = StartHealth;
    }

    public virtual void ResetNotes()
    {
        foreach (Note note in notes)
        {
            note.IsPlayable = true;
            note.IsMissing = false;
        }
        noteIndex = 0;
        // A placeholder note keeps LastNote non-null before the first judgment.
        lastNote = new Note(0f, 0f, 0, ChartNote2.Technique.Strum, Note.NoteFlags.NONE, 0u, 0);
        phraseFailed = inSolo = playbackActive = false;
        if (noteRenderer != null)
        {
            noteRenderer.Reset();
        }
        if (soloCounter != null)
        {
            soloCounter.Reset();
        }
    }

    protected virtual void Update()
    {
        if (_GameManager == null)
        {
            return;
        }
        double time = SongTime;
        uint ticks = _GameManager.currentTicks;
        // Drains only when song time moved forward; lastTime and lastTicks update every frame, so
        // an activation never charges for time spent before it.
        if (isStarPowerActive && time > lastTime)
        {
            timeInStarPower += (float)(time - lastTime);
            // A full meter lasts 32 times the chart resolution in ticks: at resolution 192 that is
            // 6144 ticks, so a half meter drains over 3072.
            starPower -= (ticks - lastTicks) / (_GameManager.Chart.ResolutionInt * 32f);
            if (starPower <= 0f)
            {
                starPower = 0f;
                isStarPowerActive = false;
            }
        }
        lastTime = time;
        lastTicks = ticks;
        // Remote players still drain star power locally but do no judging.
        if (IsRemote)
        {
            return;
        }
        MissPassedNotes(time);
        if (IsBot)
        {
            UpdateInputState();
        }
        else if (inputEnabled)
        {
            ReadGuitarInput();
        }
    }

    protected virtual void ReadGuitarInput()
    {
    }

    protected virtual void UpdateInputState()
    {
    }

    protected virtual void MissPassedNotes(double time)
    {
        Note note;
        // The loop advances only because OnNoteMissed marks the chord unplayable, which moves
        // NextNote on; an override must keep doing so.
        while ((note = NextNote) != null && note.Time + HitWindow < time)
        {
            OnNoteMissed(note);
        }
    }

    public void ActivateStarPower()
    {
        // Needs at least half a meter and is ignored while star power is already active.
        if (!isStarPowerActive && starPower >= 0.5f)
        {
            isStarPowerActive = true;
            starPowerActivations++;
        }
    }

    protected void AddScore(Note note, int pointsPerGem = 50)
    {
        // Awards 50 points per gem times the multiplier, and a gemless mask still counts as one
        // gem: a three-fret chord at multiplier 2 scores 50 × 3 × 2 = 300.
        score += pointsPerGem * Mathf.Max(1, NoteMath.PopCount(note.FretMask)) * Multiplier;
    }

    protected virtual void ApplyScoreMultipliers(Note note, int pointsPerGem = 50)
    {
        AddScore(note, pointsPerGem);
    }

    protected void IncrementMultiplier()
    {
        combo++;
        highestCombo = Mathf.Max(highestCombo, combo);
    }

    protected virtual void HitNote(Note note)
    {
        IncrementMultiplier();
        notesHitCount++;
        // Every note in the chain is marked played and scored on its own.
        Note.ChordEnumerator chord = note.Chain.GetEnumerator();
        while (chord.MoveNext())
        {
            chord.CurrentNode.IsPlayable = false;
            ApplyScoreMultipliers(chord.CurrentNode);
        }
        // Turns the instrument stem back on after a miss or overstrum muted it.
        SetStemAudible(true);
        Judged(note, true);
    }

    protected virtual void PlayAndScoreNote(Note note)
    {
        note.IsPlayable = false;
        notesHitCount++;
        Judged(note, true);
    }

    public virtual void HandleDoubleLaneHit(Note note)
    {
        combo = 0;
        note.IsPlayable = false;
        note.IsMissing = true;
        Judged(note, false);
    }

    protected virtual bool IsInputMatched(Note note, ushort pressed)
    {
        // All of the note's frets must be held, and extra held frets are allowed, so mask 0b00101
        // matches pressed 0b00111.
        return (pressed & note.FretMask) == note.FretMask;
    }

    protected virtual bool IsNoteHeld(Note note)
    {
        return IsInputMatched(note, inputBits);
    }

    protected virtual void AdvanceTime(float starPowerGained, bool fillsHidden)
    {
        // Star power gain is capped at a full meter.
        starPower = Mathf.Min(1f, starPower + starPowerGained);
    }

    protected virtual float ConvertMsToPosition(float seconds)
    {
        // Scales a time by the profile's note speed.
        return seconds * playerStuff.playerProfile.noteSpeed.CurrentValue;
    }

    protected virtual bool IsNoteFlagged(Note note, ushort pressed) => IsInputMatched(note, pressed);

    protected virtual bool IsGuitarInputMatched(Note note, ushort pressed) => IsInputMatched(note, pressed);

    protected virtual bool IsNoteInputActive(Note note) => IsNoteHeld(note);

    protected virtual void InitializeDrums() => Awake();

    protected virtual void UpdateGuitarTrack() => Update();

    public virtual void HandleNoteHit(Note note) => HandleDoubleLaneHit(note);

    protected virtual void ReadDrumInput() => ReadGuitarInput();

    protected virtual void OnNoteMissed(Note note)
    {
        combo = 0;
        Note.ChordEnumerator chord = note.Chain.GetEnumerator();
        while (chord.MoveNext())
        {
            chord.CurrentNode.IsPlayable = false;
            // Marks the whole chain as both spent and missing, so NextNote moves past it.
            chord.CurrentNode.IsMissing = true;
        }
        SetStemAudible(false);
        Judged(note, false);
    }

    protected void RegisterOverstrum()
    {
        overstrums++;
        // An overstrum also mutes the stem, on top of the combo reset and health loss.
        RegisterOverhit(true);
    }

    protected void RegisterOverhit(bool muteStem)
    {
        combo = 0;
        health -= HealthLoss;
        if (muteStem)
        {
            SetStemAudible(false);
        }
    }

    private void Judged(Note note, bool hit)
    {
        lastNote = note;
        health = hit ? Mathf.Min(1f, health + HealthGain) : health - HealthLoss;
        // Skipping notes already judged lets NextNote start its scan at the first note still open.
        while (noteIndex < notes.Count && !notes[noteIndex].IsPlayable)
        {
            noteIndex++;
        }
        // Any miss inside a star power phrase spoils it. The phrase-end note awards 0.25 only if
        // nothing was missed, then clears the flag for the next phrase.
        if (note.HasStarPower)
        {
            phraseFailed |= !hit;
            if (note.HasStarPowerEnd)
            {
                if (!phraseFailed)
                {
                    AdvanceTime(0.25f, false);
                }
                phraseFailed = false;
            }
        }
        // Solo tracking needs a counter with loaded sections, which ConfigurePlayerSettings
        // provides.
        if (soloCounter == null || soloCounter.Sections == null)
        {
            return;
        }
        if (note.HasSoloBegin && !inSolo)
        {
            inSolo = true;
            soloCounter.StartSolo();
        }
        // The solo-start note's own hit counts, since inSolo is set just before the point is
        // added.
        if (inSolo && hit)
        {
            soloCounter.AddPoint();
        }
        if (note.HasSoloEnd && inSolo)
        {
            inSolo = false;
            soloCounter.UpdateFeedback();
        }
    }

    private void ShowColors(ColorPalette palette)
    {
        foreach (IColorDisplay display in GetComponentsInChildren<IColorDisplay>(true))
        {
            display.Palette = palette;
        }
        foreach (BaseFretAnimator fret in GetComponentsInChildren<BaseFretAnimator>(true))
        {
            fret.colorInfo = palette;
        }
        if (neckController != null)
        {
            neckController.gameColorSettings = palette;
        }
    }

    private void LateUpdate()
    {
        // The combo meter is touched only when combo or star power state changed since the last
        // push.
        if (comboMeter != null && (combo != shownCombo || isStarPowerActive != shownStarPower))
        {
            if (isStarPowerActive != shownStarPower)
            {
                if (isStarPowerActive)
                {
                    comboMeter.ActivateSp();
                }
                else
                {
                    comboMeter.DeactivateSp();
                }
            }
            comboMeter.SetCombo(combo);
            shownCombo = combo;
            shownStarPower = isStarPowerActive;
        }
        if (rockMeter != null)
        {
            rockMeter.ApplyHealthWithFailState(health);
        }
    }

    private void SetStemAudible(bool audible)
    {
        // Toggles the volume of this player's instrument track.
        BassAudioManager.instance.SetInstrumentVolume(playerStuff.playerProfile.ChartInstrument, audible);
    }

    public void ApplyRemoteStatus(PlayerStatus status)
    {
        score = status.score;
        combo = status.combo;
        notesHitCount = status.notesHit;
        starPower = status.starPower;
        isStarPowerActive = status.starPowerActive;
    }

    public void WriteStatus(PlayerStatus status)
    {
        // The player index is narrowed to a byte.
        status.PlayerIndex = (byte)playerStuff.playerIndex;
        status.score = score;
        status.combo = combo;
        status.notesHit = notesHitCount;
        status.starPower = starPower;
        status.starPowerActive = isStarPowerActive;
    }

    public void OnRoundEnd()
    {
        if (soloCounter != null)
        {
            soloCounter.Reset();
        }
    }

    public StrikeCore.PlayerStats BuildPlayerStats(List<SongSection> sections)
    {
        // totalNotes counts notes without the slave flag, and time in star power is reported in
        // hundredths of a second, so 12.345 s becomes 1234.
        return new StrikeCore.PlayerStats
        {
            score = score,
            soloScore = challengeScore,
            combo = highestCombo,
            notesHit = notesHitCount,
            totalNotes = notes.FindAll(note => !note.HasSlave).Count,
            overstrums = overstrums,
            activations = starPowerActivations,
            timeInSP = (int)(timeInStarPower * 100f),
            isRemotePlayer = playerStuff.playerProfile.isRemotePlayer
        };
    }

    public int CalculateBaseScore()
    {
        // Sums 50 per gem over every note with no multiplier, a gemless note counting as one gem.
        int baseScore = 0;
        foreach (Note note in notes)
        {
            baseScore += 50 * Mathf.Max(1, NoteMath.PopCount(note.FretMask));
        }
        return baseScore;
    }
}
