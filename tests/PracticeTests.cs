/*
 * Plays a 16-note chart on the Gameplay scene in practice mode. The tests check choosing sections,
 * A/B loops, the pause menu actions, speed steps, the practice panel rows and the host command
 * line. Song builds the chart through GameplayTests, and Practice boots it with practice switched
 * on, loads the scene and returns its GameManager. ChooseSections then drives the overlay with
 * menu presses. Watch samples songTime on every frame to measure where a loop starts and ends and
 * how often it wraps.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static PauseMenuTests;

// Practice runs on the "Gameplay" scene: sections chosen on the practice overlay, A/B points, restarting and changing
// the range from the pause menu, the speed, and the practice panel's rows and section title.
public class PracticeTests : IDisposable
{
    /// <summary>
    /// Its Song helper builds the charts used here, and disposing this class disposes it.
    /// </summary>
    private readonly GameplayTests songs = new GameplayTests();

    public void Dispose()
    {
        songs.Dispose();
    }

    // A green note every second from 2 s to 17 s; sections Intro (0 s), Verse (4 s), Chorus (8 s) and Outro (12 s).
    private SongEntry Song()
    {
        // The chart runs at 384 ticks a second. i = 0 gives tick 768 (2 s) and i = 15 gives tick
        // 6528 (17 s). The section ticks 1536, 3072 and 4608 follow the same scale.
        string notes = string.Concat(Enumerable.Range(0, 16).Select(i => "  " + (768 + 384 * i) + " = N 0 0\n"));
        return songs.Song(notes, "  1536 = E \"section Verse\"\n  3072 = E \"section Chorus\"\n  4608 = E \"section Outro\"\n", 20);
    }

    private GameManager Practice(PlayerProfile profile, SongEntry song = null)
    {
        // Practice is switched on in the globals returned by Boot.Start before the scene loads.
        // Ten frames then let the scene set up before the Game Manager is looked up.
        Boot.Start(song ?? Song(), profile).isPracticeEnabled = true;
        SceneManager.LoadScene("Gameplay");
        Engine.Frames(10, 1f / 60f);
        return GameObject.Find("Game Manager").GetComponent<GameManager>();
    }

    // On the practice overlay: the first and the last section of the range.
    private static void ChooseSections(GameManager game, int first, int last)
    {
        BaseMenu sections = game.practiceOverlay.GetComponent<PracticeSectionMenu>();
        Assert.True(sections.isActiveAndEnabled);
        foreach (int section in new[] { first, last })
        {
            // For each target, Down is pressed until the selection reaches it, at most once per
            // menu entry, so an index that is never reached cannot loop forever. Submit then picks
            // the entry.
            for (int i = 0; i < sections.menuStrings.Length && sections.selectedIndex != section; i++)
            {
                Press(BaseMenu.DownAction);
            }
            Press(BaseMenu.SubmitAction);
        }
    }

    // The lowest and highest song time, and the number of loops, over the frames (the clock reads 0 for the frame a loop
    // starts in).
    private static (double, double, int) Watch(GameManager game, int frames)
    {
        double low = double.MaxValue, high = double.MinValue, last = game.songTime;
        int loops = 0;
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 60f);
            // A fall of more than a second counts as a loop, and that frame's reading is kept out
            // of low. For example, going from about 7.75 to 0 adds a loop, and the next frame's
            // 2.3 then sets low.
            if (game.songTime < last - 1)
            {
                loops++;
            }
            else
            {
                low = Math.Min(low, game.songTime);
            }
            last = game.songTime;
            high = Math.Max(high, last);
        }
        return (low, high, loops);
    }

    private static string Row(GameManager game, string label)
    {
        TextMeshProUGUI[] texts = game.practiceUI.GetComponentsInChildren<TextMeshProUGUI>();
        // Each panel value is the text directly after its Label in child order. If the label is
        // missing, FindIndex gives -1, and -1 + 1 = 0 returns the first text.
        return texts[Array.FindIndex(texts, text => text.name == "Label" && text.text == label) + 1].text;
    }

    [Fact]
    public void TheRangeBetweenAAndBLoopsAndTheSectionCanBeRestartedOrChanged()
    {
        GameManager game = Practice(GameplayTests.Bot);
        Assert.Equal(new[] { "Intro", "Verse", "Chorus", "Outro" }, game.practiceOverlay.GetComponent<PracticeSectionMenu>().menuStrings);
        ChooseSections(game, 0, 3);
        Assert.False(game.practiceOverlay.activeSelf);
        // A is set at 4.5 s with one Left press and lands between 4.25 and 4.35 s. The label shows
        // whole seconds only.
        GameplayTests.RunTo(game, 4.5);
        PauseMenu menu = Pause();
        Choose(menu, "Set A Position");
        Press(BaseMenu.LeftAction);
        Assert.Equal("A: 00:00:04", Text(menu, "APosText"));
        Assert.InRange(game.Chart.GetTimeAtTick(game.practiceStartTick), 4.25f, 4.35f);
        Choose(menu, "Resume");
        GameplayTests.RunTo(game, 6.5);
        menu = Pause();
        Choose(menu, "Set B Position");
        // B is set at 6.5 s with one Right press and lands between 6.75 and 6.85 s.
        Press(BaseMenu.RightAction);
        Assert.Equal("B: 00:00:06", Text(menu, "BPosText"));
        Assert.InRange(game.Chart.GetTimeAtTick(game.practiceEndTick), 6.75f, 6.85f);
        Choose(menu, "Resume");

        (double low, double high, int loops) = Watch(game, 60 * 12);
        // Twelve seconds over a loop of about 5.5 s give two wraps. Play restarts near 2.3 s, 2 s
        // before A at about 4.3 s, and runs to about 7.75 s, roughly a second past B. Only the
        // notes at 5 s and 6 s stay loaded.
        Assert.Equal(2, loops);
        Assert.InRange(low, 2.25, 2.4);
        Assert.InRange(high, 7.7, 7.8);
        Assert.Equal(new[] { 5f, 6f }, game._basePlayer.notes.Select(note => (float)Math.Round(note.Time, 2)));
        // The section reported depends on where the loop stands: before 4 s it is still Intro.
        Assert.Equal(game.songTime < 4 ? "Intro" : "Verse", game.Chart.Sections[game.currentSectionIndex].Name);

        GameplayTests.RunTo(game, 5.5);
        menu = Pause();
        // Restart Section closes the menu and jumps back to the lead-in near 2.3 s.
        Choose(menu, "Restart Section");
        Engine.Frames(5, 1f / 60f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.InRange(game.songTime, 2.25, 2.5);

        GameplayTests.RunTo(game, 5.5);
        // Clear A/B sets both ticks to 0 and restarts the whole song at about -2 s with all 16
        // notes loaded.
        Choose(Pause(), "Clear A/B");
        Engine.Frames(5, 1f / 60f);
        Assert.Equal(new[] { 0u, 0u }, new[] { game.practiceStartTick, game.practiceEndTick });
        Assert.InRange(game.songTime, -2, -1.8);
        Assert.Equal(16, game._basePlayer.notes.Count);

        GameplayTests.RunTo(game, 4);
        menu = Pause();
        // New Section hides the pause menu and reopens the overlay. Choosing Chorus (8 to 12 s)
        // alone leaves A at 0. The loop then runs from 6 s to 13 s and holds the notes at 8, 9, 10
        // and 11 s.
        Choose(menu, "New Section");
        Assert.False(menu.gameObject.activeSelf);
        ChooseSections(game, 2, 2);
        Assert.Equal(0u, game.practiceStartTick);
        GameplayTests.RunTo(game, 9);
        Assert.Equal("Chorus", game.practiceUI.GetComponentInChildren<PracticeSectionDisplay>().GetComponentInChildren<TextMeshProUGUI>().text);
        (low, high, loops) = Watch(game, 60 * 6);
        Assert.Equal(1, loops);
        Assert.InRange(low, 6, 6.1);
        Assert.InRange(high, 12.9, 13);
        Assert.Equal(new[] { 8f, 9f, 10f, 11f }, game._basePlayer.notes.Select(note => (float)Math.Round(note.Time, 2)));
    }

    [Fact]
    public void TheSpeedChangesAndThePracticeRowsFollowTheNotesHitAndMissed()
    {
        GameManager game = Practice(GameplayTests.Human);
        ChooseSections(game, 1, 1);
        // Verse covers 4 s to 8 s with four notes, so the rows start at 100% speed and 1 nps, with
        // everything else at zero.
        string[] labels = { "Speed", "Best Hit", "Hit Percent", "Hit Notes", "Avg. NPS", "Fret Ghosts" };
        Assert.Equal(new[] { "<b>100</b>%", "<b>0</b>%", "<b>0</b>%", "<b>0</b>/<b>4</b>", "<b>1</b> nps", "<b>0</b>" }, labels.Select(label => Row(game, label)));
        // The presses at 3.97 s and 4.97 s fall just before the notes at 4 s and 5 s.
        foreach (double time in new[] { 3.97, 4.97 })
        {
            GameplayTests.RunTo(game, time);
            GameplayTests.Play(0, 1, false);
            GameplayTests.Play(0, 1, true);
        }
        // Right after the second press only one hit has been counted. Both show by 7.5 s, giving
        // 50% of four notes.
        Assert.Equal("<b>1</b>/<b>4</b>", Row(game, "Hit Notes"));
        GameplayTests.RunTo(game, 7.5);
        Assert.Equal(new[] { "<b>0</b>%", "<b>50</b>%", "<b>2</b>/<b>4</b>" }, labels.Skip(1).Take(3).Select(label => Row(game, label)));
        // Running to 8.9 s plus 20 frames passes the loop end at 9 s (Verse end plus one second),
        // so play restarts near 2 s. Hit Percent and Hit Notes go back to zero, while Best Hit
        // keeps the previous pass's 50%.
        GameplayTests.RunTo(game, 8.9);
        Engine.Frames(20, 1f / 60f);
        Assert.InRange(game.songTime, 2, 2.5);
        Assert.Equal(new[] { "<b>50</b>%", "<b>0</b>%", "<b>0</b>/<b>4</b>" }, labels.Skip(1).Take(3).Select(label => Row(game, label)));

        // Judging by the asserts, Press(31) takes speed from 100% to 105%, and two Press(32) calls
        // take it to 95%, so each step is 5%.
        Press(31);
        double start = game.songTime, audio = BassAudioManager.instance.GetPosition();
        Engine.Frames(60, 1f / 60f);
        // At 105%, 60 frames of 1/60 s move both the song clock and the audio position forward by
        // 1.05 s.
        Assert.Equal(1.05, game.songTime - start, 3);
        Assert.Equal(1.05, BassAudioManager.instance.GetPosition() - audio, 2);
        Assert.Equal(new[] { "<b>105</b>%", "<b>0</b>%", "<b>1.04</b> nps" }, new[] { "Speed", "Best Hit", "Avg. NPS" }.Select(label => Row(game, label)));
        Press(32);
        Press(32);
        Assert.Equal("<b>95</b>%", Row(game, "Speed"));

        // The two notes at tick 768 form one chord, and the note at 960 is a second one. The bot's
        // Hit Notes reading of 2/2 shows that the chord counts once.
        game = Practice(GameplayTests.Bot, songs.Song("  768 = N 0 192\n  768 = N 1 0\n  960 = N 2 0\n"));
        ChooseSections(game, 0, 0);
        GameplayTests.RunTo(game, 2.6);
        Assert.Equal(new[] { "<b>100</b>%", "<b>2</b>/<b>2</b>" }, new[] { "Hit Percent", "Hit Notes" }.Select(label => Row(game, label)));
        // Each of the three ticks holds a pad note and a second entry. Hits count once per tick
        // for 3/3, and the Dynamics row reads 2/1.
        string dynamics = "  768 = N 1 0\n  768 = N 34 0\n  960 = N 2 0\n  960 = N 35 0\n  1152 = N 3 0\n  1152 = N 42 0\n";
        game = Practice(Boot.Profile(StrikeCore.Instrument.ProDrums, StrikeCore.Difficulty.Expert, true), songs.Song(dynamics, "", 8, "ExpertDrums"));
        ChooseSections(game, 0, 0);
        GameplayTests.RunTo(game, 3.1);
        Assert.Equal(new[] { "<b>3</b>/<b>3</b>", "<b>2</b>/<b>1</b>" }, new[] { "Hit Notes", "Dynamics" }.Select(label => Row(game, label)));
    }

    [Fact]
    public void ARangeOfAAndBAloneLeavesTheSectionTitleOff()
    {
        GameManager game = Practice(GameplayTests.Bot);
        ChooseSections(game, 1, 1);
        GameplayTests.RunTo(game, 5);
        // Ticks 1152 (3 s) and 2304 (6 s) set a bare A/B range. After restarting and one more
        // second, the clock sits near 2 s, which means play started 2 s before A. The notes at 3
        // to 6 s are loaded.
        game.practiceStartTick = 1152;
        game.practiceEndTick = 2304;

        game.StartSongAt(-1, 0, true);
        Engine.Frames(60, 1f / 60f);

        // Setting the ticks directly, without the section menu, leaves the section title display
        // disabled.
        Assert.False(game.practiceUI.GetComponentInChildren<PracticeSectionDisplay>().enabled);
        Assert.InRange(game.songTime, 1.9, 2.1);
        Assert.Equal(new[] { 3f, 4f, 5f, 6f }, game._basePlayer.notes.Select(note => (float)Math.Round(note.Time, 2)));
    }

    [Fact]
    public void StartingAPracticeSectionSeeksToItsLeadInAndEndsASecondAfterIt()
    {
        GameManager game = Practice(GameplayTests.Bot);
        ChooseSections(game, 1, 1);

        // Section 2 is Chorus, from 8 s to 12 s. The audio seeks to 6 s, its 2-second lead-in, and
        // songEndTime becomes 13 s.
        game.StartPracticeSection(2, 0, false);

        Assert.Equal(6, BassAudioManager.instance.GetPosition(), 1);
        Assert.Equal(13, game.songEndTime, 1);
    }

    [Fact]
    public void TheHostsPracticeRunLoopsItsSectionThreeTimesAndQuits()
    {
        string folder = Path.GetDirectoryName(Song().folderPath);
        int code = 0;
        // --section 1 picks Verse. Exactly three PracticeReset lines must report all four notes
        // hit, and the run must end at the main menu.
        string output = GameplayTests.Capture(() => code = Program.Main(new[] { "play", folder, "--practice", "--section", "1" }));

        Assert.Equal(0, code);
        Assert.Equal(3, output.Split('\n').Count(line => line.StartsWith("PracticeReset ") && line.Contains("groupNotesHit=4 ")));
        Assert.EndsWith("Main Menu\n", output);

        // Usage errors go to standard error, so it is redirected here to count them and restored
        // right after.
        TextWriter console = Console.Error;
        StringWriter usage = new StringWriter();
        Console.SetError(usage);
        // A non-numeric section, an unknown instrument and a non-numeric offset each make Main
        // return 1. Between them they print three lines starting with "usage: play".
        int[] codes = new[] { new[] { "play", folder, "--practice", "--section", "x" }, new[] { "play", folder, "--instrument", "banjo" }, new[] { "calibrate", "--offset", "abc" } }
            .Select(Program.Main).ToArray();
        Console.SetError(console);
        Assert.Equal(new[] { 1, 1, 1 }, codes);
        Assert.Equal(3, usage.ToString().Split('\n').Count(line => line.StartsWith("usage: play")));
    }

    [Fact]
    public void PracticeAndQuickplayFromThePauseMenuPlayTheSongAgainInTheOtherMode()
    {
        GameManager game = GameplayTests.Load(Song(), GameplayTests.Human);
        GameplayTests.RunTo(game, 1);
        // Practice followed by Submit reloads the song in practice mode. The Game Manager is
        // looked up again after forty frames because the scene has been rebuilt.
        Choose(Pause(), "Practice");
        Press(BaseMenu.SubmitAction);
        Engine.Frames(40, 1f / 60f);
        game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        Assert.True(GlobalVariables.instance.isPracticeEnabled);
        ChooseSections(game, 3, 3);
        GameplayTests.RunTo(game, 13);

        // Quickplay reloads without practice: there is no overlay, and by 1 s all 16 notes are
        // loaded for the first player.
        Choose(Pause(), "Quickplay");
        Press(BaseMenu.SubmitAction);
        Engine.Frames(40, 1f / 60f);
        game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        Assert.False(GlobalVariables.instance.isPracticeEnabled);
        Assert.True(game.practiceOverlay == null);
        GameplayTests.RunTo(game, 1);
        Assert.Equal(16, game.players[0].notes.Count);
    }
}
