using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using Xunit;

// The pause menu in a played song, driven with the menu player's buttons: resume with the rewind, restart, quit, the
// score warning of quick pauses and the current section's name.
public class PauseMenuTests : IDisposable
{
    /// <summary>
    /// Song entries for the tests come from this instance, and are released with it in Dispose.
    /// </summary>
    private readonly GameplayTests songs = new GameplayTests();

    public void Dispose()
    {
        songs.Dispose();
    }

    // A press of the menu player's button, and a frame after it is let go.
    internal static void Press(int action)
    {
        // The button is held for one frame and released for one, so each call gives the menu one
        // press and one release before the next call.
        ReInput.players.GetPlayer(0).SetButton(action, true);
        Engine.Frame(1f / 60f);
        ReInput.players.GetPlayer(0).SetButton(action, false);
        Engine.Frame(1f / 60f);
    }

    internal static PauseMenu Pause()
    {
        Press(16);
        // Three more frames pass before the lookup so the menu is shown by the time it is searched
        // for.
        Engine.Frames(3, 1f / 60f);
        return UnityEngine.Object.FindObjectOfType<PauseMenu>();
    }

    // Moves the choice down to the item and takes it.
    internal static void Choose(BaseMenu menu, string label)
    {
        // At most one press per entry, so a label that never comes up ends the loop and fails the
        // assert below instead of hanging.
        for (int i = 0; i < menu.menuStrings.Length && menu.lastSelectedText != label; i++)
        {
            Press(BaseMenu.DownAction);
        }
        Assert.Equal(label, menu.lastSelectedText);
        Press(BaseMenu.SubmitAction);
    }

    internal static string Text(Component menu, string name)
    {
        // Inactive children are searched too; Single fails when the name is missing or used twice.
        return menu.GetComponentsInChildren<TextMeshProUGUI>(true).Single(text => text.name == name).text;
    }

    [Fact]
    public void ResumeRewindsRestartPlaysTheSongAgainAndQuitGoesToTheMainMenu()
    {
        GameManager game = GameplayTests.Load(songs.Song(GameplayTests.FiveNotes), GameplayTests.Human);
        GameplayTests.RunTo(game, 3);
        PauseMenu menu = Pause();
        double pausedAt = game.songTime;
        Assert.Equal("PAUSED", Text(menu, "pausedText"));
        Choose(menu, "Resume");
        Engine.Frames(50, 1f / 60f);
        Assert.False(menu.gameObject.activeSelf);
        // Resume rewinds before play goes on. Paused at 3 s, the clock is expected between 1.5 and
        // 1.8 s after 50 frames.
        Assert.InRange(game.songTime, pausedAt - 1.5, pausedAt - 1.2);

        menu = Pause();
        Choose(menu, "Restart");
        // Restart acts only on a second submit.
        Press(BaseMenu.SubmitAction);
        Engine.Frames(40, 1f / 60f);
        GameManager restarted = GameObject.Find("Game Manager").GetComponent<GameManager>();
        // The restart builds a new GameManager rather than reusing the old one.
        Assert.NotSame(game, restarted);
        GameplayTests.RunTo(restarted, 0.5);
        Assert.InRange(restarted.songTime, 0.5, 0.6);
        Assert.True(BassAudioManager.instance.isPlaying);

        menu = Pause();
        Choose(menu, "Quit");
        // Cancelling the quit prompt keeps the pause menu open and asks for no scene.
        Press(BaseMenu.CancelAction);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Null(Engine.UnbuiltScene);
        Choose(menu, "Quit");
        Press(BaseMenu.SubmitAction);
        Program.Run(60);
        Assert.Equal("Main Menu", Engine.UnbuiltScene);
    }

    [Fact]
    public void OptionsAndSongSettingsTakeThePauseMenusPlaceAndNewSongGoesBackToTheSongList()
    {
        // Each item hides the pause menu and shows the object of the same name, so the song is
        // loaded again for the second item.
        foreach (string item in new[] { "Options", "Song Settings" })
        {
            GameplayTests.Load(songs.Song(GameplayTests.FiveNotes), GameplayTests.Human);
            Engine.Frames(60, 1f / 60f);
            PauseMenu menu = Pause();
            Choose(menu, item);
            Assert.False(menu.gameObject.activeSelf);
            Assert.True(GameObject.Find(item).activeSelf);
        }
        GameManager game = GameplayTests.Load(songs.Song(GameplayTests.FiveNotes), GameplayTests.Human);
        GameplayTests.RunTo(game, 1);
        // New Song also waits for a second submit, then stops the audio and flags the return to
        // the menu.
        Choose(Pause(), "New Song");
        Press(BaseMenu.SubmitAction);
        Program.Run(60);
        Assert.Equal("Main Menu", Engine.UnbuiltScene);
        Assert.True(GlobalVariables.instance.isReturningToMenu);
        Assert.False(BassAudioManager.instance.isPlaying);
    }

    [Fact]
    public void TheThirdQuickPauseWarnsAndTheFourthDisablesTheScoreAsTheQuitReports()
    {
        GameManager game = GameplayTests.Load(songs.Song(GameplayTests.FiveNotes), GameplayTests.Human);
        GameplayTests.RunTo(game, 2);
        // Each pause is resumed and followed by a second of play. The first two leave the warning
        // empty, the third warns and the fourth disables the score.
        string[] warnings = new string[4];
        for (int i = 0; i < warnings.Length; i++)
        {
            PauseMenu menu = Pause();
            warnings[i] = Text(menu, "scoreWarning");
            Choose(menu, "Resume");
            Engine.Frames(60, 1f / 60f);
        }

        Assert.Equal(new[] { "", "", Localization.Instance.TranslateText("ScorePauseWarning"), Localization.Instance.TranslateText("ScoreDisabledPause") }, warnings);
        Assert.Equal(ScoreDisableReason.Pause, GlobalVariables.instance.scoreDisableReason);
        Choose(Pause(), "Quit");
        string output = GameplayTests.Capture(() => Press(BaseMenu.SubmitAction));
        // Exactly one output line may start with "SongQuit ".
        Assert.Contains("scoreDisabled=True", output.Split('\n').Single(line => line.StartsWith("SongQuit ")));
    }

    [Fact]
    public void TheMenuShowsTheCurrentSectionAlsoAfterTheRewindWentBackOverItsStart()
    {
        // Verse starts at tick 1536. At 4.5 s it is current; once the rewind lands between 3 and 4
        // s, the menu shows Intro, the part before it.
        GameManager game = GameplayTests.Load(songs.Song(GameplayTests.FiveNotes, "  1536 = E \"section Verse\"\n"), GameplayTests.Human);
        GameplayTests.RunTo(game, 4.5);
        PauseMenu menu = Pause();
        Assert.Equal("Verse", Text(menu, "currentSectionName"));
        Choose(menu, "Resume");
        Engine.Frames(60, 1f / 60f);

        menu = Pause();
        Assert.InRange(game.songTime, 3, 4);
        Assert.Equal("Intro", Text(menu, "currentSectionName"));
    }

    [Fact]
    public void SkipSongPlaysTheSetlistsNextSongAndAfterTheLastGoesBackToTheSongList()
    {
        // SongBuffer is static, so it is put back in the finally block even when an assert fails.
        List<SongEntry> buffer = SongLibrary.SongBuffer;
        SongLibrary.SongBuffer = new List<SongEntry> { songs.Song(GameplayTests.FiveNotes), songs.Song(GameplayTests.FiveNotes) };
        try
        {
            // Only with a setlist active does Skip Song move on. After the last entry it goes back
            // to the song list.
            Boot.Start(SongLibrary.SongBuffer[0], GameplayTests.Human).isSetlistActive = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Gameplay");
            Engine.Frame(1f / 60f);
            GameplayTests.RunTo(GameObject.Find("Game Manager").GetComponent<GameManager>(), 1);
            Choose(Pause(), "Skip Song");
            Press(BaseMenu.SubmitAction);
            Engine.Frames(40, 1f / 60f);
            GameManager next = GameObject.Find("Game Manager").GetComponent<GameManager>();
            // Assert.Same checks for the very entry, not an equal one.
            Assert.Same(SongLibrary.SongBuffer[1], GlobalVariables.instance.trackMetaData);
            GameplayTests.RunTo(next, 1);

            Choose(Pause(), "Skip Song");
            Press(BaseMenu.SubmitAction);
            Program.Run(60);
            Assert.Equal("Main Menu", Engine.UnbuiltScene);
            Assert.True(GlobalVariables.instance.isReturningToMenu);
        }
        finally
        {
            SongLibrary.SongBuffer = buffer;
        }
    }
}
