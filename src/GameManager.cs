/*
 * Runs one gameplay scene from loading to exit. Awake reads the calibration offsets and picks a
 * background, then Start launches LoadSongRoutine, which loads the audio, chart settings and
 * chart, configures the shared AudioTimeSync clock, spawns a player object for each playing slot
 * and finally sets engineSetupCompleted; Start then shows or removes the practice overlay and
 * begins the countdown. Each frame Update reads songTime and displayTime from timelineState,
 * advances the beat map, converts time to ticks, records the furthest time reached and ends or
 * restarts the run once songTime passes songEndTime. Pausing, rewinding, resuming and looped
 * section playback are coroutines that share isPaused, pausedPosition, startSongRoutine and
 * sectionRoutine, and they move the audio through BassAudioManager and the clock through
 * timelineState in step. Results are reported as analytics events from EndSong, QuitToMenu and
 * RestartPractice, and the scene is left through the Leave and Finish methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using StrikeCore;

/// <summary>
/// Start fetches NoteAnimator from this same object with GetComponent, so the attribute guarantees
/// that lookup finds one.
/// </summary>
[RequireComponent(typeof(NoteAnimator))]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Reassigned in Start from the required component; Update calls UpdateAnimations on it every
    /// frame the clock runs.
    /// </summary>
    public NoteAnimator noteAnimator;
    [HideInInspector]
    public GlobalVariables globals;
    [SerializeField]
    public PracticeUI practiceUI;
    [SerializeField]
    private MusicVideo musicVideo;
    [SerializeField]
    private StarProgress starProgress;
    public LyricDisplay lyricDisplay;
    public double songEndTime;
    [HideInInspector]
    public BasePlayer[] players;
    /// <summary>
    /// Seconds the chart is shifted against the audio, from ComputeChartOffset. It becomes
    /// timelineState.LatencyOffset and is subtracted from chart times when a practice range seeks.
    /// </summary>
    private float chartOffset;
    /// <summary>
    /// Seconds songTime moved since the previous frame. Update zeroes it before its pause check, so
    /// it reads 0 on every paused frame.
    /// </summary>
    public float frameDelta;
    /// <summary>
    /// Audio calibration minus video calibration, in seconds, set in Awake and handed to
    /// timelineState as CalibrationOffset.
    /// </summary>
    public float inputOffset;
    public float syncOffset;
    /// <summary>
    /// Chart time in seconds taken from timelineState.PreviewTime each frame; displayTime is the
    /// OutputTime of the same clock.
    /// </summary>
    public double songTime;
    public double displayTime;
    public double lastSongTime;
    /// <summary>
    /// Furthest songTime reached. isSongRunning is only true in frames that push songTime past it,
    /// so after a rewind it stays false until playback catches back up.
    /// </summary>
    public double maxReachedTime;
    [SerializeField]
    private Image backgroundImage;
    [HideInInspector]
    public bool isPaused;
    [HideInInspector]
    public bool songEnded;
    [SerializeField]
    private GameObject FPSText;
    /// <summary>
    /// Null until LoadSongRoutine assigns it; most methods here dereference it without a check, so
    /// they must not run before setup completes.
    /// </summary>
    public Chart Chart;
    public AudioTimeSync timelineState;
    public ScoreManager scoreManager;
    public bool isSongRunning;
    private bool engineSetupCompleted;
    private bool engineFailedLoading;
    /// <summary>
    /// Ticks in one measure under the time signature at currentTicks, refreshed by
    /// UpdateMeasureLength and used as the divisor in GetTickProgress and GetSongDuration.
    /// </summary>
    private int measureTicks;
    /// <summary>
    /// Set in Start to 30 times the chart resolution; divisor in GetBeatProgress.
    /// </summary>
    private int beatProgressTicks;
    /// <summary>
    /// Size of one chunk in ConsumeBeatTicks, set in Start to the chart resolution (raised to at
    /// least 25) divided by 25.
    /// </summary>
    private int tickStep;
    /// <summary>
    /// Tick at songTime, recomputed each running frame. lastTicks holds the previous frame's value,
    /// so the progress getters measure one frame's tick advance.
    /// </summary>
    public uint currentTicks;
    private uint lastTicks;
    public uint ticksPerBeat;
    /// <summary>
    /// practiceStart, practiceSectionCount and practiceEnd record the last range passed to
    /// StartPracticeSection or StartSongAt, so RestartPractice can replay it; practiceEnd is start
    /// plus count.
    /// </summary>
    private int practiceSectionCount;
    public int practiceStart;
    private int practiceEnd;
    public double practiceStartTime;
    /// <summary>
    /// practiceSpeed is a playback multiplier and speedOffset the matching percentage offset; the
    /// Update speed keys move them together in steps of 0.05 and 5.
    /// </summary>
    private float practiceSpeed;
    private float speedOffset;
    /// <summary>
    /// When nonzero, practiceStartTick and practiceEndTick replace section ticks as the bounds of a
    /// practice range; 0 means the bounds come from Chart.Sections.
    /// </summary>
    public uint practiceStartTick;
    public bool seekEnabled;
    public uint practiceEndTick;
    private bool hasBots;
    /// <summary>
    /// Rebuilt in SpawnPlayers from the spawned players; they feed the has-instrument and
    /// has-difficulty flags of every analytics event.
    /// </summary>
    private HashSet<Instrument> instrumentsFound = new HashSet<Instrument>();
    private HashSet<Difficulty> difficultiesFound = new HashSet<Difficulty>();
    /// <summary>
    /// Value of BassAudioManager.GetPosition at the last pause. RewindRoutine treats it as audio
    /// time, dividing by the song speed percent to get clock time, and ResumeAtPausedPosition seeks
    /// straight back to it.
    /// </summary>
    private double pausedPosition;
    /// <summary>
    /// Counts pauses taken less than 20 seconds apart; PauseSong disables scoring once it exceeds
    /// 3.
    /// </summary>
    public int quickPauseCount;
    public uint sessionStartTick;
    public uint sessionEndTick;
    [HideInInspector]
    public int maxPlayers;
    [SerializeField]
    private GameObject pauseMenu;
    public GameObject practiceOverlay;
    /// <summary>
    /// Latest ResumeRoutine, kept so PauseSong can stop a resume that is still waiting for the
    /// clock.
    /// </summary>
    private Coroutine startSongRoutine;
    [HideInInspector]
    public bool[] playerEnabled;
    private bool gameStarted;
    [HideInInspector]
    public bool playersSpawned;
    [HideInInspector]
    public BasePlayer _basePlayer;
    /// <summary>
    /// Created in Awake, started in Start, ticked each running frame in Update and disposed in
    /// OnDestroy.
    /// </summary>
    private LaneIndexer tracker;
    private int outputHueId;
    public int currentSectionIndex;
    /// <summary>
    /// Looping SectionPlaybackRoutine; it runs until one of the PauseFor methods stops it or
    /// RestartSectionRoutine replaces it.
    /// </summary>
    private Coroutine sectionRoutine;
    [HideInInspector]
    public int activePlayerCount;
    /// <summary>
    /// Both start at 0, so the first frame after gameStarted always applies UpdateCameraAspect
    /// once.
    /// </summary>
    private int lastScreenWidth;
    private int lastScreenHeight;
    public static GameManager instance;

    /// <summary>
    /// Runs when Unity creates the component, before Awake, so the static instance and
    /// timelineState already exist when other objects and LoadSongRoutine reach them.
    /// </summary>
    public GameManager()
    {
        timelineState = new AudioTimeSync();
        practiceStart = -2;
        practiceEnd = -1;
        practiceSpeed = 1f;
        instance = this;
    }

    public LaneIndexer Tracker
    {
        get
        {
            return tracker;
        }
        private set
        {
            tracker = value;
        }
    }

    /// <summary>
    /// True after a rewind or restart has put songTime behind the furthest point reached, until
    /// playback passes it again.
    /// </summary>
    public bool IsBeforeMaxReached
    {
        get
        {
            return songTime < maxReachedTime;
        }
    }

    public BeatMap ChartTimeline
    {
        get
        {
            return Chart.BeatMap;
        }
    }

    /// <summary>
    /// Each exit unloads the song audio, applies the FPS cap and refreshes team totals before
    /// fading into the target scene; the three exits differ only in the scene name.
    /// </summary>
    public void LeaveToDrumsScreen()
    {
        BassAudioManager.instance.Unload();
        GlobalVariables.instance.ApplyFPSCap(true);
        VersusScoring.RefreshTeamTotals();
        FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Drums", 0f);
    }

    public void LeaveToPadScreen()
    {
        BassAudioManager.instance.Unload();
        GlobalVariables.instance.ApplyFPSCap(true);
        VersusScoring.RefreshTeamTotals();
        FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("SelectPad", 0f);
    }

    public void FinishSongToEnd()
    {
        BassAudioManager.instance.Unload();
        GlobalVariables.instance.ApplyFPSCap(true);
        VersusScoring.RefreshTeamTotals();
        FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("EndOfSong", 0f);
    }

    /// <summary>
    /// Finishes a normal run at most once: records scores into VersusScoring, sends a SongFinished
    /// analytics event and, offline, fades to the results scene.
    /// </summary>
    public void EndSong()
    {
        // Update clears hasPausedSongAtEnd right before calling here, so this guard only stops
        // calls made from elsewhere while that flag is set.
        if (GlobalVariables.instance.hasPausedSongAtEnd)
        {
            return;
        }
        if (songEnded)
        {
            return;
        }
        // Set before reporting so a second call returns early and PauseSong refuses to pause once
        // the song has ended.
        songEnded = true;
        // Scores must be copied from the players and team totals refreshed before the group sums
        // below read VersusScoring.
        VersusScoring.UpdateFromPlayers(Chart, players);
        VersusScoring.RefreshTeamTotals();
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("playerCount", GlobalVariables.instance.playerCount);
        data.Add("gameMode", globals.gameMode.ToString());
        data.Add("hasBots", hasBots);
        data.Add("hasDrums", instrumentsFound.Contains(Instrument.Drums) || instrumentsFound.Contains(Instrument.ProDrums));
        data.Add("hasProDrums", instrumentsFound.Contains(Instrument.ProDrums));
        data.Add("hasGuitar", instrumentsFound.Contains(Instrument.Guitar) || instrumentsFound.Contains(Instrument.GuitarCoop) || instrumentsFound.Contains(Instrument.Bass) || instrumentsFound.Contains(Instrument.Rhythm) || instrumentsFound.Contains(Instrument.Keys));
        data.Add("hasSixFret", instrumentsFound.Contains(Instrument.GHL_Guitar) || instrumentsFound.Contains(Instrument.GHL_Bass) || instrumentsFound.Contains(Instrument.GHL_Rhythm) || instrumentsFound.Contains(Instrument.GHL_GuitarCoop));
        data.Add("hasExpert", difficultiesFound.Contains(Difficulty.Expert));
        data.Add("hasHard", difficultiesFound.Contains(Difficulty.Hard));
        data.Add("hasMedium", difficultiesFound.Contains(Difficulty.Medium));
        data.Add("hasEasy", difficultiesFound.Contains(Difficulty.Easy));
        data.Add("isOnline", CHNetManager.instance.IsConnected);
        data.Add("isSpectator", OnlineLobby.Instance?.IsSpectator ?? false);
        data.Add("artist", GlobalVariables.instance.trackMetaData.Artist_StrippedTags);
        data.Add("songName", GlobalVariables.instance.trackMetaData.Name_StrippedTags);
        data.Add("genre", GlobalVariables.instance.trackMetaData.Genre_StrippedTags);
        data.Add("charter", GlobalVariables.instance.trackMetaData.Charter_StrippedTags);
        data.Add("chartHash", GlobalVariables.instance.trackMetaData.checksumString);
        data.Add("songBuiltIn", GlobalVariables.instance.trackMetaData.isEnc);
        data.Add("year", GlobalVariables.instance.trackMetaData.Year_Stripped);
        data.Add("playTime", (float)songEndTime);
        data.Add("scoreDisabled", GlobalVariables.instance.scoreDisableReason != ScoreDisableReason.None);
        data.Add("stars", VersusScoring.TeamStars);
        data.Add("groupNotesHit", VersusScoring.SumNonRemoteScores(stats => stats.notesHit));
        // Missed notes are derived per non-remote player as total notes minus notes hit.
        data.Add("groupNotesMissed", VersusScoring.SumNonRemoteScores(stats => stats.totalNotes - stats.notesHit));
        data.Add("groupSpActivations", VersusScoring.SumNonRemoteScores(stats => stats.activations));
        data.Add("groupFcCount", VersusScoring.SumNonRemoteScores(stats => stats.IsFC ? 1 : 0));
        data.Add("groupScore", VersusScoring.SumNonRemoteScores(stats => stats.score));
        data.Add("groupTimeInSp", VersusScoring.SumNonRemoteScores(stats => stats.timeInSP) / 100);
        data.Add("groupOverHits", VersusScoring.SumNonRemoteScores(stats => stats.overstrums));
        Analytics.CustomEvent("SongFinished", data);
        // Online, this method does not change scene itself.
        if (!CHNetManager.instance.IsConnected)
        {
            FinishSongToEnd();
        }
    }

    /// <summary>
    /// Keeps currentSectionIndex on the section containing songTime. It steps back as far as needed
    /// but forward at most one section per call, so a big forward jump settles over several frames.
    /// Example with section times 0, 10, 25: index 2 at songTime 12 steps back to 1; index 0 at
    /// songTime 30 moves to 1 now and to 2 on the next call. With no sections it is -1.
    /// </summary>
    private void UpdateCurrentSection()
    {
        if (Chart.Sections.Count == 0)
        {
            currentSectionIndex = -1;
            return;
        }
        while (currentSectionIndex > 0 && Chart.Sections[currentSectionIndex].time > songTime)
        {
            currentSectionIndex--;
        }
        int next = currentSectionIndex + 1;
        if (next <= Chart.Sections.Count - 1 && Chart.Sections[next].time < songTime)
        {
            currentSectionIndex++;
        }
    }

    /// <summary>
    /// Runs before Start: checks for the shared GlobalVariables, prepares the background and
    /// calibration, and creates the Tracker that Start begins.
    /// </summary>
    private void Awake()
    {
        // The property ID is cached once and the global hue reset to 0 so every scene load starts
        // from the same shader state.
        outputHueId = Shader.PropertyToID("_OutputHue");
        Shader.SetGlobalFloat(outputHueId, 0f);
        // Everything below reads GlobalVariables.instance, so without it the scene loads Main Menu
        // and stops here.
        if (GlobalVariables.instance == null)
        {
            SceneManager.LoadScene("Main Menu");
            return;
        }
        if (GlobalVariables.instance.spdBypassAutosync)
        {
            // Overrides the song speed setting from SongLibrary.RecentIndices before
            // LoadSongRoutine reads the speed percent.
            SettingsController.SongSpeedSetting.CurrentValue = SongLibrary.RecentIndices[GlobalVariables.instance.songSpeed];
        }
        globals = GlobalVariables.instance;
        GlobalVariables.instance.SetMenuState(false);
        practiceStartTick = practiceEndTick = 0u;
        backgroundImage.sprite = LoadBackgroundSprite();
        if (backgroundImage.sprite != null)
        {
            backgroundImage.enabled = true;
        }
        inputOffset = SettingsController.AudioCalibration.GetFloatSecond;
        syncOffset = SettingsController.VideoCalibration.GetFloatSecond;
        // Example: audio calibration 0.05 s and video calibration 0.02 s give inputOffset 0.03 s.
        inputOffset -= syncOffset;
        Tracker = new LaneIndexer(this);
    }

    /// <summary>
    /// Unhooks the controller event added in Start, returns GlobalVariables to menu state with a
    /// session reset, and disposes the Tracker.
    /// </summary>
    private void OnDestroy()
    {
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        // globals is only assigned when Awake got past its GlobalVariables check, so this skips
        // the reset after an early bail-out.
        if ((bool)globals)
        {
            globals.SetMenuState(true);
            globals.ResetSession(false);
        }
        Tracker?.Dispose();
        Tracker = null;
    }

    /// <summary>
    /// Returns the point list of the chart track that matches the player's chart instrument and
    /// difficulty.
    /// </summary>
    public List<Vector2> GetPlayerHighwayPoints(CHPlayer player)
    {
        return Chart.GetTrack(player.playerProfile.ChartInstrument, player.playerProfile.ChartDifficulty).Points;
    }

    /// <summary>
    /// Fraction of beatProgressTicks advanced in this frame, 0 unless the frame pushed past
    /// maxReachedTime. The uint difference is cast to int before dividing. Example: resolution 192
    /// gives 5760 ticks per unit, so a 48-tick frame returns about 0.0083.
    /// </summary>
    public float GetBeatProgress()
    {
        if (!isSongRunning)
        {
            return 0f;
        }
        return (float)(int)(currentTicks - lastTicks) / beatProgressTicks;
    }

    public List<Vector2> GetPlayerHighwayOutline(CHPlayer player)
    {
        return Chart.GetTrack(player.playerProfile.ChartInstrument, player.playerProfile.ChartDifficulty).Points;
    }

    /// <summary>
    /// Only reports; it changes no scene or audio. In practice it sends PracticeQuit built from the
    /// single practice player and returns early, otherwise it refreshes VersusScoring and sends
    /// SongQuit with group totals.
    /// </summary>
    public void QuitToMenu(bool isRestart)
    {
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            Dictionary<string, object> practiceData = new Dictionary<string, object>();
            practiceData.Add("hasBots", hasBots);
            practiceData.Add("hasDrums", instrumentsFound.Contains(Instrument.Drums));
            practiceData.Add("hasProDrums", instrumentsFound.Contains(Instrument.ProDrums));
            practiceData.Add("hasGuitar", instrumentsFound.Contains(Instrument.Guitar) || instrumentsFound.Contains(Instrument.GuitarCoop) || instrumentsFound.Contains(Instrument.Bass) || instrumentsFound.Contains(Instrument.Rhythm) || instrumentsFound.Contains(Instrument.Keys));
            practiceData.Add("hasSixFret", instrumentsFound.Contains(Instrument.GHL_Guitar) || instrumentsFound.Contains(Instrument.GHL_Bass) || instrumentsFound.Contains(Instrument.GHL_Rhythm) || instrumentsFound.Contains(Instrument.GHL_GuitarCoop));
            practiceData.Add("hasExpert", difficultiesFound.Contains(Difficulty.Expert));
            practiceData.Add("hasHard", difficultiesFound.Contains(Difficulty.Hard));
            practiceData.Add("hasMedium", difficultiesFound.Contains(Difficulty.Medium));
            practiceData.Add("hasEasy", difficultiesFound.Contains(Difficulty.Easy));
            practiceData.Add("artist", GlobalVariables.instance.trackMetaData.Artist_StrippedTags);
            practiceData.Add("songName", GlobalVariables.instance.trackMetaData.Name_StrippedTags);
            practiceData.Add("genre", GlobalVariables.instance.trackMetaData.Genre_StrippedTags);
            practiceData.Add("charter", GlobalVariables.instance.trackMetaData.Charter_StrippedTags);
            practiceData.Add("chartHash", GlobalVariables.instance.trackMetaData.checksumString);
            practiceData.Add("songBuiltIn", GlobalVariables.instance.trackMetaData.isEnc);
            practiceData.Add("year", GlobalVariables.instance.trackMetaData.Year_Stripped);
            // Speed is sent as a whole percentage, e.g. practiceSpeed 0.8 becomes 80.
            practiceData.Add("songSpeed", (int)(practiceSpeed * 100f));
            // Example: songTime 40, practiceStartTime 30 and practiceSpeed 0.8 report 8 seconds
            // played.
            practiceData.Add("playTime", (float)(songTime - practiceStartTime) * practiceSpeed);
            practiceData.Add("scoreDisabled", GlobalVariables.instance.scoreDisableReason != ScoreDisableReason.None);
            practiceData.Add("stars", VersusScoring.TeamStars);
            practiceData.Add("groupNotesHit", _basePlayer.notesHitCount);
            practiceData.Add("groupNotesMissed", _basePlayer.notes.Count);
            practiceData.Add("groupScore", _basePlayer.score);
            practiceData.Add("groupOverHits", _basePlayer.overstrums);
            practiceData.Add("isRestart", isRestart);
            Analytics.CustomEvent("PracticeQuit", practiceData);
            return;
        }
        // Same score refresh as EndSong, so the group sums below reflect the run up to the quit.
        VersusScoring.UpdateFromPlayers(Chart, players);
        VersusScoring.RefreshTeamTotals();
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("playerCount", GlobalVariables.instance.playerCount);
        data.Add("gameMode", globals.gameMode.ToString());
        data.Add("hasBots", hasBots);
        data.Add("hasDrums", instrumentsFound.Contains(Instrument.Drums));
        data.Add("hasProDrums", instrumentsFound.Contains(Instrument.ProDrums));
        data.Add("hasGuitar", instrumentsFound.Contains(Instrument.Guitar) || instrumentsFound.Contains(Instrument.GuitarCoop) || instrumentsFound.Contains(Instrument.Bass) || instrumentsFound.Contains(Instrument.Rhythm) || instrumentsFound.Contains(Instrument.Keys));
        data.Add("hasSixFret", instrumentsFound.Contains(Instrument.GHL_Guitar) || instrumentsFound.Contains(Instrument.GHL_Bass) || instrumentsFound.Contains(Instrument.GHL_Rhythm) || instrumentsFound.Contains(Instrument.GHL_GuitarCoop));
        data.Add("hasExpert", difficultiesFound.Contains(Difficulty.Expert));
        data.Add("hasHard", difficultiesFound.Contains(Difficulty.Hard));
        data.Add("hasMedium", difficultiesFound.Contains(Difficulty.Medium));
        data.Add("hasEasy", difficultiesFound.Contains(Difficulty.Easy));
        data.Add("isOnline", CHNetManager.instance.IsConnected);
        data.Add("isSpectator", OnlineLobby.Instance?.IsSpectator ?? false);
        data.Add("artist", GlobalVariables.instance.trackMetaData.Artist_StrippedTags);
        data.Add("songName", GlobalVariables.instance.trackMetaData.Name_StrippedTags);
        data.Add("genre", GlobalVariables.instance.trackMetaData.Genre_StrippedTags);
        data.Add("charter", GlobalVariables.instance.trackMetaData.Charter_StrippedTags);
        data.Add("chartHash", GlobalVariables.instance.trackMetaData.checksumString);
        data.Add("songBuiltIn", GlobalVariables.instance.trackMetaData.isEnc);
        data.Add("year", GlobalVariables.instance.trackMetaData.Year_Stripped);
        data.Add("songSpeed", SettingsController.SongSpeedSetting.CurrentValue);
        data.Add("playTime", (float)songTime);
        data.Add("scoreDisabled", GlobalVariables.instance.scoreDisableReason != ScoreDisableReason.None);
        data.Add("stars", VersusScoring.TeamStars);
        data.Add("groupNotesHit", VersusScoring.SumNonRemoteScores(stats => stats.notesHit));
        data.Add("groupNotesMissed", VersusScoring.SumNonRemoteScores(stats => stats.totalNotes - stats.notesHit));
        data.Add("groupSpActivations", VersusScoring.SumNonRemoteScores(stats => stats.activations));
        data.Add("groupFcCount", VersusScoring.SumNonRemoteScores(stats => stats.IsFC ? 1 : 0));
        data.Add("groupScore", VersusScoring.SumNonRemoteScores(stats => stats.score));
        data.Add("groupTimeInSp", VersusScoring.SumNonRemoteScores(stats => stats.timeInSP) / 100);
        data.Add("groupOverHits", VersusScoring.SumNonRemoteScores(stats => stats.overstrums));
        data.Add("isRestarted", isRestart);
        Analytics.CustomEvent("SongQuit", data);
    }

    /// <summary>
    /// Online with the local-first setting, moves the local player's view into a chosen screen slot
    /// by swapping camera viewport rects with the player in that slot. It does nothing offline, for
    /// a single player, for spectators or when only the local player is shown.
    /// </summary>
    private void SwapLocalPlayerCamera()
    {
        if (!CHNetManager.instance.IsConnected || !SettingsController.OnlineLocalFirst || GlobalVariables.instance.playerCount == 1)
        {
            return;
        }
        if (CHNetManager.instance.IsConnected && OnlineLobby.Instance.IsSpectator)
        {
            return;
        }
        if (SettingsController.OnlyShowLocalPlayer)
        {
            return;
        }
        int shownCount = 0;
        BasePlayer firstPlayer = null;
        BasePlayer secondPlayer = null;
        BasePlayer localPlayer = players[OnlineLobby.Instance.LocalPlayerIndex];
        // Counts spawned players in slot order and remembers the first two found; empty slots are
        // null.
        for (int i = 0; i < players.Length; i++)
        {
            if (!(players[i] == null))
            {
                shownCount++;
                if (firstPlayer == null)
                {
                    firstPlayer = players[i];
                }
                else if (secondPlayer == null)
                {
                    secondPlayer = players[i];
                }
            }
        }
        if (shownCount < 2 || localPlayer == null)
        {
            return;
        }
        // With exactly two players the target is the first; with three or four it is the second.
        // Example: spawned slots 0, 1 and 3 with local slot 3 swap rects between slots 3 and 1.
        BasePlayer firstSlot = ((shownCount == 2) ? firstPlayer : secondPlayer);
        if (localPlayer == firstSlot)
        {
            return;
        }
        Camera firstSlotCamera = firstSlot.transform.Find("Camera").GetComponent<Camera>();
        Camera localCamera = localPlayer.transform.Find("Camera").GetComponent<Camera>();
        Rect firstSlotRect = firstSlotCamera.rect;
        Rect localRect = localCamera.rect;
        firstSlotCamera.rect = localRect;
        localCamera.rect = firstSlotRect;
    }

    /// <summary>
    /// Clears isPaused, then resumes audio and video once the clock has started.
    /// </summary>
    private IEnumerator ResumeRoutine()
    {
        isPaused = false;
        // In a normal run within the last second before songEndTime, audio is not resumed.
        if (songTime >= songEndTime - 1d && !GlobalVariables.instance.isPracticeEnabled)
        {
            yield break;
        }
        // Waits for timelineState to report it has started, so audio does not resume ahead of the
        // clock.
        while (!timelineState.HasStarted)
        {
            yield return null;
        }
        BassAudioManager.instance.ResumeSong(true);
        // Passes the inverse of loopVideo, the reverse of the flag Start uses for looping or
        // practice video.
        musicVideo.PlayAtCurrentTime(!musicVideo.loopVideo);
    }

    /// <summary>
    /// Replays the current practice range from its start. The PracticeReset event is only sent once
    /// playback has passed the first note of the range.
    /// </summary>
    public void RestartPractice()
    {
        if (_basePlayer.notes.Count > 0 && songTime > _basePlayer.notes[0].Time)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("hasBots", hasBots);
            data.Add("hasDrums", instrumentsFound.Contains(Instrument.Drums));
            data.Add("hasProDrums", instrumentsFound.Contains(Instrument.ProDrums));
            data.Add("hasGuitar", instrumentsFound.Contains(Instrument.Guitar) || instrumentsFound.Contains(Instrument.GuitarCoop) || instrumentsFound.Contains(Instrument.Bass) || instrumentsFound.Contains(Instrument.Rhythm) || instrumentsFound.Contains(Instrument.Keys));
            data.Add("hasSixFret", instrumentsFound.Contains(Instrument.GHL_Guitar) || instrumentsFound.Contains(Instrument.GHL_Bass) || instrumentsFound.Contains(Instrument.GHL_Rhythm) || instrumentsFound.Contains(Instrument.GHL_GuitarCoop));
            data.Add("hasExpert", difficultiesFound.Contains(Difficulty.Expert));
            data.Add("hasHard", difficultiesFound.Contains(Difficulty.Hard));
            data.Add("hasMedium", difficultiesFound.Contains(Difficulty.Medium));
            data.Add("hasEasy", difficultiesFound.Contains(Difficulty.Easy));
            data.Add("artist", GlobalVariables.instance.trackMetaData.Artist_StrippedTags);
            data.Add("songName", GlobalVariables.instance.trackMetaData.Name_StrippedTags);
            data.Add("genre", GlobalVariables.instance.trackMetaData.Genre_StrippedTags);
            data.Add("charter", GlobalVariables.instance.trackMetaData.Charter_StrippedTags);
            data.Add("chartHash", GlobalVariables.instance.trackMetaData.checksumString);
            data.Add("songBuiltIn", GlobalVariables.instance.trackMetaData.isEnc);
            data.Add("year", GlobalVariables.instance.trackMetaData.Year_Stripped);
            data.Add("songSpeed", (int)(practiceSpeed * 100f));
            data.Add("playTime", (float)(songTime - practiceStartTime) * practiceSpeed);
            data.Add("scoreDisabled", GlobalVariables.instance.scoreDisableReason != ScoreDisableReason.None);
            data.Add("stars", VersusScoring.TeamStars);
            data.Add("groupNotesHit", _basePlayer.notesHitCount);
            data.Add("groupNotesMissed", _basePlayer.notes.Count);
            data.Add("groupScore", _basePlayer.score);
            data.Add("groupOverHits", _basePlayer.overstrums);
            Analytics.CustomEvent("PracticeReset", data);
        }
        // Zeroing maxReachedTime lets the replayed range count as running again from its first
        // frame.
        maxReachedTime = songTime = displayTime = 0d;
        _basePlayer.ResetCounters();
        // Reuses the range saved by the last start call; StartSongAt also hides the practice
        // overlay and clears playbackActive on every player.
        StartSongAt(practiceStart, practiceSectionCount, false);
        practiceUI.ResetHitDisplay();
    }

    /// <summary>
    /// Loops one section of audio forever: after a one-second wait it seeks to the section start,
    /// resets the practice player's counters and resumes, then waits the section length in real
    /// seconds. Section times are scaled by the song speed percent into audio time. Example:
    /// section 10 to 20 s at 1.5 seeks to audio 15 s and waits 10 s.
    /// </summary>
    private IEnumerator SectionPlaybackRoutine(int startSection)
    {
        yield return new WaitForSeconds(1f);
        float sectionStart = Chart.Sections[startSection].time * SettingsController.SongSpeedSetting.GetFloatPercent;
        float sectionEnd;
        if (startSection + 1 >= Chart.Sections.Count)
        {
            // The final section ends at the time of the chart's last tick.
            sectionEnd = Chart.GetTimeAtTick(Chart.GetLastTick());
        }
        else
        {
            sectionEnd = Chart.Sections[startSection + 1].time;
        }
        sectionEnd *= SettingsController.SongSpeedSetting.GetFloatPercent;
        while (true)
        {
            displayTime = 0d;
            _basePlayer.ResetCounters();
            BassAudioManager.instance.SeekTo(sectionStart);
            BassAudioManager.instance.ResumeSong(true);
            yield return new WaitForSeconds((sectionEnd - sectionStart) / SettingsController.SongSpeedSetting.GetFloatPercent);
        }
    }

    /// <summary>
    /// Builds the Resources path prefix for the player's controller type; SpawnPlayers appends the
    /// active player count, e.g. "Guitar Player 2". Unknown types log an error and return null.
    /// </summary>
    private string GetPlayerPrefabPath(CHPlayer player)
    {
        string path = "Prefabs/Gameplay/Players/";
        switch ((StrikeCore.ControllerType)player.playerProfile.controllerType.CurrentValue)
        {
            case StrikeCore.ControllerType.Guitar:
                return path + "Guitar Player ";
            case StrikeCore.ControllerType.GHL:
                return path + "GHL Player ";
            case StrikeCore.ControllerType.Drums:
            case StrikeCore.ControllerType.ProDrums:
                return path + "Drums Player ";
            default:
                Debug.LogError("Unable to select player prefab!");
                return null;
        }
    }

    /// <summary>
    /// Clears playbackActive on every spawned player except slot 0.
    /// </summary>
    private void ResetSecondaryPlayers()
    {
        for (int i = 1; i < players.Length; i++)
        {
            BasePlayer basePlayer = players[i];
            if (!(basePlayer == null))
            {
                basePlayer.playbackActive = false;
            }
        }
    }

    /// <summary>
    /// Picks the gameplay background sprite. With song backgrounds on, it uses the song's embedded
    /// image or a random image file from the song folder; if none is found it falls back to the
    /// global setting, where a preset value gives no sprite, -1 or an out-of-range index picks a
    /// random path, and anything else loads that index.
    /// </summary>
    public Sprite LoadBackgroundSprite()
    {
        int index = 0;
        if (SettingsController.SongBackgrounds)
        {
            try
            {
                SongEntry song = GlobalVariables.instance.trackMetaData;
                if (song.isEnc)
                {
                    if (song.songEnc.HasFlag(ImageFlags.BACKGROUND))
                    {
                        return GlobalVariables.SpriteFromTexture(song.songEnc.DecodeTexture(ImageFlags.BACKGROUND));
                    }
                }
                else
                {
                    List<string> files = new List<string>();
                    foreach (string file in Directory.GetFiles(song.folderPath))
                    {
                        // Directory.GetFiles returns full paths, so both checks match anywhere in
                        // the path, including folder names, and an extension check matches
                        // mid-name.
                        if ((file.Contains(".png", StringComparison.OrdinalIgnoreCase) || file.Contains(".jpg", StringComparison.OrdinalIgnoreCase) || file.Contains(".jpeg", StringComparison.OrdinalIgnoreCase)) && file.Contains("background", StringComparison.OrdinalIgnoreCase))
                        {
                            files.Add(file);
                        }
                    }
                    if (files.Count > 0)
                    {
                        index = UnityEngine.Random.Range(0, files.Count);
                        return GlobalVariables.SpriteFromTexture(GlobalVariables.LoadTexture(files[index]));
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Failed to load song background.");
                return null;
            }
        }
        if (SettingsController.BackgroundIndex.IsPresetValue)
        {
            return null;
        }
        try
        {
            // Indices below -1 reach the array and are caught below, which logs and returns null.
            if (SettingsController.BackgroundIndex.CurrentValue == -1 || SettingsController.BackgroundIndex.CurrentValue >= GlobalVariables.instance.backgroundPaths.Length)
            {
                index = UnityEngine.Random.Range(0, GlobalVariables.instance.backgroundPaths.Length);
                return GlobalVariables.SpriteFromTexture(GlobalVariables.LoadTexture(GlobalVariables.instance.backgroundPaths[index]));
            }
            return GlobalVariables.SpriteFromTexture(GlobalVariables.LoadTexture(GlobalVariables.instance.backgroundPaths[SettingsController.BackgroundIndex.CurrentValue]));
        }
        catch (IndexOutOfRangeException ex)
        {
            Debug.LogError(string.Format("Attempted to load non-existant background index {0}.\n{1}", SettingsController.BackgroundIndex.CurrentValue, ex.ToString()));
            return null;
        }
    }

    /// <summary>
    /// Same per-frame ratio as GetTickProgress, the frame's tick advance over measureTicks, with
    /// 547 returned when the frame did not push past maxReachedTime.
    /// </summary>
    public float GetSongDuration()
    {
        if (!isSongRunning)
        {
            return 547f;
        }
        return (float)(int)(currentTicks - lastTicks) / measureTicks;
    }

    /// <summary>
    /// Scales each playing player's viewport height by the screen aspect relative to 16:9; e.g.
    /// 1920x1200 gives 1.6 / 1.7778 = 0.9, and a 16:9 screen gives 1. Only height changes, x and
    /// width stay as set in SpawnPlayers.
    /// </summary>
    private void UpdateCameraAspect(float width, float height)
    {
        for (int i = 0; i < players.Length; i++)
        {
            BasePlayer basePlayer = players[i];
            if (!(basePlayer == null) && basePlayer.playerStuff.isPlaying)
            {
                float aspect = width / height / 1.7777778f;
                Camera camera = basePlayer.transform.Find("Camera").GetComponent<Camera>();
                Rect rect = camera.rect;
                rect.height = aspect;
                camera.rect = rect;
            }
        }
    }

    /// <summary>
    /// Input stays off until the scene fade finishes plus a quarter second; then gameStarted lets
    /// Update run, intros play on active players and the resume is stored so PauseSong can stop it.
    /// </summary>
    private IEnumerator StartSongCountdown()
    {
        DisableInput();
        yield return FadeBehaviour.Instance.WaitForFade();
        yield return new WaitForSeconds(0.25f);
        gameStarted = true;
        EnableInput();
        GameAudioManager.PlaySound(SoundID.Beginning);
        foreach (BasePlayer basePlayer in players)
        {
            if ((bool)basePlayer && basePlayer.isActiveAndEnabled)
            {
                basePlayer.GetComponent<BaseNeckController>().PlayIntro();
            }
        }
        startSongRoutine = StartCoroutine(ResumeRoutine());
    }

    /// <summary>
    /// Converts accumulated ticks into whole tickStep chunks, leaving the remainder in ticks, or
    /// with flush rounds the chunks up and empties ticks. Example with tickStep 7: 20 ticks return
    /// 2 and leave 6; flushed they return 3 and leave 0. Returns 0 without touching ticks when the
    /// frame is not running.
    /// </summary>
    public int ConsumeBeatTicks(ref int ticks, bool flush)
    {
        if (!isSongRunning)
        {
            return 0;
        }
        if (flush)
        {
            float beats = (float)ticks / tickStep;
            ticks = 0;
            return Mathf.CeilToInt(beats);
        }
        int count = 0;
        while (ticks >= tickStep)
        {
            ticks -= tickStep;
            count++;
        }
        return count;
    }

    /// <summary>
    /// Starts the countdown right away, without waiting for engine setup.
    /// </summary>
    public void RestartSongRoutine()
    {
        StartCoroutine(StartSongCountdown());
    }

    /// <summary>
    /// Waits for engine setup, then runs the same countdown as RestartSongRoutine.
    /// </summary>
    public void StartSong()
    {
        StartCoroutine(WhenSetUp(StartSongCountdown()));
    }

    private IEnumerator WhenSetUp(IEnumerator routine)
    {
        yield return new WaitUntil(() => engineSetupCompleted);
        yield return routine;
    }

    /// <summary>
    /// Resumes after a pause, first stepping 1.5 seconds back when possible. Negative time,
    /// practice, being behind maxReachedTime, or a pause in the first 1.5 s of audio resume
    /// straight at the paused position. Being behind maxReachedTime after one rewind stops a quick
    /// second pause from rewinding again.
    /// </summary>
    private IEnumerator RewindRoutine()
    {
        if (songTime < 0d || GlobalVariables.instance.isPracticeEnabled || songTime < maxReachedTime)
        {
            ResumeAtPausedPosition();
            yield break;
        }
        double rewindSeconds = 1.5;
        float elapsed = 0f;
        if (pausedPosition - rewindSeconds < 0d)
        {
            ResumeAtPausedPosition();
            yield break;
        }
        // The audio step is 1.5 s scaled by the speed percent; e.g. paused at audio 30 s at 1.0
        // moves to 28.5 s, while songTime targets 1.5 s earlier in clock time.
        pausedPosition -= rewindSeconds * SettingsController.SongSpeedSetting.GetFloatPercent;
        double targetTime = songTime - rewindSeconds;
        BassAudioManager.instance.SeekTo((float)pausedPosition);
        GameAudioManager.PlaySound(SoundID.HighwayRewind);
        if (musicVideo.playing && !musicVideo.loopVideo)
        {
            musicVideo.SeekWithSpeedDefault((float)pausedPosition);
        }
        // songTime slides back by twice the frame delta each frame until 1.5 s is covered, about
        // 0.75 s of animation, then snaps to the exact target.
        while (elapsed < rewindSeconds)
        {
            float step = Time.deltaTime * 2f;
            songTime -= step;
            displayTime -= step;
            elapsed += step;
            yield return null;
        }
        songTime = targetTime;
        // The clock is set from the audio position divided by the speed percent so both resume at
        // the same point.
        timelineState.ElapsedTime = pausedPosition / SettingsController.SongSpeedSetting.GetFloatPercent;
        displayTime = timelineState.OutputTime;
        yield return ResumeRoutine();
    }

    /// <summary>
    /// Stops any section loop and pauses audio; PauseForPractice and PauseForSeek do the same.
    /// </summary>
    public void PauseForRestart()
    {
        if (sectionRoutine != null)
        {
            StopCoroutine(sectionRoutine);
        }
        BassAudioManager.instance.PauseSong();
    }

    /// <summary>
    /// Subscribed in Start; pauses when a controller is about to disconnect, unless already paused.
    /// </summary>
    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        if (!isPaused)
        {
            PauseSong(null);
        }
    }

    /// <summary>
    /// Re-enables input for spawned, enabled local players; remote players are never touched.
    /// </summary>
    public void EnableInput()
    {
        foreach (BasePlayer basePlayer in players)
        {
            if (!(basePlayer == null) && basePlayer.enabled && basePlayer.playerStuff.playerProfile != null && !basePlayer.playerStuff.playerProfile.isRemotePlayer)
            {
                basePlayer.inputEnabled = true;
            }
        }
    }

    /// <summary>
    /// Passes speedOffset, the UI percentage minus 100, to the audio tempo.
    /// </summary>
    private void ApplyPracticeSpeed()
    {
        BassAudioManager.instance.SetTempo(speedOffset);
    }

    public void PauseForPractice()
    {
        if (sectionRoutine != null)
        {
            StopCoroutine(sectionRoutine);
        }
        BassAudioManager.instance.PauseSong();
    }

    /// <summary>
    /// Derives the clock's latency offset in seconds. A nonzero ini Delay in milliseconds replaces
    /// the chart's SongOffset, and the result is divided by the song speed. Example: SongOffset 0.2
    /// with no Delay gives -0.2, or about -0.133 at 1.5 speed; Delay 100 gives -0.1 at 1.0.
    /// </summary>
    private float ComputeChartOffset()
    {
        float offset = 0f;
        if (Chart.SongOffset != 0f)
        {
            offset = -Chart.SongOffset;
        }
        if (globals.chartSettings.Delay != 0)
        {
            offset = -globals.chartSettings.Delay / 1000f;
        }
        float speed = SettingsController.SongSpeedSetting.GetFloatPercent;
        offset /= speed;
        return offset;
    }

    /// <summary>
    /// Counts only notes whose HasSlave is false; this count is the note total shown by the
    /// practice UI.
    /// </summary>
    private int CountNotes(IEnumerable<Note> notes)
    {
        int count = 0;
        foreach (Note note in notes)
        {
            if (!note.HasSlave)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Losing focus pauses a running song only when the ResumeOnFocus setting is on.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus || !SettingsController.ResumeOnFocus.GetBoolValue || isPaused)
        {
            return;
        }
        if (!isPaused)
        {
            PauseSong(null);
        }
    }

    /// <summary>
    /// Toggles pause. When already paused it unpauses: offline it restores time scale and runs
    /// RewindRoutine, online it just clears the flag. Otherwise it blocks input, pauses audio,
    /// video and game time offline, shows the pause menu and records the audio position.
    /// </summary>
    public void PauseSong(CHPlayer player)
    {
        if (isPaused)
        {
            if (!CHNetManager.instance.IsConnected)
            {
                Time.timeScale = 1f;
                StartCoroutine(RewindRoutine());
            }
            else
            {
                isPaused = false;
            }
            // ApplyFPSCap gets false on resume and true on pause.
            GlobalVariables.instance.ApplyFPSCap(false);
            EnableInput();
            return;
        }
        if (songEnded)
        {
            return;
        }
        DisableInput();
        GlobalVariables.instance.ApplyFPSCap(true);
        if (!CHNetManager.instance.IsConnected)
        {
            BassAudioManager.instance.PauseSong();
            if (musicVideo.playing)
            {
                musicVideo.Pause();
            }
            isPaused = true;
            Time.timeScale = 0f;
            if (startSongRoutine != null)
            {
                StopCoroutine(startSongRoutine);
            }
            if (GlobalVariables.instance.scoreDisableReason == ScoreDisableReason.None && !GlobalVariables.instance.isPracticeEnabled)
            {
                // pausedPosition still holds the previous pause here. Example: pauses at 10, 15,
                // 22 and 28 s count 1 to 4 and disable scoring on the fourth; a pause 20 s or more
                // after the last resets the count to 1.
                if (songTime - pausedPosition < 20d)
                {
                    quickPauseCount++;
                    if (quickPauseCount > 3)
                    {
                        GlobalVariables.instance.scoreDisableReason = ScoreDisableReason.Pause;
                    }
                }
                else
                {
                    quickPauseCount = 1;
                }
            }
        }
        PauseMenu menu = pauseMenu.GetComponent<PauseMenu>();
        menu.OverrideCheckPlayerIsViable(player);
        menu.ShowPauseMenu();
        // Set again for the online path, which skips the offline block above.
        isPaused = true;
        pausedPosition = BassAudioManager.instance.GetPosition();
    }

    /// <summary>
    /// Creates the player objects for this run and sets the camera layout, HUD position,
    /// pitch-shift permission and the instrument, difficulty and bot flags. Existing tagged players
    /// are destroyed first so a restart does not stack objects.
    /// </summary>
    private void SpawnPlayers()
    {
        foreach (GameObject existing in GameObject.FindGameObjectsWithTag("Player"))
        {
            Destroy(existing);
        }
        GameObject playerObject = null;
        float cameraX = 0f;
        float cameraSpacing = 0f;
        // Practice always shows one player; online, a spectator takes one off the count and the
        // only-local setting shows one. Example: 3 lobby players watched by a spectator gives 2.
        activePlayerCount = GlobalVariables.instance.playerCount;
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            activePlayerCount = 1;
        }
        if (CHNetManager.instance.IsConnected)
        {
            if (OnlineLobby.Instance.IsSpectator)
            {
                activePlayerCount--;
            }
            else if (SettingsController.OnlyShowLocalPlayer)
            {
                activePlayerCount = 1;
            }
        }
        // Four slots indexed like CHPlayerList; slots that are not playing stay null.
        players = new BasePlayer[4];
        Transform hud = GameObject.Find("HUD").transform;
        Vector3 hudPosition = hud.position;
        // The HUD must be placed after activePlayerCount is final; hudPosition keeps the world
        // position the HUD had before, restored for a solo mod-chart player.
        hud.localPosition = GetHudPosition();
        // Starting viewport x and step per player. Example for two players: x -0.5 and 0.5; for
        // four: -0.741, -0.247, 0.247 and 0.741.
        switch (activePlayerCount)
        {
            case 1:
                if (!SettingsController.HighwayPosition.IsPresetValue)
                {
                    cameraX = SettingsController.HighwayPosition.CurrentValue / 10f;
                }
                break;
            case 2:
                cameraX = -0.5f;
                cameraSpacing = 1f;
                break;
            case 3:
                cameraX = -0.67f;
                cameraSpacing = 0.67f;
                break;
            case 4:
                cameraX = -0.741f;
                cameraSpacing = 0.494f;
                break;
        }
        int spawnedCount = 0;
        int firstPlayerIndex = -1;
        bool allBots = true;
        hasBots = false;
        instrumentsFound.Clear();
        difficultiesFound.Clear();
        for (int j = 0; j < 4; j++)
        {
            CHPlayer chPlayer = GlobalVariables.instance.CHPlayerList[j];
            if (!chPlayer.isPlaying)
            {
                continue;
            }
            GameObject prefab = Resources.Load<GameObject>(GetPlayerPrefabPath(chPlayer) + activePlayerCount.ToString());
            // The prefab is deactivated before Instantiate so the clone starts inactive;
            // playerStuff and the fade manager's player are set before SetActive(true) wakes its
            // components.
            prefab.SetActive(false);
            // Players are placed 100 units apart on x so each camera sees only its own highway.
            playerObject = Instantiate(prefab, new Vector3(spawnedCount * 100, 0f, 0f), Quaternion.identity);
            float cameraHeight = (float)Screen.width / Screen.height / 1.7777778f;
            if (GlobalVariables.instance.playerCount == 1 && chPlayer.playerProfile.HasModChartModifier)
            {
                hud.position = hudPosition;
                playerObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, cameraHeight);
            }
            else
            {
                playerObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(cameraX + spawnedCount * cameraSpacing, 0f, 1f, cameraHeight);
            }
            BasePlayer basePlayer = playerObject.GetComponent<BasePlayer>();
            basePlayer.playerStuff = chPlayer;
            playerObject.GetComponent<TrackFadeManager>().player = chPlayer;
            playerObject.SetActive(true);
            // In practice these run later: StartPracticeSection configures the player, and the
            // practice run adds no star points here.
            if (!GlobalVariables.instance.isPracticeEnabled)
            {
                basePlayer.ConfigurePlayerSettings();
                starProgress.AddPointsFromStart(basePlayer.CalculateBaseScore());
            }
            players[j] = basePlayer;
            spawnedCount++;
            // Pitch shifting is refused in practice, above 100% song speed, with the whammy
            // setting off, with a single audio stream, and for drums.
            if (globals.isPracticeEnabled || (int)SettingsController.SongSpeedSetting > 100 || !SettingsController.WhammyPitchShift || !BassAudioManager.instance.HasMultipleStreams || chPlayer.playerProfile.instrument == Instrument.ProDrums || chPlayer.playerProfile.instrument == Instrument.Drums)
            {
                players[j].canPitchShift = false;
            }
            if (instrumentsFound.Contains(chPlayer.playerProfile.instrument))
            {
                for (int k = 0; k < j; k++)
                {
                    if (players[j].playerStuff.playerProfile.instrument == chPlayer.playerProfile.instrument)
                    {
                        players[j].canPitchShift = false;
                    }
                }
            }
            else
            {
                instrumentsFound.Add(chPlayer.playerProfile.instrument);
            }
            if (players[j].canPitchShift)
            {
                BassAudioManager.instance.EnablePitchShift(chPlayer.playerProfile.ChartInstrument);
            }
            // Keeps the first spawned slot, which is passed to DiscordController for presence.
            firstPlayerIndex = ((firstPlayerIndex == -1) ? j : firstPlayerIndex);
            difficultiesFound.Add(chPlayer.playerProfile.difficulty);
            if (PlayerExtensions.IsBot(chPlayer))
            {
                hasBots = true;
            }
            if (allBots && !PlayerExtensions.IsBot(chPlayer))
            {
                allBots = false;
            }
            // Practice spawns only the first playing slot.
            if (GlobalVariables.instance.isPracticeEnabled)
            {
                break;
            }
        }
        // The HUD is hidden when every player is a bot and bot HUDs are off, or in a non-practice
        // DrumTrainer game.
        if ((allBots && !SettingsController.ShowHudForBots) || (globals.gameMode == GameMode.DrumTrainer && !GlobalVariables.instance.isPracticeEnabled))
        {
            hud.gameObject.SetActive(false);
        }
        DiscordController.Instance.UpdatePresence(GlobalVariables.instance.isPracticeEnabled, GlobalVariables.instance.playerCount > 1, GlobalVariables.instance.trackMetaData, GlobalVariables.instance.CHPlayerList[firstPlayerIndex]);
        SwapLocalPlayerCamera();
        // Practice methods act on _basePlayer, the single spawned player.
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            for (int m = 0; m < players.Length; m++)
            {
                if (players[m] != null)
                {
                    _basePlayer = players[m];
                    break;
                }
            }
        }
        playersSpawned = true;
    }

    /// <summary>
    /// Coroutine form of Start: waits for LoadSongRoutine to succeed or fail, leaves to Main Menu
    /// on failure, otherwise starts video and the countdown and derives the tick sizes from the
    /// chart.
    /// </summary>
    private IEnumerator Start()
    {
        // isPaused stays true until ResumeRoutine clears it, so Update does not advance the clock
        // offline before the countdown ends.
        isPaused = true;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
        Tracker.Begin();
        // An online client that is not ready waits for chart settings from the lobby;
        // LoadSongRoutine then takes its song length from them instead of reading the ini.
        if (CHNetManager.instance.IsConnected && !CHNetManager.instance.IsReady)
        {
            while (!GlobalVariables.instance.chartSettings.IsLoaded)
            {
                yield return null;
            }
        }
        StartCoroutine(LoadSongRoutine());
        while (!engineSetupCompleted && !engineFailedLoading)
        {
            yield return null;
        }
        // Cleared so the next song load waits for fresh settings.
        GlobalVariables.instance.chartSettings.IsLoaded = false;
        if (engineFailedLoading)
        {
            if (CHNetManager.instance.IsConnected)
            {
                OnlineLobby.Instance.ResetToMainMenu();
            }
            GlobalVariables.instance.songLoadFailed = true;
            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Main Menu", 1f);
            yield break;
        }
        FPSText.SetActive(true);
        noteAnimator = GetComponent<NoteAnimator>();
        // Video starts now in practice or when it loops; otherwise ResumeRoutine starts it when
        // the audio resumes.
        if (GlobalVariables.instance.isPracticeEnabled || (!GlobalVariables.instance.isPracticeEnabled && musicVideo.loopVideo))
        {
            musicVideo.PlayAtCurrentTime(true);
        }
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            practiceOverlay.gameObject.SetActive(true);
            gameStarted = true;
        }
        else
        {
            // Online, the countdown is not started from here.
            if (!CHNetManager.instance.IsConnected)
            {
                StartCoroutine(StartSongCountdown());
            }
            Destroy(practiceOverlay.gameObject);
        }
        // Example at resolution 192: tickStep 7, ticksPerBeat 48, beatProgressTicks 5760.
        // Resolutions below 25 give tickStep 1.
        tickStep = Mathf.Max((int)Chart.ResolutionInt, 25) / 25;
        ticksPerBeat = (uint)Chart.Resolution / 4u;
        beatProgressTicks = 30 * (int)Chart.ResolutionInt;
        GlobalVariables.instance.ApplyFPSCap(GlobalVariables.instance.isPracticeEnabled);
    }

    /// <summary>
    /// Builds and starts a practice run over a range of sections: works out the tick bounds, seeks
    /// with a lead-in, loads the range's notes into _basePlayer, opens the practice UI and resumes
    /// audio. Calls before this one must leave _basePlayer set by SpawnPlayers.
    /// </summary>
    public void StartPracticeSection(int startSection, int sectionCount, bool showSections)
    {
        practiceStart = startSection;
        practiceSectionCount = sectionCount;
        practiceEnd = startSection + sectionCount;
        float seekTime;
        float endTime;
        uint startTick = ((practiceStartTick > 0u) ? practiceStartTick : Chart.Sections[startSection].tick);
        uint endTick;
        // The end is the tick before the section after practiceEnd. Example: start 2, count 3
        // gives practiceEnd 5 and ends one tick before section 6; without a section 6 it ends at
        // the chart's last tick.
        if (practiceEndTick > 0u)
        {
            endTick = practiceEndTick;
        }
        else if (Chart.Sections.Count > practiceEnd + 1 && practiceEnd >= 0)
        {
            endTick = Chart.Sections[practiceEnd + 1].tick - 1u;
        }
        else
        {
            endTick = Chart.GetLastTick();
        }
        // Example: a start tick at 30 s, chartOffset 0 and a 2 s lead-in seek to 28 s. With song
        // speed at its preset the lead-in is scaled by practiceSpeed.
        practiceStartTime = seekTime = Chart.GetTimeAtTick(startTick) - chartOffset;
        if (SettingsController.SongSpeedSetting.IsPresetValue)
        {
            seekTime -= SettingsController.PracticeLeadIn.GetFloatSecond * practiceSpeed;
        }
        else
        {
            seekTime -= SettingsController.PracticeLeadIn.GetFloatSecond;
        }
        // The seek never goes below -5 s.
        seekTime = Mathf.Clamp(seekTime, -5f, float.PositiveInfinity);
        timelineState.SetElapsedTime(maxReachedTime = seekTime);
        // One second past the range end, Update's songEndTime check restarts the practice.
        endTime = Chart.GetTimeAtTick(endTick) + 1f;
        songEndTime = endTime;
        bool applyModifiers = SettingsController.ApplyPracticeModifiers;
        ChartProcessor.PlayerTrack track = ChartProcessor.BuildPlayerTrack(_basePlayer, Chart, applyModifiers);
        // Only notes between the two ticks become the player's notes; an empty range clears the
        // old list or creates an empty one.
        List<Note> rangeNotes = ChartProcessor.GetNotesInRange(track.Notes, startTick, endTick);
        _basePlayer.DrumFills = track.DrumFills;
        _basePlayer.DrumLanes = track.DrumLanes;
        _basePlayer.Sustains = track.CodaSection;
        int noteCount = 0;
        float noteSpan = 1648f;
        if (rangeNotes.Count > 0)
        {
            _basePlayer.notes = rangeNotes;
            noteCount = CountNotes(rangeNotes);
            Note firstNote = rangeNotes[0];
            Note lastNote = rangeNotes[rangeNotes.Count - 1];
            // With one counted note the span uses a fixed value instead of a time difference.
            noteSpan = ((noteCount > 1) ? (lastNote.Time - firstNote.Time) : 271f);
        }
        else if (_basePlayer.notes != null)
        {
            _basePlayer.notes.Clear();
        }
        else
        {
            _basePlayer.notes = new List<Note>();
        }
        _basePlayer.ResetNotes();
        _basePlayer.beatlines.Reset();
        _basePlayer.ConfigurePlayerSettings();
        if (showSections)
        {
            List<SongSection> sections = null;
            if (startSection >= 0)
            {
                sections = new List<SongSection>();
                // Lists sectionCount sections starting at startSection; startSection below 0
                // passes null.
                for (int i = 0; i < sectionCount; i++)
                {
                    sections.Add(Chart.Sections[i + startSection]);
                }
            }
            practiceUI.BeginPractice(sections, noteCount, noteSpan);
        }
        else
        {
            practiceUI.BeginPractice(noteCount, noteSpan);
        }
        practiceUI.ResetHitDisplay();
        practiceOverlay.SetActive(true);
        // Audio is seeked in audio time, the clock time scaled by the speed percent.
        BassAudioManager.instance.SeekTo(seekTime * SettingsController.SongSpeedSetting.GetFloatPercent);
        startSongRoutine = StartCoroutine(ResumeRoutine());
        ResetSecondaryPlayers();
        GlobalVariables.instance.ApplyFPSCap(true);
        sessionStartTick = startTick;
        sessionEndTick = endTick;
    }

    /// <summary>
    /// Same setup as StartPracticeSection, but the practice overlay is hidden, every player's
    /// playbackActive is cleared, the FPS cap is off, the section list holds one more section and
    /// noteSpan defaults to 0.
    /// </summary>
    public void StartSongAt(int startSection, int sectionCount, bool showSections)
    {
        practiceStart = startSection;
        practiceSectionCount = sectionCount;
        practiceEnd = startSection + sectionCount;
        float seekTime;
        float endTime;
        uint startTick = ((practiceStartTick > 0u) ? practiceStartTick : Chart.Sections[startSection].tick);
        uint endTick;
        if (practiceEndTick > 0u)
        {
            endTick = practiceEndTick;
        }
        else if (Chart.Sections.Count > practiceEnd + 1 && practiceEnd >= 0)
        {
            endTick = Chart.Sections[practiceEnd + 1].tick - 1u;
        }
        else
        {
            endTick = Chart.GetLastTick();
        }
        practiceStartTime = seekTime = Chart.GetTimeAtTick(startTick) - chartOffset;
        if (SettingsController.SongSpeedSetting.IsPresetValue)
        {
            seekTime -= SettingsController.PracticeLeadIn.GetFloatSecond * practiceSpeed;
        }
        else
        {
            seekTime -= SettingsController.PracticeLeadIn.GetFloatSecond;
        }
        seekTime = Mathf.Clamp(seekTime, -5f, float.PositiveInfinity);
        // Assigned through the ElapsedTime property here, where StartPracticeSection calls
        // SetElapsedTime.
        timelineState.ElapsedTime = maxReachedTime = seekTime;
        endTime = Chart.GetTimeAtTick(endTick) + 1f;
        songEndTime = endTime;
        bool applyModifiers = SettingsController.ApplyPracticeModifiers;
        ChartProcessor.PlayerTrack track = ChartProcessor.BuildPlayerTrack(_basePlayer, Chart, applyModifiers);
        List<Note> rangeNotes = ChartProcessor.GetNotesInRange(track.Notes, startTick, endTick);
        _basePlayer.DrumFills = track.DrumFills;
        _basePlayer.DrumLanes = track.DrumLanes;
        _basePlayer.Sustains = track.CodaSection;
        int noteCount = 0;
        float noteSpan = 0f;
        if (rangeNotes.Count > 0)
        {
            _basePlayer.notes = rangeNotes;
            noteCount = CountNotes(rangeNotes);
            Note firstNote = rangeNotes[0];
            Note lastNote = rangeNotes[rangeNotes.Count - 1];
            noteSpan = ((noteCount > 0) ? (lastNote.Time - firstNote.Time) : 0f);
        }
        else if (_basePlayer.notes != null)
        {
            _basePlayer.notes.Clear();
        }
        else
        {
            _basePlayer.notes = new List<Note>();
        }
        _basePlayer.ResetNotes();
        _basePlayer.beatlines.Reset();
        _basePlayer.ConfigurePlayerSettings();
        if (showSections)
        {
            List<SongSection> sections = null;
            if (startSection >= 0)
            {
                sections = new List<SongSection>();
                // Lists sectionCount + 1 sections, which needs that many sections to exist from
                // startSection.
                for (int i = 0; i < sectionCount + 1; i++)
                {
                    sections.Add(Chart.Sections[i + startSection]);
                }
            }
            practiceUI.BeginPractice(sections, noteCount, noteSpan);
        }
        else
        {
            practiceUI.BeginPractice(noteCount, noteSpan);
        }
        practiceUI.ResetHitDisplay();
        practiceOverlay.SetActive(false);
        BassAudioManager.instance.SeekTo(seekTime * SettingsController.SongSpeedSetting.GetFloatPercent);
        startSongRoutine = StartCoroutine(ResumeRoutine());
        ResetAllPlayers();
        GlobalVariables.instance.ApplyFPSCap(false);
        sessionStartTick = startTick;
        sessionEndTick = endTick;
    }

    public void PauseForSeek()
    {
        if (sectionRoutine != null)
        {
            StopCoroutine(sectionRoutine);
        }
        BassAudioManager.instance.PauseSong();
    }

    private void ResetAllPlayers()
    {
        foreach (BasePlayer basePlayer in players)
        {
            if (!(basePlayer == null))
            {
                basePlayer.playbackActive = false;
            }
        }
    }

    /// <summary>
    /// One frame's tick advance as a fraction of a measure, 0 when the frame is not running.
    /// Example: 96 ticks in a 768-tick measure give 0.125.
    /// </summary>
    public float GetTickProgress()
    {
        if (!isSongRunning)
        {
            return 0f;
        }
        return (float)(int)(currentTicks - lastTicks) / measureTicks;
    }

    /// <summary>
    /// HUD position for the active player count. For one player following a moved highway, x grows
    /// with the highway setting; e.g. -2 gives (-1 + 0.2 * 3) * 4.25 = -1.7 and 3 gives (-2.7 +
    /// 0.6) * 4.25 = -8.925. Other single-player cases use the HUD layout setting.
    /// </summary>
    public Vector3 GetHudPosition()
    {
        switch (activePlayerCount)
        {
            case 1:
                if (!SettingsController.HighwayPosition.IsPresetValue && SettingsController.HudLayout.FollowHighway)
                {
                    int highwayPosition = SettingsController.HighwayPosition.CurrentValue;
                    float x = 0.2f;
                    if (highwayPosition < 0)
                    {
                        x = (-1f + x * (highwayPosition + 5)) * 4.25f;
                        return new Vector3(x, -1.38f, 0f);
                    }
                    x = (-2.7f + x * highwayPosition) * 4.25f;
                    return new Vector3(x, -1.38f, 0f);
                }
                break;
            case 2:
                return new Vector3(-6f, 2f, 0f);
            case 3:
                return new Vector3(0.9f, 3f, 0f);
            case 4:
                return new Vector3(0.9f, 3f, 0f);
        }
        return SettingsController.HudLayout.Position;
    }

    /// <summary>
    /// Only one section loop runs at a time: the old one is stopped before the new one starts.
    /// </summary>
    public void RestartSectionRoutine(int startSection)
    {
        if (sectionRoutine != null)
        {
            StopCoroutine(sectionRoutine);
        }
        sectionRoutine = StartCoroutine(SectionPlaybackRoutine(startSection));
    }

    /// <summary>
    /// Seeks audio back to the paused position and resumes; the clock is left as it was.
    /// </summary>
    private void ResumeAtPausedPosition()
    {
        BassAudioManager.instance.SeekTo((float)pausedPosition);
        startSongRoutine = StartCoroutine(ResumeRoutine());
    }

    /// <summary>
    /// Advances the gameplay clock each frame and handles song end, pause input, section tracking
    /// and practice speed keys. Nothing runs before gameStarted, and offline nothing past the
    /// per-frame resets runs while paused.
    /// </summary>
    private void Update()
    {
        if (!gameStarted)
        {
            return;
        }
        if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
        {
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            UpdateCameraAspect(Screen.width, Screen.height);
        }
        // These resets run before the pause check, so paused frames report no movement and no
        // running song.
        frameDelta = 0f;
        lastTicks = currentTicks;
        isSongRunning = false;
        if (isPaused && !CHNetManager.instance.IsConnected)
        {
            return;
        }
        // Above 200 fps the Tracker's frame budget grows by 200/fps each frame; e.g. 400 fps adds
        // 0.5, and 200 fps or less adds nothing.
        float fps = Mathf.Round(1f / Time.unscaledDeltaTime);
        if (200f / fps < 1f)
        {
            Tracker.frameBudget += 200f / fps;
        }
        Tracker.Tick();
        timelineState.Update();
        songTime = timelineState.PreviewTime;
        displayTime = timelineState.OutputTime;
        noteAnimator.UpdateAnimations();
        UpdateMeasureLength();
        // The beat map advances to songTime before ticks are computed from it.
        ChartTimeline.AdvanceTo(songTime);
        frameDelta = (float)(songTime - lastSongTime);
        lastSongTime = songTime;
        currentTicks = Chart.GetTickAtSeconds((float)songTime, true);
        if (songTime > maxReachedTime)
        {
            isSongRunning = true;
            maxReachedTime = songTime;
        }
        // Practice loops back to its range start; a normal run ends once, and not during a scene
        // fade.
        if (songTime >= songEndTime)
        {
            if (GlobalVariables.instance.isPracticeEnabled)
            {
                RestartPractice();
            }
            else if (!FadeBehaviour.Instance.isFading)
            {
                GlobalVariables.instance.hasPausedSongAtEnd = false;
                EndSong();
            }
        }
        // Rewired action 16 on the menu player toggles pause.
        if (globals.menuPlayer != null && globals.menuPlayer.rewiredPlayer.GetButtonDown(16))
        {
            PauseSong(globals.menuPlayer);
        }
        UpdateCurrentSection();
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            foreach (CHPlayer chPlayer in GlobalVariables.instance.CHPlayerList)
            {
                if (!chPlayer.isPlaying)
                {
                    continue;
                }
                if (chPlayer.rewiredPlayer.GetButtonDown(6))
                {
                    RestartPractice();
                }
                // At any song speed other than 100, this return leaves Update, so speed keys work
                // only at 100%.
                if (SettingsController.SongSpeedSetting.CurrentValue != 100)
                {
                    return;
                }
                if (chPlayer.rewiredPlayer.GetButtonDown(31))
                {
                    // Limits: raising stops once speedOffset reaches 4900 and lowering once it
                    // reaches -90, so the UI reads between 10 and 5000. Example: two raises from
                    // 100% give 1.10 and shows 110.
                    if (speedOffset >= 4900f)
                    {
                        return;
                    }
                    practiceSpeed += 0.05f;
                    speedOffset += 5f;
                    timelineState.PlaybackSpeed = practiceSpeed;
                    ApplyPracticeSpeed();
                    practiceUI.SetSpeed(100 + (int)speedOffset);
                }
                else if (chPlayer.rewiredPlayer.GetButtonDown(32))
                {
                    if (speedOffset <= -90f)
                    {
                        return;
                    }
                    practiceSpeed -= 0.05f;
                    speedOffset -= 5f;
                    timelineState.PlaybackSpeed = practiceSpeed;
                    ApplyPracticeSpeed();
                    practiceUI.SetSpeed(100 + (int)speedOffset);
                }
            }
        }
    }

    /// <summary>
    /// Loads everything needed before play and sets engineSetupCompleted at the end, or
    /// engineFailedLoading on a metadata error, zero song length or missing chart; Start waits on
    /// those two flags.
    /// </summary>
    private IEnumerator LoadSongRoutine()
    {
        if (Chart != null)
        {
            yield break;
        }
        SongEntry song = GlobalVariables.instance.trackMetaData;
        Debug.Log("Loading Song: " + song.Artist.Text + " - " + song.Name.Text);
        bool loadedLocally = false;
        GlobalVariables.instance.hasPausedSongAtEnd = false;
        bool allowSpeedChange = !SettingsController.SongSpeedSetting.IsPresetValue || GlobalVariables.instance.isPracticeEnabled;
        // In practice only the song stream is loaded; a normal run also loads the crowd stream.
        BassAudioManager.instance.LoadSong(song, allowSpeedChange, GlobalVariables.instance.isPracticeEnabled ? Chart.Instrument2.Song : (Chart.Instrument2.Song | Chart.Instrument2.Crowd), Chart.Instrument2.None);
        // Offline or an online host reads the ini and computes the song length from audio, then
        // shares it with the lobby; a client that is not ready takes both from the received
        // settings.
        if (!CHNetManager.instance.IsConnected || CHNetManager.instance.IsReady)
        {
            bool metadataFailed = false;
            try
            {
                GlobalVariables.instance.chartSettings.LoadFromIni(song);
            }
            catch (Exception ex)
            {
                engineFailedLoading = true;
                Debug.LogError("Error reading metadata: " + ex.StackTrace);
                metadataFailed = true;
            }
            if (metadataFailed)
            {
                yield break;
            }
            // Length in clock seconds; e.g. a 180 s stream at 1.5 speed gives 120 s.
            songEndTime = BassAudioManager.instance.maxStreamLength / SettingsController.SongSpeedSetting.GetFloatPercent;
            globals.chartSettings.SongEndTime = songEndTime;
            loadedLocally = true;
            if (CHNetManager.instance.IsConnected)
            {
                OnlineLobby.Instance.SendChartSettings(globals.chartSettings);
            }
        }
        else
        {
            songEndTime = GlobalVariables.instance.chartSettings.SongEndTime;
            chartOffset = GlobalVariables.instance.chartSettings.Delay;
        }
        if (songEndTime == 0d)
        {
            Debug.LogError(string.Format("Song length is 0! Is responsible for brokenness: {0}", loadedLocally));
            engineFailedLoading = true;
            yield break;
        }
        // One extra second lets play continue briefly past the audio.
        songEndTime += 1d;
        Chart = song.LoadChart();
        if (Chart == null)
        {
            engineFailedLoading = true;
            yield break;
        }
        if (GlobalVariables.instance.chartSettings.EndEvents && Chart.EndEvent != null)
        {
            // With end events on, the run ends one second after the chart's end event when that
            // comes first.
            songEndTime = Math.Min(Chart.GetTimeAtTick(Chart.EndEvent.Tick) + 1d, songEndTime);
        }
        chartOffset = ComputeChartOffset();
        // The clock starts at -1 s with all offsets applied, so songTime and maxReachedTime begin
        // before the chart's zero.
        timelineState.ElapsedTime = -1d;
        timelineState.LatencyOffset = chartOffset;
        timelineState.LeadTime = syncOffset;
        timelineState.CalibrationOffset = inputOffset;
        timelineState.SampleRate = SettingsController.SongSpeedSetting.GetFloatPercent;
        maxReachedTime = songTime = timelineState.PreviewTime;
        displayTime = timelineState.OutputTime;
        lyricDisplay.Initialize(this);
        quickPauseCount = 0;
        pausedPosition = 0d;
        scoreManager = GetComponent<ScoreManager>();
        musicVideo.SetupVideo();
        // Players are only spawned once a loading video reports ready.
        if (musicVideo.isLoading)
        {
            while (!musicVideo.videoReady)
            {
                yield return null;
            }
        }
        SpawnPlayers();
        if (GlobalVariables.instance.HasBotPlayers())
        {
            GlobalVariables.instance.scoreDisableReason = ScoreDisableReason.Bot;
        }
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            // Practice keeps a full track built without modifiers alongside the range tracks built
            // per start.
            _basePlayer.fullTrack = ChartProcessor.BuildPlayerTrack(_basePlayer, Chart, false);
        }
        engineSetupCompleted = true;
    }

    /// <summary>
    /// Turns off input and strumming for spawned, enabled local players, mirroring EnableInput.
    /// </summary>
    public void DisableInput()
    {
        foreach (BasePlayer basePlayer in players)
        {
            if (!(basePlayer == null) && basePlayer.enabled && basePlayer.playerStuff.playerProfile != null && !basePlayer.playerStuff.playerProfile.isRemotePlayer)
            {
                basePlayer.inputEnabled = false;
                basePlayer.canStrum = false;
            }
        }
    }

    /// <summary>
    /// Skips non-positive time; otherwise derives measure length from the time signature at
    /// currentTicks. Example at resolution 192: 4/4 gives 192 * 4 / 4 * 4 = 768 ticks, 6/8 gives
    /// 576.
    /// </summary>
    private void UpdateMeasureLength()
    {
        if (songTime <= 0d)
        {
            return;
        }
        RhythmEvent timeSignature = Chart.GetTimeSignatureAt(currentTicks);
        measureTicks = (int)(Chart.ResolutionInt * 4f / timeSignature.Denominator * timeSignature.Numerator);
    }
}
