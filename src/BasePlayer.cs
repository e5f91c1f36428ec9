using System.Collections.Generic;
using UnityEngine;

// The player component of one highway: its chart notes judged against the song clock, score, combo and multiplier,
// star power, solos, the counters its results are built from, bots and remote players. Instruments derive from it.
public class BasePlayer : MonoBehaviour
{
    // How early or late a note may be played, in seconds.
    public const float HitWindow = 0.07f;

    public CHPlayer playerStuff;

    public List<Note> notes = new List<Note>();

    // The track as built at the start (practice plays a range of it).
    public ChartProcessor.PlayerTrack fullTrack;

    public List<ChartNote> DrumFills;

    public List<DrumLaneSection> DrumLanes;

    // The coda (the big rock ending).
    public NoteData Sustains;

    public GameManager _GameManager;

    public BeatRenderer beatlines;

    public BaseNoteRenderer noteRenderer;

    public BaseNeckController neckController;

    // The player's solo counter; a remote player's is driven by the snapshots it sends.
    public SoloCounter remoteDisplay;

    public ComboColor comboMeter;

    public HealthContainer rockMeter;

    public bool inputEnabled;

    // The frets or pads pressed (a bit each, as in Note.FretMask).
    public ushort inputBits;

    // False until the strum bar is let go after input was turned off.
    public bool canStrum = true;

    public bool canPitchShift = true;

    // A sustain is being played.
    public bool playbackActive;

    public int score;

    public int combo;

    public int highestCombo;

    public int notesHitCount;

    public int overstrums;

    // Frets pressed that played no note.
    public int ghostCounter;

    public int challengeScore;

    public int starPowerActivations;

    public float timeInStarPower;

    // The star power bar, 0 to 1.
    public float starPower;

    public bool isStarPowerActive;

    // The rock meter, 0 to 1 (below 0: failed): played notes raise it, missed notes and overstrums lower it.
    public float health = StartHealth;

    public const float StartHealth = 0.5f, HealthGain = 0.02f, HealthLoss = 0.05f;

    // Drum dynamics played and charted (DrumsPlayer).
    public int multiplierAccumulator;

    public int multiplierModulo;

    protected int noteIndex;

    private Note lastNote;

    private bool phraseFailed;

    private bool inSolo;

    private double lastTime;

    private uint lastTicks;

    private int shownCombo = -1;

    private bool shownStarPower;

    // GameManager's name for notes.
    public List<Note> Notes
    {
        get { return notes; }
        set { notes = value; }
    }

    // Countdown's names: the last note passed and the next note to play.
    public Note ʳʼʸʹʾʼʼʸʽˁʽ => lastNote;

    public Note ʹʿʴˁˀʷʶʹʼʽʳ => NextNote;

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

    // Star power is ready: the drum fills (activation lanes) show.
    public bool activationLanesEnabled => starPower >= 0.5f && !isStarPowerActive;

    public int Multiplier => System.Math.Min(combo / 10 + 1, 4) * (isStarPowerActive ? 2 : 1);

    protected bool IsBot => playerStuff.IsBot();

    protected bool IsRemote => playerStuff.playerProfile.isRemotePlayer;

    protected double SongTime => _GameManager.songTime;

    // Outside a song (no "Game Manager") the player keeps the notes it is given.
    protected virtual void Awake()
    {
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
        ShowColors(ColorPalette.FromProfile(SettingsController.colorProfile.CurrentValue));
        remoteDisplay = GetComponentInChildren<SoloCounter>(true);
        if (remoteDisplay != null)
        {
            remoteDisplay.Manager = _GameManager;
        }
        Countdown countdown = GetComponentInChildren<Countdown>(true);
        if (countdown != null)
        {
            countdown.gameManager = _GameManager;
        }
        fullTrack = ChartProcessor.BuildPlayerTrack(this, _GameManager.Chart, true);
        notes = fullTrack.Notes;
        DrumFills = fullTrack.DrumFills;
        DrumLanes = fullTrack.DrumLanes;
        Sustains = fullTrack.Sustains;
        ResetNotes();
    }

    protected virtual void Start()
    {
    }

    // Settings of the profile that take effect at the start of a run.
    public virtual void ConfigurePlayerSettings()
    {
        inputEnabled = !IsRemote;
        if (remoteDisplay != null)
        {
            remoteDisplay.LoadSections(_GameManager.Chart);
        }
    }

    // The points the star meter counts from: the track's base score.
    public int GetStarPoints()
    {
        return CalculateBaseScore();
    }

    // GameManager's name for ResetCounters.
    public void ResetStats()
    {
        ResetCounters();
    }

    public virtual void ResetCounters()
    {
        score = combo = highestCombo = notesHitCount = overstrums = ghostCounter = challengeScore = starPowerActivations = 0;
        timeInStarPower = starPower = 0f;
        isStarPowerActive = false;
        health = StartHealth;
    }

    // Every note is to be played again, from the song clock on.
    public virtual void ResetNotes()
    {
        foreach (Note note in notes)
        {
            note.IsPlayable = true;
            note.IsMissing = false;
        }
        noteIndex = 0;
        lastNote = new Note(0f, 0f, 0, ChartNote2.Technique.Strum, Note.NoteFlags.NONE, 0u, 0);
        phraseFailed = inSolo = playbackActive = false;
        if (noteRenderer != null)
        {
            noteRenderer.Reset();
        }
        if (remoteDisplay != null)
        {
            remoteDisplay.Reset();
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
        if (isStarPowerActive && time > lastTime)
        {
            timeInStarPower += (float)(time - lastTime);
            starPower -= (ticks - lastTicks) / (_GameManager.Chart.ResolutionInt * 32f);
            if (starPower <= 0f)
            {
                starPower = 0f;
                isStarPowerActive = false;
            }
        }
        lastTime = time;
        lastTicks = ticks;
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

    // The controller read into inputBits, once a frame before judging (the fretted players poll in BaseGuitarPlayer).
    protected virtual void ReadGuitarInput()
    {
    }

    // A bot's inputBits: the frets of the notes due.
    protected virtual void UpdateInputState()
    {
    }

    protected virtual void MissPassedNotes(double time)
    {
        Note note;
        while ((note = NextNote) != null && note.Time + HitWindow < time)
        {
            OnNoteMissed(note);
        }
    }

    public void ActivateStarPower()
    {
        if (!isStarPowerActive && starPower >= 0.5f)
        {
            isStarPowerActive = true;
            starPowerActivations++;
        }
    }

    protected void AddScore(Note note, int pointsPerGem = 50)
    {
        score += pointsPerGem * Mathf.Max(1, NoteMath.PopCount(note.FretMask)) * Multiplier;
    }

    // The points of one note played.
    protected virtual void ApplyScoreMultipliers(Note note, int pointsPerGem = 50)
    {
        AddScore(note, pointsPerGem);
    }

    protected void IncrementMultiplier()
    {
        combo++;
        highestCombo = Mathf.Max(highestCombo, combo);
    }

    // A played note (a chord counts once, with its linked notes).
    protected virtual void HitNote(Note note)
    {
        IncrementMultiplier();
        notesHitCount++;
        Note.ChordEnumerator chord = note.Chain.GetEnumerator();
        while (chord.MoveNext())
        {
            chord.CurrentNode.IsPlayable = false;
            ApplyScoreMultipliers(chord.CurrentNode);
        }
        SetStemAudible(true);
        Judged(note, true);
    }

    // One note played on its own, its points and combo counted by the caller (drums judge each note of a chord alone).
    protected virtual void PlayAndScoreNote(Note note)
    {
        note.IsPlayable = false;
        notesHitCount++;
        Judged(note, true);
    }

    // One note passed unplayed (drums judge each note of a chord alone).
    public virtual void HandleDoubleLaneHit(Note note)
    {
        combo = 0;
        note.IsPlayable = false;
        note.IsMissing = true;
        Judged(note, false);
    }

    protected virtual bool IsInputMatched(Note note, ushort pressed)
    {
        return (pressed & note.FretMask) == note.FretMask;
    }

    protected virtual bool IsNoteHeld(Note note)
    {
        return IsInputMatched(note, inputBits);
    }

    // Star power gained (DrumsPlayer first hides the fills that would come too soon).
    protected virtual void AdvanceTime(float starPowerGained, bool fillsHidden)
    {
        starPower = Mathf.Min(1f, starPower + starPowerGained);
    }

    // A time on the highway as a distance from the strikeline.
    protected virtual float ConvertMsToPosition(float seconds)
    {
        return seconds * playerStuff.playerProfile.noteSpeed.CurrentValue;
    }

    // DrumsPlayer's near-copies of the methods above, under other names.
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
            chord.CurrentNode.IsMissing = true;
        }
        SetStemAudible(false);
        Judged(note, false);
    }

    // A strum or a hit that played no note.
    protected void RegisterOverstrum()
    {
        overstrums++;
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
        while (noteIndex < notes.Count && !notes[noteIndex].IsPlayable)
        {
            noteIndex++;
        }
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
        if (remoteDisplay == null || remoteDisplay.Sections == null)
        {
            return;
        }
        if (note.HasSoloBegin && !inSolo)
        {
            inSolo = true;
            remoteDisplay.StartSolo();
        }
        if (inSolo && hit)
        {
            remoteDisplay.AddPoint();
        }
        if (note.HasSoloEnd && inSolo)
        {
            inSolo = false;
            remoteDisplay.UpdateFeedback();
        }
    }

    // The colour profile goes to the highway's parts: the note renderer (and through it its notes), the meters, the neck
    // and its strikers.
    private void ShowColors(ColorPalette palette)
    {
        foreach (IColorDisplay display in GetComponentsInChildren<IColorDisplay>(true))
        {
            display.ColorSource = palette;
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

    // The combo meter shows the combo and star power, the rock meter the health (after the frame's judging).
    private void LateUpdate()
    {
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
        BassAudioManager.instance.SetInstrumentVolume(playerStuff.playerProfile.ChartInstrument, audible);
    }

    // The state a remote player's client sends, and that this client sends for its own players.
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
        status.PlayerIndex = (byte)playerStuff.playerIndex;
        status.score = score;
        status.combo = combo;
        status.notesHit = notesHitCount;
        status.starPower = starPower;
        status.starPowerActive = isStarPowerActive;
    }

    // A remote player has finished the song: its solo display is cleared.
    public void OnRoundEnd()
    {
        if (remoteDisplay != null)
        {
            remoteDisplay.Reset();
        }
    }

    public StrikeCore.PlayerStats BuildPlayerStats(List<SongSection> sections)
    {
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

    // The score of every note hit without multipliers: 50 points a gem.
    public int CalculateBaseScore()
    {
        int baseScore = 0;
        foreach (Note note in notes)
        {
            baseScore += 50 * Mathf.Max(1, NoteMath.PopCount(note.FretMask));
        }
        return baseScore;
    }
}
