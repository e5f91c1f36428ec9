/*
 * Runs the in-game pause menu. It picks which option labels to show from the session type
 * (practice, setlist, local multiplayer, or online host or client), sends the chosen label to an
 * action, and edits the A/B loop points used in practice. Choices are matched against literal
 * label strings, so an option does nothing unless the inspector-configured label arrays spell it
 * exactly as the code does. Choices that end or reload the song go through the confirmation menu,
 * which calls back into RestartSong, ReturnToSongSelect, QuitToMainMenu, StartPractice,
 * StopPractice, SkipSong or the lobby's SendReady. The seek methods and the set-position options
 * record their edits in positionsChanged, aPositionAdjusted and bPositionAdjusted, which Resume
 * and the set-position options later read.
 */
using System;
using System.Collections.Generic;
using StrikeCore;
using TMPro;
using UnityEngine;

public class PauseMenu : BaseMenu
{
    public GameManager Game;

    public InGameSettingsMenu InGameSettings;

    public SongSettingsMenu SongSettings;

    [SerializeField]
    private ConfirmationMenu confirmMenu;

    [SerializeField]
    private SongDetails songDetails;

    [SerializeField]
    private string[] practiceMenuStrings;

    [SerializeField]
    private string[] setlistStrings;

    [SerializeField]
    private string[] quickplayMultiplayer;

    [SerializeField]
    private string[] hostStrings;

    [SerializeField]
    private string[] clientStrings;

    [SerializeField]
    private TextMeshProUGUI APosText;

    [SerializeField]
    private TextMeshProUGUI BPosText;

    [SerializeField]
    private TextMeshProUGUI pausedText;

    [SerializeField]
    private TextMeshProUGUI scoreWarning;

    [SerializeField]
    private TextMeshProUGUI currentSectionName;

    [SerializeField]
    private TextMeshProUGUI currentSectionTitle;

    [SerializeField]
    private PracticeUI practiceUI;

    [SerializeField]
    private GameObject additionalMenuAssets;

    [SerializeField]
    private CanvasFader fader;

    [SerializeField]
    private CanvasFader persistantElementsFader;

    [SerializeField]
    private GameObject[] seekNavIconObjs;

    [HideInInspector]
    public bool SettingsChanged;

    /// <summary>
    /// Starts at -1 so the first real section index differs from it and UpdateSectionName writes
    /// the name.
    /// </summary>
    private int lastSectionIndex = -1;

    /// <summary>
    /// Counts Update calls since OnEnable reset it to 0. Calls made while it is 0 or 1 return
    /// early, so menu input is first handled on the third frame.
    /// </summary>
    private int frameCount;

    /// <summary>
    /// Set by any A/B edit. Resume then restarts the practice section instead of simply unpausing.
    /// </summary>
    private bool positionsChanged;

    /// <summary>
    /// True once A has been moved by seeking. While it is set, choosing Set A Position no longer
    /// overwrites A with the current playback time.
    /// </summary>
    private bool aPositionAdjusted;

    private bool bPositionAdjusted;

    protected override void Update()
    {
        UpdateSectionName();
        // The section name is refreshed even while input is blocked. Input is blocked while the
        // confirmation dialog is open or during the first two frames.
        if (confirmMenu.isOpen || frameCount++ < 2)
        {
            return;
        }

        base.Update();
    }

    /// <summary>
    /// Restarts practice from the current A/B ticks and lets play run. It clears all edit flags so
    /// the next Resume does not restart again.
    /// </summary>
    private void RestartSection()
    {
        Game.EnableInput();
        Game.RestartPractice();
        HidePauseMenu();
        Time.timeScale = 1f;
        positionsChanged = false;
        bPositionAdjusted = false;
        aPositionAdjusted = false;
    }

    private void UpdatePositionText()
    {
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            // The colons are escaped because TimeSpan custom formats need it. For example, 75.5
            // seconds prints as "00:01:15", since the fraction is dropped.
            APosText.text = "A: " + TimeSpan.FromSeconds(Game.Chart.GetTimeAtTick(Game.sessionStartTick)).ToString("hh\\:mm\\:ss");
            BPosText.text = "B: " + TimeSpan.FromSeconds(Game.Chart.GetTimeAtTick(Game.sessionEndTick)).ToString("hh\\:mm\\:ss");
        }
    }

    /// <summary>
    /// Runs each time the menu is shown, after Awake, so the online label choice here replaces
    /// whatever Awake picked.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        pausedText.text = Localization.Instance.TranslateText("PAUSED");
        frameCount = 0;
        if (CHNetManager.instance.IsConnected)
        {
            // Connected sessions use hostStrings when IsReady is true and clientStrings otherwise.
            // UpdateTextComponents then redraws the items with the new labels.
            if (CHNetManager.instance.IsReady)
            {
                base.menuStrings = hostStrings;
            }
            else
            {
                base.menuStrings = clientStrings;
            }

            UpdateTextComponents();
        }

        if (GlobalVariables.instance.isPracticeEnabled)
        {
            scoreWarning.text = "";
        }
        else
        {
            switch (GlobalVariables.instance.scoreDisableReason)
            {
                case ScoreDisableReason.Modifier:
                    scoreWarning.text = Localization.Instance.TranslateText("ScoreDisabledModifier");
                    break;
                case ScoreDisableReason.Pause:
                    scoreWarning.text = Localization.Instance.TranslateText("ScoreDisabledPause");
                    break;
                case ScoreDisableReason.Bot:
                    scoreWarning.text = Localization.Instance.TranslateText("botnosave");
                    break;
                case ScoreDisableReason.None:
                    // The warning appears only when quickPauseCount is exactly 3; any other count
                    // clears it.
                    if (Game.quickPauseCount == 3)
                    {
                        scoreWarning.text = Localization.Instance.TranslateText("ScorePauseWarning");
                    }
                    else
                    {
                        scoreWarning.text = "";
                    }

                    break;
            }
        }

        UpdatePositionText();
    }

    /// <summary>
    /// Moves playback to a tick. It resets the player's notes and rebuilds the note list from the
    /// full track when the counts differ, so a seek backward brings back notes already consumed.
    /// displayTime is set last.
    /// </summary>
    private void SeekToTick(uint tick)
    {
        songDetails.Show();
        // Each call flips the persistent elements: hidden ones fade in with time running, visible
        // ones fade out.
        if (!persistantElementsFader.isVisible)
        {
            Time.timeScale = 1f;
            persistantElementsFader.FadeIn();
        }
        else
        {
            persistantElementsFader.FadeOut();
        }

        Game._basePlayer.ResetNotes();
        if (Game._basePlayer.notes.Count != Game._basePlayer.fullTrack.Notes.Count)
        {
            Game._basePlayer.notes = new List<Note>(Game._basePlayer.fullTrack.Notes);
        }

        Game.displayTime = Game.Chart.GetTimeAtTick(tick);
    }

    /// <summary>
    /// Same body as Update and shares the frameCount counter with it.
    /// </summary>
    protected override void UpdateAfterTwoFrames()
    {
        UpdateSectionName();
        if (confirmMenu.isOpen || frameCount++ < 2)
        {
            return;
        }

        base.Update();
    }

    /// <summary>
    /// Switches to the host labels and selects the first item.
    /// </summary>
    public override void SetHostMenu()
    {
        base.menuStrings = hostStrings;
        UpdateTextComponents();
        SetSelection(0, true);
    }

    /// <summary>
    /// Fades out with a duration of 0, so the menu disappears at once.
    /// </summary>
    public void HidePauseMenu()
    {
        songDetails.Hide();
        fader.FadeOut(0f);
        SetHidden(true);
    }

    /// <summary>
    /// A quarter second of chart time, scaled by song speed. If GetFloatPercent returns 0.5, each
    /// step is 0.5 seconds; at 1 it is 0.25.
    /// </summary>
    private float SeekStep => 0.25f / SettingsController.SongSpeedSetting.GetFloatPercent;

    /// <summary>
    /// Reloads the gameplay scene with practice turned on.
    /// </summary>
    private void StartPractice()
    {
        GlobalVariables.instance.isPracticeEnabled = true;
        FadeBehaviour.Instance.LoadScene("Gameplay");
    }

    protected override void ApplySeekNavigation(bool refresh = true)
    {
        base.ApplySeekNavigation(refresh);
        string selectedText = lastSelectedText;
        // The seek icons are shown only while an A/B option is highlighted. Any other item freezes
        // time, except in a connected online session.
        if (selectedText == "Set A Position" || selectedText == "Set B Position")
        {
            SetSeekNavIconsActive(true);
        }
        else
        {
            if (!CHNetManager.instance.IsConnected)
            {
                Time.timeScale = 0f;
            }

            SetSeekNavIconsActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless Set A Position or Set B Position is highlighted.
    /// </summary>
    public override void SeekBackward()
    {
        string selectedText = lastSelectedText;
        if (!(selectedText == "Set A Position"))
        {
            if (!(selectedText == "Set B Position"))
            {
                return;
            }

            // Moves B back one step, clamped to the song end, then converts it to a tick. Example:
            // with A at tick 1920 and B at 2400, if the new B lands at 1800 it is not after A, so
            // B stays at 2400.
            float endTime = Game.Chart.GetTimeAtTick(Game.sessionEndTick) - SeekStep;
            float songEndTime = (float)GlobalVariables.instance.chartSettings.SongEndTime;
            if (endTime > songEndTime)
            {
                endTime = songEndTime;
            }

            uint endTick = Game.Chart.GetTickAtSeconds(endTime, true);
            if (endTick <= Game.sessionStartTick)
            {
                endTick = Game.sessionEndTick;
            }

            if (endTick < Game.sessionStartTick)
            {
                endTick = Game.sessionStartTick;
            }

            // The session and practice end ticks get the same value so they stay in step.
            Game.sessionEndTick = Game.practiceEndTick = endTick;
            SeekToTick(endTick);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            bPositionAdjusted = true;
        }
        else
        {
            // Moves A back one step, clamped at 0 seconds. If the new tick is at or past B, the
            // old A is kept. While B is 0, as after Clear A/B, every tick meets that test, so A
            // does not move.
            float startTime = Game.Chart.GetTimeAtTick(Game.sessionStartTick) - SeekStep;
            if (startTime < 0f)
            {
                startTime = 0f;
            }

            uint startTick = Game.Chart.GetTickAtSeconds(startTime, true);
            if (startTick >= Game.sessionEndTick)
            {
                startTick = Game.sessionStartTick;
            }

            Game.sessionStartTick = Game.practiceStartTick = startTick;
            SeekToTick(startTick);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            aPositionAdjusted = true;
        }
    }

    /// <summary>
    /// Picks the base label set before OnEnable runs. In practice it shows the A/B readouts and
    /// hides the section name; otherwise it does the reverse.
    /// </summary>
    private void Awake()
    {
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            base.menuStrings = practiceMenuStrings;
            APosText.text = "A: 00:00:00";
            BPosText.text = "B: 00:00:00";
            if (GlobalVariables.instance.gameMode == GameMode.Versus)
            {
                // menuStrings refers to the same array as practiceMenuStrings, so this write also
                // changes that array. HandleMenuSelection treats "Versus" the same as "Quickplay".
                base.menuStrings[6] = "Versus";
            }

            currentSectionTitle.gameObject.SetActive(false);
            currentSectionName.gameObject.SetActive(false);
        }
        else
        {
            currentSectionTitle.text = Localization.Instance.TranslateText("Current Section:");
            if (GlobalVariables.instance.isSetlistActive)
            {
                base.menuStrings = setlistStrings;
            }
            else if (GlobalVariables.instance.playerCount > 1)
            {
                base.menuStrings = quickplayMultiplayer;
            }

            APosText.gameObject.SetActive(false);
            BPosText.gameObject.SetActive(false);
        }

        // Background slots past the number of labels are switched off.
        for (int i = menuStrings.Length; i < backgroundObjects.Length; i++)
        {
            backgroundObjects[i].enabled = false;
        }
    }

    private void SetSeekNavIconsActive(bool active)
    {
        foreach (GameObject icon in seekNavIconObjs)
        {
            icon.SetActive(active);
        }
    }

    /// <summary>
    /// In a session where IsReady is true, this only sends a lobby ping. Otherwise it moves to the
    /// next setlist song. Example: with 3 songs, index 2 becomes 3, which equals the count, so play
    /// returns to song select.
    /// </summary>
    private void SkipSong()
    {
        if (CHNetManager.instance.IsReady)
        {
            OnlineLobby.Instance.SendPing();
            return;
        }

        GlobalVariables.instance.setlistIndex++;
        if (GlobalVariables.instance.setlistIndex == SongLibrary.SongBuffer.Count)
        {
            ReturnToSongSelect();
            return;
        }

        GlobalVariables.instance.trackMetaData = SongLibrary.SongBuffer[GlobalVariables.instance.setlistIndex];
        RestartSong();
    }

    /// <summary>
    /// Shows the menu at once with the persistent elements visible. The seek icons start hidden
    /// until an A/B option is highlighted.
    /// </summary>
    public void ShowPauseMenu()
    {
        songDetails.Show();
        persistantElementsFader.SetVisible(true);
        fader.FadeIn(0f);
        SetHidden(false);
        SetSeekNavIconsActive(false);
    }

    private void UpdateSectionName()
    {
        // -1 means no section has been reached yet, so the label is left as it is.
        if (Game.currentSectionIndex == -1)
        {
            return;
        }

        if (Game.currentSectionIndex != lastSectionIndex)
        {
            currentSectionName.text = Game.Chart.Sections[Game.currentSectionIndex].Name;
            lastSectionIndex = Game.currentSectionIndex;
        }
    }

    /// <summary>
    /// Moves A or B forward one step by the same rules as SeekBackward.
    /// </summary>
    public override void SeekForward()
    {
        string selectedText = lastSelectedText;
        if (!(selectedText == "Set A Position"))
        {
            if (!(selectedText == "Set B Position"))
            {
                return;
            }

            float endTime = Game.Chart.GetTimeAtTick(Game.sessionEndTick) + SeekStep;
            float songEndTime = (float)GlobalVariables.instance.chartSettings.SongEndTime;
            if (endTime > songEndTime)
            {
                endTime = songEndTime;
            }

            uint endTick = Game.Chart.GetTickAtSeconds(endTime, true);
            if (endTick <= Game.sessionStartTick)
            {
                endTick = Game.sessionEndTick;
            }

            if (endTick < Game.sessionStartTick)
            {
                endTick = Game.sessionStartTick;
            }

            Game.sessionEndTick = Game.practiceEndTick = endTick;
            SeekToTick(endTick);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            bPositionAdjusted = true;
        }
        else
        {
            // A needs no lower clamp when moving forward. A tick at or past B is rejected, so A
            // stays before B.
            float startTime = Game.Chart.GetTimeAtTick(Game.sessionStartTick) + SeekStep;
            uint startTick = Game.Chart.GetTickAtSeconds(startTime, true);
            if (startTick >= Game.sessionEndTick)
            {
                startTick = Game.sessionStartTick;
            }

            Game.sessionStartTick = Game.practiceStartTick = startTick;
            SeekToTick(startTick);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            aPositionAdjusted = true;
        }
    }

    /// <summary>
    /// Turns on exactly the first menuItemCount background objects and turns off the rest.
    /// </summary>
    protected override void ApplyBackgroundState()
    {
        base.ApplyBackgroundState();
        for (int i = 0; i < backgroundObjects.Length; i++)
        {
            backgroundObjects[i].enabled = i < menuItemCount;
        }
    }

    private void RestartSong()
    {
        // Leaves gameplay first. In a session where IsReady is true, a forced-retry command goes
        // through the lobby instead of this client loading the scene itself.
        Game.QuitToMenu(true);
        if (CHNetManager.instance.IsReady)
        {
            OnlineLobby.Instance.SetReadyState(GameCommand.Host_Forced_Retry);
        }
        else
        {
            FadeBehaviour.Instance.LoadScene("Gameplay");
        }
    }

    private void Resume()
    {
        // When offline settings have changed, unpausing is not allowed. Both dialog buttons leave
        // the current play, by restarting or by returning to song select.
        if (SettingsChanged && !CHNetManager.instance.IsConnected)
        {
            confirmMenu.Show("You must restart, settings were changed", "Restart", "Quit", RestartSong, ReturnToSongSelect);
            return;
        }

        bPositionAdjusted = false;
        aPositionAdjusted = false;
        Time.timeScale = 1f;
        persistantElementsFader.SetVisible(true);
        // Selection is reset and put back on Resume, so the next pause opens on that item.
        ResetSelection();
        SetSelection("Resume");
        // A pending seek or an A/B edit restarts the section so the new loop points take effect.
        // Otherwise the menu hides and Game.PauseSong(null) is called.
        if (Game.seekEnabled)
        {
            RestartSection();
            Game.seekEnabled = false;
        }
        else if (positionsChanged)
        {
            RestartSection();
        }
        else
        {
            HidePauseMenu();
            Game.PauseSong(null);
        }
    }

    /// <summary>
    /// Does the same icon and time-scale handling as ApplySeekNavigation, for the alternate
    /// navigation path.
    /// </summary>
    protected override void ApplySeekNavigationAlt(bool refresh = true)
    {
        base.ApplySeekNavigationAlt(refresh);
        string selectedText = lastSelectedText;
        if (selectedText == "Set A Position" || selectedText == "Set B Position")
        {
            SetSeekNavIconsActive(true);
            return;
        }

        if (!CHNetManager.instance.IsConnected)
        {
            Time.timeScale = 0f;
        }

        SetSeekNavIconsActive(false);
    }

    public override void OnResumeSelected()
    {
        Resume();
    }

    /// <summary>
    /// Routes the highlighted label to its action. A label not listed here does nothing.
    /// </summary>
    public override void HandleMenuSelection()
    {
        string selectedText = lastSelectedText;
        if (!(selectedText == "New Song"))
        {
            if (!(selectedText == "Quit"))
            {
                if (!(selectedText == "Restart"))
                {
                    if (!(selectedText == "Practice"))
                    {
                        if (!(selectedText == "Quickplay") && !(selectedText == "Versus"))
                        {
                            if (!(selectedText == "Resume"))
                            {
                                if (!(selectedText == "Options"))
                                {
                                    if (!(selectedText == "Song Settings"))
                                    {
                                        if (!(selectedText == "Set A Position"))
                                        {
                                            if (!(selectedText == "Set B Position"))
                                            {
                                                if (!(selectedText == "Clear A/B"))
                                                {
                                                    if (!(selectedText == "New Section"))
                                                    {
                                                        if (!(selectedText == "Restart Section"))
                                                        {
                                                            if (!(selectedText == "Skip Song"))
                                                            {
                                                                if (!(selectedText == "End Setlist"))
                                                                {
                                                                    return;
                                                                }

                                                                // Confirming calls the lobby's SendReady; declining
                                                                // does nothing.
                                                                confirmMenu.Show("Are you sure you want to end the current setlist?", "Yes", "No", OnlineLobby.Instance.SendReady, null);
                                                            }
                                                            else
                                                            {
                                                                confirmMenu.Show("Are you sure you want to skip this song?", "Yes", "No", SkipSong, null);
                                                            }
                                                        }
                                                        else if (SettingsChanged)
                                                        {
                                                            // Changed settings force a full restart instead of a
                                                            // section restart.
                                                            confirmMenu.Show("You must restart, settings were changed", "Restart", "Quit", RestartSong, null);
                                                        }
                                                        else
                                                        {
                                                            RestartSection();
                                                        }
                                                    }
                                                    else if (SettingsChanged)
                                                    {
                                                        confirmMenu.Show("You must restart, settings were changed", "Restart", "Quit", RestartSong, null);
                                                    }
                                                    else
                                                    {
                                                        // Turns on the practice overlay and resumes time
                                                        // without restarting.
                                                        Game.practiceOverlay.SetActive(true);
                                                        HidePauseMenu();
                                                        Time.timeScale = 1f;
                                                    }
                                                }
                                                else if (Game.practiceStartTick > 0 || Game.practiceEndTick > 0)
                                                {
                                                    Game.practiceEndTick = (Game.practiceStartTick = 0u);
                                                    Game.sessionEndTick = (Game.sessionStartTick = 0u);
                                                    UpdatePositionText();
                                                    practiceUI.ResetBestHit();
                                                    positionsChanged = true;
                                                    bPositionAdjusted = false;
                                                    aPositionAdjusted = false;
                                                    RestartSection();
                                                }
                                            }
                                            else
                                            {
                                                // B is taken from the current playback time. It is
                                                // ignored if it is not after A, or if B was already
                                                // placed by seeking, so the seeked value wins.
                                                uint endTick = Game.Chart.GetTickAtSeconds((float)Game.displayTime, true);
                                                if (endTick <= Game.sessionStartTick || bPositionAdjusted)
                                                {
                                                    return;
                                                }

                                                Game.practiceEndTick = (Game.sessionEndTick = endTick);
                                                UpdatePositionText();
                                                practiceUI.ResetBestHit();
                                                positionsChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            // The seek icons show even when A cannot be
                                            // overwritten, so A can still be nudged by seeking.
                                            SetSeekNavIconsActive(true);
                                            if (aPositionAdjusted)
                                            {
                                                return;
                                            }

                                            Game.sessionStartTick = (Game.practiceStartTick = Game.Chart.GetTickAtSeconds((float)Game.displayTime, true));
                                            UpdatePositionText();
                                            practiceUI.ResetBestHit();
                                            positionsChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        // This menu is turned off while the song settings sub-menu
                                        // is active.
                                        gameObject.SetActive(false);
                                        SongSettings.gameObject.SetActive(true);
                                    }
                                }
                                else
                                {
                                    // This menu is turned off while the in-game settings sub-menu
                                    // is active.
                                    gameObject.SetActive(false);
                                    InGameSettings.gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                Resume();
                            }
                        }
                        else
                        {
                            confirmMenu.Show("Are you sure you want to stop practicing?", "Yes", "No", StopPractice);
                        }
                    }
                    else
                    {
                        confirmMenu.Show("Are you sure you want to practice?", "Yes", "No", StartPractice);
                    }
                }
                else
                {
                    confirmMenu.Show("Are you sure you want to restart?", "Yes", "No", RestartSong);
                }
            }
            else
            {
                confirmMenu.Show("Are you sure you want to quit?", "Yes", "No", QuitToMainMenu);
            }
        }
        else
        {
            confirmMenu.Show("Are you sure you want to quit?", "Yes", "No", ReturnToSongSelect);
        }
    }

    /// <summary>
    /// Online sessions hand off to the lobby and return early. The saved song speed and the flags
    /// below are restored only offline.
    /// </summary>
    private void QuitToMainMenu()
    {
        GlobalVariables.instance.SetMenuState(true);
        Game.QuitToMenu(false);
        if (CHNetManager.instance.IsConnected)
        {
            OnlineLobby.Instance.ResetToMainMenu();
            return;
        }

        ((NumericGameSetting<int>)SettingsController.SongSpeedSetting).CurrentValue = GlobalVariables.instance.savedSongSpeed;
        GlobalVariables.instance.ʶʼʳʻʲʶʺʻʺʼʽ = false;
        GlobalVariables.instance.isReturningToMenu = false;
        GlobalVariables.instance.isSetlistActive = false;
        GlobalVariables.instance.ApplyFPSCap(true);
        BassAudioManager.instance.Unload();
        FadeBehaviour.Instance.LoadScene("Main Menu");
    }

    /// <summary>
    /// Restores the saved song speed and returns to the main menu scene marked as returning to song
    /// select. Practice stays on unless returnWithoutPractice is set.
    /// </summary>
    private void ReturnToSongSelect()
    {
        ((NumericGameSetting<int>)SettingsController.SongSpeedSetting).CurrentValue = GlobalVariables.instance.savedSongSpeed;
        GlobalVariables.instance.isReturningToMenu = true;
        GlobalVariables.instance.ApplyFPSCap(true);
        GlobalVariables.instance.isPracticeEnabled = !GlobalVariables.instance.returnWithoutPractice;
        GlobalVariables.instance.isSetlistActive = false;
        BassAudioManager.instance.Unload();
        FadeBehaviour.Instance.LoadScene("Main Menu");
    }

    /// <summary>
    /// Reloads the gameplay scene with practice turned off.
    /// </summary>
    private void StopPractice()
    {
        GlobalVariables.instance.isPracticeEnabled = false;
        FadeBehaviour.Instance.LoadScene("Gameplay");
    }
}
