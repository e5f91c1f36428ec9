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

    private int lastSectionIndex = -1;

    private int frameCount;

    private bool positionsChanged;

    private bool aPositionAdjusted;

    private bool bPositionAdjusted;

    protected override void Update()
    {
        UpdateSectionName();
        if (confirmMenu.ʿˁʲˁʴʸʿˁˁʹʸ || frameCount++ < 2)
        {
            return;
        }

        base.Update();
    }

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
            APosText.text = "A: " + TimeSpan.FromSeconds(Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionStartTick)).ToString("hh\\:mm\\:ss");
            BPosText.text = "B: " + TimeSpan.FromSeconds(Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionEndTick)).ToString("hh\\:mm\\:ss");
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        pausedText.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("PAUSED");
        frameCount = 0;
        if (CHNetManager.instance.IsConnected)
        {
            if (CHNetManager.instance.IsReady)
            {
                base.menuStrings = hostStrings;
            }
            else
            {
                base.menuStrings = clientStrings;
            }

            ʺʽʳʼʸʻʸʺʵˀˀ();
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
                    scoreWarning.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("ScoreDisabledModifier");
                    break;
                case ScoreDisableReason.Pause:
                    scoreWarning.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("ScoreDisabledPause");
                    break;
                case ScoreDisableReason.Bot:
                    scoreWarning.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("botnosave");
                    break;
                case ScoreDisableReason.None:
                    if (Game.quickPauseCount == 3)
                    {
                        scoreWarning.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("ScorePauseWarning");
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

    private void SeekToTick(uint tick)
    {
        songDetails.ʴʴʻʲʸʹˁˁʻʺʷ();
        if (!persistantElementsFader.ʳʶʷʲʼʾʶʻʻʿʶ)
        {
            Time.timeScale = 1f;
            persistantElementsFader.ʾʿʳʽʸʽʼˁʳʴʲ();
        }
        else
        {
            persistantElementsFader.ʻʼʺʼʼʼʴˀʻʸʺ();
        }

        Game._basePlayer.ResetNotes();
        if (Game._basePlayer.notes.Count != Game._basePlayer.fullTrack.Notes.Count)
        {
            Game._basePlayer.notes = new List<Note>(Game._basePlayer.fullTrack.Notes);
        }

        Game.displayTime = Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(tick);
    }

    protected override void UpdateAfterTwoFrames()
    {
        UpdateSectionName();
        if (confirmMenu.ʿˁʲˁʴʸʿˁˁʹʸ || frameCount++ < 2)
        {
            return;
        }

        base.Update();
    }

    public override void SetHostMenu()
    {
        base.menuStrings = hostStrings;
        ʺʽʳʼʸʻʸʺʵˀˀ();
        ʵʶʸʼʿʿʼʵˀʻˀ(0, true);
    }

    public void HidePauseMenu()
    {
        songDetails.ʶʸʻˀʹʳʹʾˀʽʾ();
        fader.ʸʾʸʻˁʿʿʴʼʺʼ(0f);
        ʴʹʾʷʾʻʿʼʳʵʸ(true);
    }

    private float SeekStep => 0.25f / SettingsController.SongSpeedSetting.GetFloatPercent;

    private void StartPractice()
    {
        GlobalVariables.instance.isPracticeEnabled = true;
        FadeBehaviour.Instance.LoadScene("Gameplay");
    }

    protected override void ApplySeekNavigation(bool refresh = true)
    {
        base.ApplySeekNavigation(refresh);
        string text = ʲʿʿʾʽʸʾˀʳʳˀ;
        if (text == "Set A Position" || text == "Set B Position")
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

    public override void SeekBackward()
    {
        string text = ʲʿʿʾʽʸʾˀʳʳˀ;
        if (!(text == "Set A Position"))
        {
            if (!(text == "Set B Position"))
            {
                return;
            }

            float num3 = Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionEndTick) - SeekStep;
            float num4 = (float)GlobalVariables.instance.chartSettings.songEndTime;
            if (num3 > num4)
            {
                num3 = num4;
            }

            uint num5 = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ(num3, true);
            if (num5 <= Game.sessionStartTick)
            {
                num5 = Game.sessionEndTick;
            }

            if (num5 < Game.sessionStartTick)
            {
                num5 = Game.sessionStartTick;
            }

            Game.sessionEndTick = Game.practiceEndTick = num5;
            SeekToTick(num5);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            bPositionAdjusted = true;
        }
        else
        {
            float num = Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionStartTick) - SeekStep;
            if (num < 0f)
            {
                num = 0f;
            }

            uint num2 = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ(num, true);
            if (num2 >= Game.sessionEndTick)
            {
                num2 = Game.sessionStartTick;
            }

            Game.sessionStartTick = Game.practiceStartTick = num2;
            SeekToTick(num2);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            aPositionAdjusted = true;
        }
    }

    private void Awake()
    {
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            base.menuStrings = practiceMenuStrings;
            APosText.text = "A: 00:00:00";
            BPosText.text = "B: 00:00:00";
            if (GlobalVariables.instance.gameMode == GameMode.Versus)
            {
                base.menuStrings[6] = "Versus";
            }

            currentSectionTitle.gameObject.SetActive(false);
            currentSectionName.gameObject.SetActive(false);
        }
        else
        {
            currentSectionTitle.text = Localization.ˁʹʷʺʻˁʹʸʻʸʶ.ʳʵʻʾˁʷʲˀˀʻʶ("Current Section:");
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

        for (int i = menuStrings.Length; i < backgroundObjects.Length; i++)
        {
            backgroundObjects[i].enabled = false;
        }
    }

    private void SetSeekNavIconsActive(bool active)
    {
        GameObject[] array = seekNavIconObjs;
        foreach (GameObject val in array)
        {
            val.SetActive(active);
        }
    }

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

    public void ShowPauseMenu()
    {
        songDetails.ʻʵʷʶʻʿʲʲˀʴˀ();
        persistantElementsFader.ʼʷʳʷʲʻʲʹˀʾʷ(true);
        fader.ˀʵʶʿʵʿʸʾʹʺʿ(0f);
        ʴʹʾʷʾʻʿʼʳʵʸ(false);
        SetSeekNavIconsActive(false);
    }

    private void UpdateSectionName()
    {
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

    public override void SeekForward()
    {
        string text = ʲʿʿʾʽʸʾˀʳʳˀ;
        if (!(text == "Set A Position"))
        {
            if (!(text == "Set B Position"))
            {
                return;
            }

            float num3 = Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionEndTick) + SeekStep;
            float num4 = (float)GlobalVariables.instance.chartSettings.songEndTime;
            if (num3 > num4)
            {
                num3 = num4;
            }

            uint num5 = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ(num3, true);
            if (num5 <= Game.sessionStartTick)
            {
                num5 = Game.sessionEndTick;
            }

            if (num5 < Game.sessionStartTick)
            {
                num5 = Game.sessionStartTick;
            }

            Game.sessionEndTick = Game.practiceEndTick = num5;
            SeekToTick(num5);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            bPositionAdjusted = true;
        }
        else
        {
            float num = Game.Chart.ʹʴʶʸʾʲʶˀʼʺʷ(Game.sessionStartTick) + SeekStep;
            uint num2 = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ(num, true);
            if (num2 >= Game.sessionEndTick)
            {
                num2 = Game.sessionStartTick;
            }

            Game.sessionStartTick = Game.practiceStartTick = num2;
            SeekToTick(num2);
            UpdatePositionText();
            practiceUI.ResetBestHit();
            positionsChanged = true;
            aPositionAdjusted = true;
        }
    }

    protected override void ApplyBackgroundState()
    {
        base.ApplyBackgroundState();
        for (int i = 0; i < backgroundObjects.Length; i++)
        {
            backgroundObjects[i].enabled = i < ˀʸʳʷʳʺʻʴʴʿʵ;
        }
    }

    private void RestartSong()
    {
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
        if (SettingsChanged && !CHNetManager.instance.IsConnected)
        {
            confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("You must restart, settings were changed", "Restart", "Quit", RestartSong, ReturnToSongSelect);
            return;
        }

        bPositionAdjusted = false;
        aPositionAdjusted = false;
        Time.timeScale = 1f;
        persistantElementsFader.ʼʷʳʷʲʻʲʹˀʾʷ(true);
        ʷʹʾʲʳˀʿʻʽʿʼ();
        ʵʶʸʼʿʿʼʵˀʻˀ("Resume");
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

    protected override void ApplySeekNavigationAlt(bool refresh = true)
    {
        base.ApplySeekNavigationAlt(refresh);
        string text = ʲʿʿʾʽʸʾˀʳʳˀ;
        if (text == "Set A Position" || text == "Set B Position")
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

    public override void HandleMenuSelection()
    {
        string text = ʲʿʿʾʽʸʾˀʳʳˀ;
        if (!(text == "New Song"))
        {
            if (!(text == "Quit"))
            {
                if (!(text == "Restart"))
                {
                    if (!(text == "Practice"))
                    {
                        if (!(text == "Quickplay") && !(text == "Versus"))
                        {
                            if (!(text == "Resume"))
                            {
                                if (!(text == "Options"))
                                {
                                    if (!(text == "Song Settings"))
                                    {
                                        if (!(text == "Set A Position"))
                                        {
                                            if (!(text == "Set B Position"))
                                            {
                                                if (!(text == "Clear A/B"))
                                                {
                                                    if (!(text == "New Section"))
                                                    {
                                                        if (!(text == "Restart Section"))
                                                        {
                                                            if (!(text == "Skip Song"))
                                                            {
                                                                if (!(text == "End Setlist"))
                                                                {
                                                                    return;
                                                                }

                                                                confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to end the current setlist?", "Yes", "No", OnlineLobby.Instance.SendReady, null);
                                                            }
                                                            else
                                                            {
                                                                confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to skip this song?", "Yes", "No", SkipSong, null);
                                                            }
                                                        }
                                                        else if (SettingsChanged)
                                                        {
                                                            confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("You must restart, settings were changed", "Restart", "Quit", RestartSong, null);
                                                        }
                                                        else
                                                        {
                                                            RestartSection();
                                                        }
                                                    }
                                                    else if (SettingsChanged)
                                                    {
                                                        confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("You must restart, settings were changed", "Restart", "Quit", RestartSong, null);
                                                    }
                                                    else
                                                    {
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
                                                uint num = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ((float)Game.displayTime, true);
                                                if (num <= Game.sessionStartTick || bPositionAdjusted)
                                                {
                                                    return;
                                                }

                                                Game.practiceEndTick = (Game.sessionEndTick = num);
                                                UpdatePositionText();
                                                practiceUI.ResetBestHit();
                                                positionsChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            SetSeekNavIconsActive(true);
                                            if (aPositionAdjusted)
                                            {
                                                return;
                                            }

                                            Game.sessionStartTick = (Game.practiceStartTick = Game.Chart.ʵʲˁˀʲʳʼʶʾˀʺ((float)Game.displayTime, true));
                                            UpdatePositionText();
                                            practiceUI.ResetBestHit();
                                            positionsChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        gameObject.SetActive(false);
                                        SongSettings.gameObject.SetActive(true);
                                    }
                                }
                                else
                                {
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
                            confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to stop practicing?", "Yes", "No", StopPractice);
                        }
                    }
                    else
                    {
                        confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to practice?", "Yes", "No", StartPractice);
                    }
                }
                else
                {
                    confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to restart?", "Yes", "No", RestartSong);
                }
            }
            else
            {
                confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to quit?", "Yes", "No", QuitToMainMenu);
            }
        }
        else
        {
            confirmMenu.ˀʷʳʸʲʹʲʼʾʸʽ("Are you sure you want to quit?", "Yes", "No", ReturnToSongSelect);
        }
    }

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

    private void StopPractice()
    {
        GlobalVariables.instance.isPracticeEnabled = false;
        FadeBehaviour.Instance.LoadScene("Gameplay");
    }
}
