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

    // The player's solo counter; a remote player's is driven by the snapshots it sends.
    public SoloCounter remoteDisplay;

    public bool inputEnabled;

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

    // Drum dynamics played and charted (DrumsPlayer).
    public int multiplierAccumulator;

    public int multiplierModulo;

    protected int noteIndex;

    private Note lastNote;

    private bool phraseFailed;

    private bool inSolo;

    private double lastTime;

    private uint lastTicks;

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

    public virtual void ResetStats()
    {
        score = combo = highestCombo = notesHitCount = overstrums = ghostCounter = challengeScore = starPowerActivations = 0;
        timeInStarPower = starPower = 0f;
        isStarPowerActive = false;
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
        if (!IsRemote)
        {
            MissPassedNotes(time);
        }
    }

    protected void MissPassedNotes(double time)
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
        score += pointsPerGem * Mathf.Max(1, NoteMath.PopCount(note.IsDisjoint ? note.DisjointMask : note.FretMask)) * Multiplier;
    }

    // A played note (a chord counts once, with its linked notes).
    protected virtual void HitNote(Note note)
    {
        combo++;
        highestCombo = Mathf.Max(highestCombo, combo);
        AddScore(note);
        Note.ChordEnumerator chord = note.Chain.GetEnumerator();
        while (chord.MoveNext())
        {
            chord.CurrentNode.IsPlayable = false;
            notesHitCount++;
        }
        SetStemAudible(true);
        Judged(note, true);
    }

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
        combo = 0;
        SetStemAudible(false);
    }

    private void Judged(Note note, bool hit)
    {
        lastNote = note;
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
                    starPower = Mathf.Min(1f, starPower + 0.25f);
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
            totalNotes = notes.Count,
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
