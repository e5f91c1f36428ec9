/*
 * Loads short charts for guitar, six-fret guitar and drums onto the Gameplay scene and checks what
 * the players' highways place: note containers, sustains, beat lines, strikers, flames, fades,
 * meters and drum lanes. Positions are checked against Depth and X, which apply the highway's lane
 * spacing and the fixed Speed to chart times; the Near comparer absorbs rounding. Each test writes
 * a song with Song, loads it with GameplayTests.Load or by building the scene itself, advances
 * with RunTo or Engine.Frame, and reads the placed objects through Shown and Part. Dispose resets
 * the static settings, the PROGRAM_DATA variable and VersusScoring.PlayerStats that tests may
 * change.
 */
using System;
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The highway of each instrument on the "Gameplay" scene the host builds: notes, sustains, beat lines, strikeline,
// fade and meters, read from the objects placed for a short chart.
public class HighwayTests : IDisposable
{
    // The profile's note speed (units a second) and the blank palette of the default colour profile.
    internal const float Speed = 7f;

    /// <summary>
    /// Each test instance gets its own temporary folder for songs, colour profiles and
    /// settings.ini.
    /// </summary>
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// The palette of the default colour profile, shared by every test as the expected colours.
    /// </summary>
    internal static readonly ColorPalette Palette = ColorPalette.FromProfile("default");

    public HighwayTests()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        // Settings changed through settings.ini or set directly are static and would otherwise
        // carry into later tests.
        SettingsController.VisibleJudgementWindow.Reset();
        SettingsController.colorProfile.Reset();
        typeof(VersusScoring).GetProperty("PlayerStats").SetValue(null, null);
        Directory.Delete(data, true);
    }

    // A song folder with one chart section (e.g. "ExpertSingle") of events "tick note" (N note 0) or "tick event",
    // in 4/4 (or the time signature given), and a silent stem; tick 768 is at 2 s.
    internal SongEntry Song(string track, string[] events, string signature = "4")
    {
        string folder = Directory.CreateDirectory(Path.Combine(data, "songs", Path.GetRandomFileName())).FullName;
        // Events are sorted by tick before writing, so tests may list S events after the notes
        // they cover. The formatting then matches GhlAndDrumsTests.Chart: "768 0" becomes "N 0 0",
        // and longer events are kept as written.
        string notes = string.Concat(events.OrderBy(e => int.Parse(e.Split(' ')[0])).Select(e => "  " + e.Split(' ')[0] + " = " + (e.Count(c => c == ' ') == 1 ? "N " + e.Split(' ')[1] + " 0" : e.Substring(e.IndexOf(' ') + 1)) + "\n"));
        // The signature text follows "TS" unchanged, so "6 3" writes "TS 6 3".
        File.WriteAllText(Path.Combine(folder, "notes.chart"), "[Song]\n{\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = TS " + signature + "\n  0 = B 120000\n}\n"
            + "[Events]\n{\n}\n[" + track + "]\n{\n" + notes + "}\n");
        File.WriteAllBytes(Path.Combine(folder, "song.wav"), AudioTests.Wav(6));
        return SongEntry.FromFolder(folder);
    }

    internal static PlayerProfile Profile(Instrument instrument, bool bot, bool lefty = false)
    {
        PlayerProfile profile = Boot.Profile(instrument, Difficulty.Expert, bot);
        // A fresh setting object sets lefty per profile without changing any shared setting.
        profile.leftyFlip = new BoolGameSetting(null, "lefty_flip", lefty);
        return profile;
    }

    // The player's active objects of a kind, nearest the strikeline first.
    internal static T[] Shown<T>(BasePlayer player) where T : Component
    {
        // Sorted by depth and then by lane, so index 0 is the nearest object and chords read left
        // to right.
        return player.GetComponentsInChildren<T>().OrderBy(c => c.transform.localPosition.z).ThenBy(c => c.transform.localPosition.x).ToArray();
    }

    internal static SpriteRenderer Part(Component view, string name)
    {
        // Finds a named child such as "Head" or "Body" and returns its sprite renderer.
        return view.transform.Find(name).GetComponent<SpriteRenderer>();
    }

    internal static float Depth(double time, double now)
    {
        // Depth grows by Speed units each second ahead of now. For example, a note at 2 s seen at
        // 1.5 s sits 3.5 units past HitOffset.
        return (float)(time - now) * Speed + Highway.HitOffset;
    }

    internal static float X(int lane, int lanes)
    {
        return Highway.LaneX(lane, lanes);
    }

    [Fact]
    public void GuitarNotesSitAtTheirLaneAndDepthWithTheirLookAndLeaveWhenHitOrPassed()
    {
        // At ticks 768, 800, 864, 960 and 1056, with an S event starting at 1056. The five shown
        // containers fall at 2, 2.0833 (800/384), 2.25, 2.5 and 2.75 s.
        string[] notes = { "768 0", "800 1", "864 2", "864 6", "960 7", "1056 3", "1056 S 2 10" };
        // Player 0 is a bot and player 1 plays nothing, so the two show how hit notes and passed
        // notes leave.
        GameManager game = GameplayTests.Load(Song("ExpertSingle", notes), Profile(Instrument.Guitar, true), Profile(Instrument.Guitar, false));
        GameplayTests.RunTo(game, 1.5);

        NoteContainer[] shown = Shown<NoteContainer>(game.players[1]);
        // The open note at 2.5 s sits at x 0 instead of in a lane.
        Assert.Equal(new[] { X(0, 5), X(1, 5), X(2, 5), 0f, X(3, 5) }, shown.Select(n => n.transform.localPosition.x));
        Assert.Equal(new[] { 2f, 2.0833f, 2.25f, 2.5f, 2.75f }.Select(t => Depth(t, game.displayTime)), shown.Select(n => n.transform.localPosition.z), new Near(1e-3f));
        Assert.Equal(new[] { "HeadDefaultSprite", "HeadSpecialSprite", "HeadDefaultSprite", "HeadOpenSprite", "HeadPlainSprite" }, shown.Select(n => Part(n, "Head").sprite.name));
        // The last note's body uses the animated frame current at this moment, so its expected
        // name is built from NoteAnimator.currentFrame.
        Assert.Equal(new[] { "BodyDefaultSprite", "BodyDefaultSprite", "BodyHopoSprite", "BodyOpenSprite", "BodyFrames " + NoteAnimator.currentFrame }, shown.Select(n => Part(n, "Body").sprite.name));
        Assert.Equal(new[] { Palette.guitarNoteGreen, Palette.guitarNoteRed, Palette.guitarNoteYellow, Color.white, Palette.guitarNoteBlue }, shown.Select(n => Part(n, "Body").color));
        Assert.Equal(Palette.guitarNoteOpen, Part(shown[3], "Head").color);
        Assert.Equal(Palette.GuitarNoteAnimSpPhrase, Part(shown[4], "Anim").color);

        GameplayTests.RunTo(game, 2.2);

        // By 2.2 s the bot has hit the notes at 2 and 2.0833 s, so three containers remain; the
        // idle player's passed notes leave as well, leaving three.
        Assert.Equal(new[] { 2.25f, 2.5f, 2.75f }.Select(t => Depth(t, game.displayTime)), Shown<NoteContainer>(game.players[0]).Select(n => n.transform.localPosition.z), new Near(1e-3f));
        Assert.Equal(3, Shown<NoteContainer>(game.players[1]).Length);
        Assert.Equal(2, game.players[0].notesHitCount);
    }

    [Fact]
    public void SixFretNotesShowBlackWhiteBarAndOpenInTheirColumn()
    {
        // Three columns, with black and white notes sharing a column, so X takes 3 lanes. The bar
        // and open notes are the ones centred or drawn whole.
        string[] notes = { "768 3", "864 1", "960 8", "960 2", "1056 7", "1152 4", "1152 6" };
        GameManager game = GameplayTests.Load(Song("ExpertGHLGuitar", notes), Profile(Instrument.GHLGuitar, true));
        GameplayTests.RunTo(game, 1.8);

        GHLNoteContainer[] shown = Shown<GHLNoteContainer>(game.players[0]);
        Assert.Equal(new[] { X(0, 3), X(1, 3), X(2, 3), 0f, X(1, 3) }, shown.Select(n => n.transform.localPosition.x));
        // The expected depths here use songTime, whereas the other tests use displayTime.
        Assert.Equal(new[] { 2f, 2.25f, 2.5f, 2.75f, 3f }.Select(t => Depth(t, game.songTime)), shown.Select(n => n.transform.localPosition.z), new Near(1e-3f));
        Assert.Equal(new[] { "BodySpriteE", "BodySpriteStrum", "BodySpriteB", "BodySpriteDefault", "BodySpriteE" }, shown.Select(n => Part(n, "Body").sprite.name));
        Assert.Equal(new[] { Palette.SixFretNoteColors[0], Palette.SixFretNoteColors[4], Palette.SixFretNoteColors[2], Palette.SixFretGuitarNoteOpen, Palette.SixFretNoteColors[1] }, shown.Select(n => Part(n, "Body").color));
        Assert.Equal("OverlaySpriteEAlt", Part(shown[4], "Overlay").sprite.name);

        GameplayTests.RunTo(game, 2.1);

        // By 2.1 s only the note at 2 s has gone, leaving four.
        Assert.Equal(4, Shown<GHLNoteContainer>(game.players[0]).Length);
    }

    [Fact]
    public void DrumNotesShowTomCymbalKickGhostAndAccentOnTheirPad()
    {
        string[] notes = { "768 0", "864 1", "960 2", "960 66", "1056 3", "1056 42", "1152 4", "1152 37" };
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 1.8);

        DrumsNoteContainer[] shown = Shown<DrumsNoteContainer>(game.players[0]);
        // The kick at 2 s comes first and is centred at x 0, and the four pads use X over 4 lanes.
        Assert.Equal(new[] { 0f, X(0, 4), X(1, 4), X(2, 4), X(3, 4) }, shown.Select(n => n.transform.localPosition.x));
        Assert.Equal(new[] { 2f, 2.25f, 2.5f, 2.75f, 3f }.Select(t => Depth(t, game.displayTime)), shown.Select(n => n.transform.localPosition.z), new Near(1e-3f));
        Assert.Equal(new[] { "HighlightBodySprite", "NormalBodySprite", "FrontBodySprite", "HoldBodySprite", "NormalBodySprite" }, shown.Select(n => Part(n, "Body").sprite.name));
        Assert.Equal(new[] { Palette.DrumNoteKick, Palette.DrumNoteTomRed, Palette.DrumNoteCymYellow, Palette.DrumNoteTomBlue, Palette.DrumNoteTomGreen }, shown.Select(n => Part(n, "Body").color));
        Assert.Equal(SortingLayer.NameToID("Kick / Open Notes"), shown[0].NoteSortingGroup.sortingLayerID);
        Assert.Equal(SortingLayer.NameToID("Notes"), shown[1].NoteSortingGroup.sortingLayerID);
        // Only the fourth container (tick 1056) is shrunk to 0.85 wide.
        Assert.Equal(0.85f, shown[3].transform.localScale.x, 3);
        // A ghost note marked as an activation, used to redraw container 3 by hand with both the
        // kick and the snare path.
        Note ghost = new Note(2.75f, 0f, 1, ChartNote2.Technique.Strum, Note.NoteFlags.DRUMS_GHOST | Note.NoteFlags.DRUM_ACTIVATION, 0, 0);
        // With brightness applied, both paths below show the body and head at twice their palette
        // colours, and the width stays at 0.85.
        shown[3].ApplyBrightness = true;
        foreach (Action show in new Action[] { () => shown[3].ShowKickNote(Vector3.zero, 0, ghost, false), () => shown[3].ShowSnareNote(Vector3.zero, 0, ghost, false) })
        {
            show();
            Assert.Equal((0.85f, Palette.DrumNoteTomRed * 2f, Palette.DrumNoteTomSpActive * 2f), (shown[3].transform.localScale.x, Part(shown[3], "Body").color, Part(shown[3], "Head").color));
        }
        Assert.Equal("SustainHeadSprites " + NoteAnimator.currentFrame, Part(shown[4], "Overlay").sprite.name);

        GameplayTests.RunTo(game, 2.3);

        // After 2.3 s the two notes at 2 and 2.25 s have been hit, leaving three.
        Assert.Equal(3, Shown<DrumsNoteContainer>(game.players[0]).Length);
    }

    [Fact]
    public void SustainTailsComeInAndAHeldSustainShowsItsWhammy()
    {
        // A 384-tick sustain (1 s) at 2 s and a 192-tick open sustain (0.5 s) at 4 s.
        string[] notes = { "768 N 0 384", "1536 N 7 192" };
        GameManager game = GameplayTests.Load(Song("ExpertSingle", notes), Profile(Instrument.Guitar, false));
        GameplayTests.RunTo(game, 1.9);
        BasePlayer player = game.players[0];
        MaterialPropertyBlock block = new MaterialPropertyBlock();

        SpriteRenderer tail = Part(Shown<Transform>(player).Single(t => t.name == "Sustain(Clone)"), "Body");
        Assert.Equal(new Vector3(X(0, 5), 0f, Depth(2, game.displayTime)), tail.transform.parent.localPosition);
        Assert.Equal(("Sustains 0", Palette.GuitarSustainColors[0]), (tail.sprite.name, tail.color));
        tail.GetPropertyBlock(block);
        // The tail length is the sustain's duration times Speed, so 1 s gives 7 units.
        Assert.Equal(1f * Speed, block.GetFloat(Shader.PropertyToID("_TailLength")));

        // Player 0 is held with fret bit 1 shortly before 2 s, and the second call with true lands
        // at 1.98 s to hit the sustain.
        GameplayTests.Play(0, 1, false);
        GameplayTests.RunTo(game, 1.98);
        GameplayTests.Play(0, 1, true);
        Rewired.ReInput.players.GetPlayer(0).SetAxis(BaseGuitarPlayer.WhammyAction, 0.8f);
        GameplayTests.RunTo(game, 2.5);

        Transform held = Shown<Transform>(player).Single(t => t.name == "Sustain(Clone)");
        // While held, the sustain stays pinned at the strikeline (HitOffset + 0.09) instead of
        // scrolling with the notes.
        Assert.Equal(new Vector3(X(0, 5), 0f, Highway.HitOffset + 0.09f), held.localPosition);
        Assert.Equal(("Sustains 3", Palette.GuitarSustainColors[0]), (Part(held, "Body").sprite.name, Part(held, "Body").color));
        Part(held, "Cap").GetPropertyBlock(block);
        Vector4 sustain = block.GetVector(Shader.PropertyToID("_uSustainProperties"));
        int row = LaneIndexer.GetSustainLane(0, 0);
        Assert.Equal((row, 1f * Speed), ((int)sustain.x, sustain.y));
        // The whammy value 0.8 is written into the tracker row for this sustain lane at the
        // current write position.
        Assert.Equal(0.8f, game.Tracker.values[row, game.Tracker.writePosition]);
        // The shader receives the write position as (writePosition + 0.5) / 1024; for example,
        // position 10 gives 10.5 / 1024.
        Assert.Equal((game.Tracker.writePosition + 0.5f) / 1024f, sustain.w);

        // Releasing the fret at 2.5 s drops the sustain, and by 2.7 s its object is gone.
        GameplayTests.Play(0, 0, false);
        GameplayTests.RunTo(game, 2.7);
        Assert.DoesNotContain(Shown<Transform>(player), t => t.name == "Sustain(Clone)");
        GameplayTests.RunTo(game, 3.8);
        // By 3.8 s the open sustain at 4 s is in view, centred at x 0 with the open sustain
        // colour.
        SpriteRenderer open = Part(Shown<Transform>(player).Single(t => t.name == "Open_Sustain(Clone)"), "Body");
        Assert.Equal(("Sustains 4", Palette.GuitarSustainOpen, 0f), (open.sprite.name, open.color, open.transform.parent.localPosition.x));
    }

    [Fact]
    public void AHeldOpenSustainWithTheOpenSustainPoolFullLeavesNoHitNoteShown()
    {
        // Fifty short open sustains from tick 848 (about 2.21 s), 7 ticks apart, and one long open
        // sustain at 2 s lasting 768 ticks (2 s).
        string[] notes = Enumerable.Range(0, 50).Select(i => 848 + 7 * i + " N 7 4").Append("768 N 7 768").ToArray();
        GameManager game = GameplayTests.Load(Song("ExpertSingle", notes), Profile(Instrument.Guitar, true));
        GameplayTests.RunTo(game, 2.1);
        // At 2.1 s the bot is holding the long sustain; the fifty later notes are shown and the
        // hit one is not.
        Assert.Equal(50, Shown<NoteContainer>(game.players[0]).Length);
    }

    [Fact]
    public void BeatAndMeasureLinesScrollToTheBeatAfterTheLastNote()
    {
        // Signature "6 3" with a single note at tick 576 (1.5 s).
        GameManager game = GameplayTests.Load(Song("ExpertSingle", new[] { "576 0" }, "6 3"), Profile(Instrument.Guitar, true));
        GameplayTests.RunTo(game, 0.6);
        SpriteRenderer[] lines = Shown<SpriteRenderer>(game.players[0]).Where(r => r.name == "Beatline(Clone)").ToArray();

        float[] beats = { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
        // Lines are 0.25 s apart up to 1.5 s, the time of the last note, each 0.0125 units beyond
        // its beat's depth.
        Assert.Equal(beats.Select(t => Depth(t, game.displayTime) + 0.0125f), lines.Select(l => l.transform.localPosition.z), new Near(1e-3f));
        // Thin and thick lines alternate (0.55 and 1.1), and the line at 1.5 s is the widest at
        // 2.2, with alpha rising to match.
        Assert.Equal(new[] { 1.1f, 0.55f, 1.1f, 0.55f, 2.2f }, lines.Select(l => l.transform.localScale.y), new Near(1e-4f));
        Assert.Equal(new[] { 0.7f, 0.4f, 0.7f, 0.4f, 1f }, lines.Select(l => l.color.a));
        // No line is left behind the visible start at -1.
        Assert.DoesNotContain(game.players[0].GetComponentsInChildren<SpriteRenderer>(), l => l.name == "Beatline(Clone)" && l.transform.localPosition.z < -1f);
    }

    [Fact]
    public void StrikersPressAndRiseWithFlamesOnEachNeckAndALeftyNeckIsMirrored()
    {
        // A two-fret chord of 192-tick sustains (0.5 s) at 2 s, then an open note at 3 s.
        string[] notes = { "768 N 0 192", "768 N 1 192", "1152 7" };
        GameManager game = GameplayTests.Load(Song("ExpertSingle", notes), Profile(Instrument.Guitar, false));
        GameplayTests.RunTo(game, 1.9);
        NeckController neck = (NeckController)game.players[0].neckController;
        GameplayTests.Play(0, 1 | 2, false);
        GameplayTests.RunTo(game, 1.98);

        // Holding frets 1 and 2 before the chord plays only those two fret animators.
        Assert.Equal(new[] { true, true, false, false, false }, neck.fretAnimators.Select(f => f.IsPlaying));
        GameplayTests.Play(0, 1 | 2, true);
        Engine.Frame(1f / 60f);
        Assert.Equal(new[] { true, true, false, false, false }, neck.fretAnimators.Select(f => f.IsAnchored));
        // The pressed fret body has risen above 0.03.
        Assert.True(((Fret_Animator)neck.fretAnimators[0]).FretBody.transform.localPosition.y > 0.03f);
        Assert.Equal(new[] { true, true, false, false, false }, neck.flameAnimators.Select(f => f.IsPlaying));
        Assert.Equal(new[] { true, true, false, false, false }, neck.noteAnimators.Select(f => f.IsPlaying));
        GameplayTests.RunTo(game, 2.6);
        // By 2.6 s the 0.5 s sustain has ended, so the first fret is no longer anchored and its
        // note animator has stopped.
        Assert.Equal(new[] { false, false }, new[] { neck.fretAnimators[0].IsAnchored, neck.noteAnimators[0].IsPlaying });
        GameplayTests.Play(0, 0, false);
        GameplayTests.RunTo(game, 2.98);
        GameplayTests.Play(0, 0, true);
        Engine.Frame(1f / 60f);
        Assert.True(neck.GetComponentInChildren<OpenHitAnimator>().IsPlaying);
        Assert.Equal(2, game.players[0].notesHitCount);

        // Four six-fret sustains at the same tick, 96 ticks (0.25 s) long, on a bot.
        game = GameplayTests.Load(Song("ExpertGHLGuitar", new[] { "768 N 3 96", "768 N 1 96", "768 N 8 96", "768 N 2 96" }), Profile(Instrument.GHLGuitar, true));
        GameplayTests.RunTo(game, 2.01);
        GHLNeckController ghl = (GHLNeckController)game.players[0].neckController;
        Assert.Equal(new[] { "WhammySprite", "DefaultSprite", "SfxSprite" }, ghl.fretAnimators.Select(s => ((GHLFret_Animator)s).FretRenderer.sprite.name));
        Assert.Equal(Palette.SixFretStrikerBaseColors[0], ((GHLFret_Animator)ghl.fretAnimators[0]).FretRenderer.color);
        Assert.Equal(new[] { true, true, true }, ghl.flameAnimators.Take(3).Select(f => f.IsPlaying));

        // A drums bot with a red note at 2 s and a kick at 3 s.
        game = GameplayTests.Load(Song("ExpertDrums", new[] { "768 1", "1152 0" }), Profile(Instrument.Drums, true));
        GameplayTests.RunTo(game, 2.02);
        DrumsNeckController drums = (DrumsNeckController)game.players[0].neckController;
        Assert.Equal(new[] { true, false, false, false }, drums.flameAnimators.Select(f => f.IsPlaying));
        // Just after the red hit, the first pad body sits between 0.01 and 0.04 on its way down.
        Assert.InRange(((Fret_Animator)drums.fretAnimators[0]).FretBody.transform.localPosition.y, 0.01f, 0.04f);
        GameplayTests.RunTo(game, 3.02);
        Assert.True(drums.GetComponentInChildren<OpenHitAnimator>().IsPlaying);
        Assert.Equal(Palette.DrumStrikerHeadLightKick, ((Fret_Animator)drums.fretAnimators[3]).FretCore.color);

        // A lefty guitar bot loaded with strikers scaled 1 to 1.4, so the mirror's effect on each
        // striker shows.
        game = LoadWithFretScales(Song("ExpertSingle", new[] { "768 0" }), Profile(Instrument.Guitar, true, true));
        GameplayTests.RunTo(game, 1.5);
        neck = (NeckController)game.players[0].neckController;
        // The lefty neck lists its strikers in reverse lane order.
        Assert.Equal(new[] { X(4, 5), X(3, 5), X(2, 5), X(1, 5), X(0, 5) }, neck.fretAnimators.Select(f => f.transform.localPosition.x));
        // The scales arrive reversed; all but the middle striker also have a negative x scale.
        Assert.Equal(new[] { -1.4f, -1.3f, 1.2f, -1.1f, -1f }, neck.fretAnimators.Select(f => f.transform.localScale.x), new Near(1e-4f));
        // The green note at tick 768 is drawn in the mirrored outer lane, X(4, 5).
        Assert.Equal(X(4, 5), Shown<NoteContainer>(game.players[0]).Single().transform.localPosition.x);
    }

    [Fact]
    public void FadeDistancesReachTheRenderersAndTheHighwayTheBrutalFaderNarrowsTheNotesAndTheHitWindowAndSidebarsShow()
    {
        PlayerProfile profile = Profile(Instrument.Guitar, true);
        // A highway length of 50 gives a track from -1 to 5, as the next assertions expect.
        profile.highwayLength.CurrentValue = 50;
        // The settings file must be in place before Settings.Load for the hit window to be shown.
        File.WriteAllText(Path.Combine(data, "settings.ini"), "[game]\nvisible_hit_window = true\n");
        Settings.Load();
        GameManager game = GameplayTests.Load(Song("ExpertSingle", new[] { "768 0" }), profile);
        GameplayTests.RunTo(game, 0);
        BasePlayer player = game.players[0];
        SpriteRenderer highway = player.transform.Find("Highway").GetComponent<SpriteRenderer>();

        Assert.Equal((-1f, 5f), (player.noteRenderer.trackStartTime, player.noteRenderer.trackEndTime));
        Assert.Equal((-1f, 5f, 0f), (Fade(highway, "_CloseLimit"), Fade(highway, "_FarLimit"), Fade(highway, "_FadeDistanceClose")));
        Assert.All(Shown<SpriteRenderer>(player).Where(r => r.name == "Beatline(Clone)"), line => Assert.InRange(line.transform.localPosition.z, -1f, 5f));
        // A close distance of 2 reaches the highway's material only after the next frame.
        player.GetComponent<TrackFadeManager>().TrySetCloseDistanceMin(2f);
        Engine.Frame(1f / 60f);
        Assert.Equal(2f, Fade(highway, "_FadeDistanceClose"));

        BrutalFader brutal = player.GetComponent<BrutalFader>();
        brutal.Activate();
        // Activating the fader moves the track start from -1 to 0 at once.
        Assert.Equal(0f, player.noteRenderer.trackStartTime);
        // Eight steps back move the start to 1 by 1.5 s, while the highway's close limit stays at
        // -1.
        for (int i = 0; i < 8; i++)
        {
            brutal.StepBackOne();
        }
        GameplayTests.RunTo(game, 1.5);
        Assert.Equal(1f, player.noteRenderer.trackStartTime, 4);
        Assert.Equal(-1f, Fade(highway, "_CloseLimit"));
        Assert.Single(Shown<NoteContainer>(player));
        // By 1.92 s the note at 2 s is no longer shown, because the narrowed track no longer
        // covers it.
        GameplayTests.RunTo(game, 1.92);
        Assert.Empty(Shown<NoteContainer>(player));

        Transform window = player.transform.Find("Hit Window");
        // The hit window spans 0.07 s on each side times Speed, 0.98 units, centred on the
        // strikeline.
        Assert.Equal((0.07f * 2 * Speed, Highway.HitOffset), (window.localScale.y, window.localPosition.z));

        // The visible window setting is reset before the drums player loads, so its highway has no
        // Hit Window.
        SettingsController.VisibleJudgementWindow.Reset();
        Boot.Start(Song("ExpertDrums", new[] { "768 1" }), Profile(Instrument.ProDrums, true));
        SceneManager.LoadScene("Gameplay");
        Engine.Frame(1f / 60f);
        GameplayTests.RunTo(GameManager.instance, 0);
        player = GameManager.instance.players[0];
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        player.transform.Find("Sidebar Left").GetComponent<SpriteRenderer>().GetPropertyBlock(block);
        Assert.Equal(new Color(0f, 0.5f, 1f), block.GetColor(Shader.PropertyToID("_BlendColor")));
        Assert.True(player.transform.Find("Hit Window") == null);
    }

    private static float Fade(SpriteRenderer renderer, string property)
    {
        // Reads the shader value the renderer's property block holds for the given name.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(block);
        return block.GetFloat(Shader.PropertyToID(property));
    }

    // Twelve notes a quarter beat apart from 2 s, the first four in two star power phrases.
    private SongEntry TwelveNotes()
    {
        // Twelve notes 96 ticks (0.25 s) apart from 2 s, cycling through lanes 0 to 4. The
        // 100-tick phrases at ticks 768 and 960 each cover two notes.
        return Song("ExpertSingle", Enumerable.Range(0, 12).Select(i => 768 + 96 * i + " " + i % 5).Concat(new[] { "768 S 2 100", "960 S 2 100" }).ToArray());
    }

    [Fact]
    public void TheComboMeterAndTheRockMeterFollowThePlayer()
    {
        GameManager game = GameplayTests.Load(TwelveNotes(), Profile(Instrument.Guitar, true));
        // At 2.6 s the bot has hit the notes at 2, 2.25 and 2.5 s.
        GameplayTests.RunTo(game, 2.6);
        ComboColor combo = game.players[0].comboMeter;
        HealthContainer rock = game.players[0].rockMeter;

        Assert.Equal("TensSprites 3", combo.TensRenderer.sprite.name);
        Assert.Null(combo.LeftRenderer.sprite);
        Assert.Equal(new Color(Palette.ComboOne.r, Palette.ComboOne.g, Palette.ComboOne.b, 0.85f), combo.TensRenderer.color);
        Assert.Equal(combo.TensRenderer.color, combo.BackgroundRenderer.color);
        Assert.True(rock.FullIndicator.activeSelf);
        Assert.Equal(rock.WarningColor, rock.BarRenderer.color);
        // The rock meter fill sits at 0.12 with the warning colour while it is full.
        Assert.Equal(0.12f, rock.FillTransform.localPosition.y, 4);

        // By 4.9 s all twelve notes and both phrases have passed, and the bot has activated star
        // power.
        GameplayTests.RunTo(game, 4.9);

        Assert.True(game.players[0].isStarPowerActive);
        Assert.Equal(("TensSprites 2", "LeftSprites 4"), (combo.TensRenderer.sprite.name, combo.LeftRenderer.sprite.name));
        Assert.Equal(new Color(Palette.ComboSpActive.r, Palette.ComboSpActive.g, Palette.ComboSpActive.b, 0.85f), combo.LeftRenderer.color);
        Assert.Equal(new Color(Palette.ComboSpActiveGlow.r, Palette.ComboSpActiveGlow.g, Palette.ComboSpActiveGlow.b, 0.85f), combo.RightRenderer.color);
        Assert.Equal((true, false), (rock.NormalStateObject.activeSelf, rock.FullIndicator.activeSelf));
        Assert.Equal(rock.EmptyColor, rock.BarRenderer.color);
        // With star power active, the bar shows the empty colour and the fill has risen to 0.48.
        Assert.Equal(0.48f, rock.FillTransform.localPosition.y, 4);
    }

    [Fact]
    public void AColourProfileReachesTheNotesAndTheStrikers()
    {
        Directory.CreateDirectory(Path.Combine(data, "Colors"));
        // Only three colours are overridden, so every other colour keeps its default value.
        File.WriteAllText(Path.Combine(data, "Colors", "mine.ini"), "[colors]\nguitarNoteGreen = #123456\nguitarStrikerCoverGreen = #ABCDEF\ndrumNoteCymYellow = #FF00FF\n");
        // Chosen by name before loading; Dispose resets colorProfile afterwards.
        SettingsController.colorProfile.CurrentValue = "mine";
        GameManager game = GameplayTests.Load(Song("ExpertSingle", new[] { "768 0" }), Profile(Instrument.Guitar, true));
        GameplayTests.RunTo(game, 1.5);

        Assert.Equal(new Color(0x12 / 255f, 0x34 / 255f, 0x56 / 255f), Part(Shown<NoteContainer>(game.players[0]).Single(), "Body").color);
        Assert.Equal(new Color(0xAB / 255f, 0xCD / 255f, 0xEF / 255f), ((Fret_Animator)game.players[0].neckController.fretAnimators[0]).fretRingTop.color);
        // A key absent from the profile keeps the default palette's colour.
        Assert.Equal(Palette.guitarNoteRed, game.players[0].noteRenderer.Palette.guitarNoteRed);

        game = GameplayTests.Load(Song("ExpertDrums", new[] { "768 2", "768 66" }), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 1.5);
        Assert.Equal(new Color(1f, 0f, 1f), Part(Shown<DrumsNoteContainer>(game.players[0]).Single(), "Body").color);
    }

    [Fact]
    public void GemsShowTheStarPowerColoursWhileStarPowerIsActive()
    {
        // Two bots, so player 1 is checked while both play the same chart.
        GameManager game = GameplayTests.Load(TwelveNotes(), Profile(Instrument.Guitar, true), Profile(Instrument.Guitar, true));
        // At 3.3 s star power is active and the next gem shows the active colours.
        GameplayTests.RunTo(game, 3.3);

        Assert.True(game.players[1].isStarPowerActive);
        NoteContainer next = Shown<NoteContainer>(game.players[1]).First();
        Assert.Equal((Palette.GuitarNoteSpActive, Palette.GuitarNoteAnimSpActive), (Part(next, "Body").color, Part(next, "Anim").color));
        Animator flame = game.players[1].neckController.flameAnimators[0];
        Assert.Equal((true, Palette.strikerFlameSP), (flame.IsPlaying, flame.CurrentColor));
    }

    [Fact]
    public void EachSixFretMirrorLayoutSwapsThePairOfFlamesItReads()
    {
        GameManager game = GameplayTests.Load(Song("ExpertGHLGuitar", new[] { "768 3" }), Profile(Instrument.GHLGuitar, true));
        GameplayTests.RunTo(game, 0);
        BaseNeckController neck = game.players[0].neckController;
        // A copy taken before mirroring, since each layout swaps entries of the neck's own list.
        Animator[] flames = neck.flameAnimators.ToArray();

        neck.MirrorLayoutTwo();
        // Each layout swaps only one pair, and the changes build on one another.
        Assert.Equal((flames[3], flames[1]), (neck.flameAnimators[1], neck.flameAnimators[3]));
        neck.MirrorLayoutThree();
        Assert.Equal((flames[3], flames[6]), (neck.flameAnimators[6], neck.flameAnimators[1]));
        neck.MirrorLayoutFour();
        Assert.Equal((flames[4], flames[0]), (neck.flameAnimators[0], neck.flameAnimators[4]));
        // After all three swaps, the seven flames are still seven distinct animators.
        Assert.Equal(7, neck.flameAnimators.Distinct().Count());
    }

    [Fact]
    public void TheDrumNecksLegacyPadsBounceTheirOwnPadAndTheKickHoldsEveryPad()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", new[] { "1536 1" }), Profile(Instrument.ProDrums, false));
        GameplayTests.RunTo(game, 1);
        BaseNeckController neck = game.players[0].neckController;

        // Legacy mask 4 picks the third pad; four frames give it time to rise above 0.01.
        neck.SetFretsLegacy(4);
        Engine.Frames(4, 1f / 60f);

        Assert.Equal(new[] { false, false, true, false }, neck.fretAnimators.Select(f => ((Fret_Animator)f).FretBody.transform.localPosition.y > 0.01f));
        neck.SetFretsLegacy((ushort)DrumAndBassFretFlags.AnySustain);
        // AnySustain anchors every pad, not just one.
        Assert.All(neck.fretAnimators, f => Assert.True(f.IsAnchored));
    }

    [Fact]
    public void TheDrumNecksRemapSwapsEachPadStruckTogether()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", new[] { "1536 1" }), Profile(Instrument.ProDrums, false));
        GameplayTests.RunTo(game, 1);
        BaseNeckController neck = game.players[0].neckController;

        neck.SetRemapOn();
        // With remap on, pads 1 and 4 come up as the second and fourth instead of the first and
        // third.
        neck.SetFretsModern(1 | 4);
        Engine.Frames(4, 1f / 60f);

        Assert.Equal(new[] { false, true, false, true }, neck.fretAnimators.Select(f => ((Fret_Animator)f).FretBody.transform.localPosition.y > 0.01f));
    }

    [Fact]
    public void DrumLanesAreColouredByTheirPadAndTheNotesResetEmptiesEveryCursor()
    {
        // Eight yellow notes 48 ticks apart inside a 336-tick lane from tick 768, then a red note
        // at 3 s.
        string[] notes = Enumerable.Range(0, 8).Select(i => 768 + 48 * i + " 2").Append("768 S 65 336").Append("1920 1").ToArray();
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 1.5);

        SpriteRenderer lane = Shown<SpriteRenderer>(game.players[0]).Single(r => r.transform.parent.name == "Lane(Clone)");
        // The lane takes its pad's tom colour at alpha 0.75.
        Assert.Equal(new Color(Palette.DrumNoteTomYellow.r, Palette.DrumNoteTomYellow.g, Palette.DrumNoteTomYellow.b, 0.75f), lane.color);
        Assert.Equal(X(1, 4), lane.transform.parent.localPosition.x);

        GameplayTests.RunTo(game, 3.5);
        DrumsNoteRenderer renderer = (DrumsNoteRenderer)game.players[0].noteRenderer;
        System.Reflection.FieldInfo[] cursors = { Cursor("laneCursor"), Cursor("activationCursor") };
        // Only activationCursor is forced to 1; laneCursor reaches 1 by 3.5 s on its own.
        cursors[1].SetValue(renderer, 1);
        Assert.Equal(new object[] { 1, 1 }, cursors.Select(c => c.GetValue(renderer)));
        // ResetNotes sets both renderer cursors back to 0.
        game.players[0].ResetNotes();
        Assert.Equal(new object[] { 0, 0 }, cursors.Select(c => c.GetValue(renderer)));
    }

    private static System.Reflection.FieldInfo Cursor(string name)
    {
        return typeof(DrumsNoteRenderer).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
    }

    [Fact]
    public void ALongDrumLaneStaysWhileAShorterOnePassesAndAFullLanePoolLeavesNoHitNoteShown()
    {
        // A 768-tick lane (2 s to 4 s) over nine red notes, and a 48-tick lane from tick 800 that
        // ends at tick 848, about 2.21 s.
        string[] notes = Enumerable.Range(0, 9).Select(i => 768 + 96 * i + " 1").Concat(new[] { "768 S 65 768", "800 S 65 48", "800 2", "848 2" }).ToArray();
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 3);
        // At 3 s only the long lane is shown, in the first pad lane.
        Assert.Equal(X(0, 4), Shown<SpriteRenderer>(game.players[0]).Single(r => r.transform.parent.name == "Lane(Clone)").transform.parent.localPosition.x);

        // Seventeen groups 24 ticks apart from tick 816, each with a 12-tick lane and notes,
        // without one "816 2", plus a note at tick 768. This fills the lane pool.
        notes = Enumerable.Range(0, 17).SelectMany(i => new[] { 816 + 24 * i + " S " + (i == 0 ? 65 : 66) + " 12", 816 + 24 * i + " 1", 816 + 24 * i + " 2", 828 + 24 * i + " 1" }).Where(e => e != "816 2").Append("768 1").ToArray();
        game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 1.9);
        int shown = Shown<DrumsNoteContainer>(game.players[0]).Length;
        GameplayTests.RunTo(game, 2.1);
        // When the note at 2 s is hit, exactly one container leaves even though the lane pool is
        // full.
        Assert.Equal(shown - 1, Shown<DrumsNoteContainer>(game.players[0]).Length);
    }

    [Fact]
    public void AKickIsDrawnInTheKickLayerFromItsFirstFrame()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", new[] { "768 0" }), Profile(Instrument.Drums, true));
        GameplayTests.RunTo(game, 0);
        // Runs up to 3600 frames (one minute at 60 fps) until the first container appears, so the
        // check below sees its first frame.
        for (int i = 0; i < 3600 && Shown<DrumsNoteContainer>(game.players[0]).Length == 0; i++)
        {
            Engine.Frame(1f / 60f);
        }

        Assert.Equal(SortingLayer.NameToID("Kick / Open Notes"), Shown<DrumsNoteContainer>(game.players[0]).Single().NoteSortingGroup.sortingLayerID);
    }

    [Fact]
    public void ARockMeterFailedAtOnceStaysGrey()
    {
        GameManager game = GameplayTests.Load(Song("ExpertSingle", Enumerable.Range(0, 11).Select(i => 768 + 12 * i + " " + i % 5).ToArray()), Profile(Instrument.Guitar, false));
        GameplayTests.RunTo(game, 1.9);
        // A single 0.5 s frame steps past all eleven notes (ticks 768 to 888) at once without
        // playing them.
        Engine.Frame(0.5f);

        Assert.True(game.players[0].health < 0f);
        // Health below zero turns the bar a fixed grey.
        Assert.Equal(new Color(0.15f, 0.15f, 0.15f), game.players[0].rockMeter.BarRenderer.color);
    }

    [Fact]
    public void AComboMeterTakesItsSchemeBeforeItShowsTheCombo()
    {
        TestWorld.Start();
        GameObject meter = new GameObject("Combo Meter");
        // Inactive while the fields are set, so the meter's first activation sees a full set of
        // renderers, sprites and palette.
        meter.SetActive(false);
        ComboColor combo = meter.AddComponent<ComboColor>();
        foreach (string part in new[] { "Background", "Tens", "Left", "Right" })
        {
            typeof(ComboColor).GetField(part + "Renderer").SetValue(combo, new GameObject(part).AddComponent<SpriteRenderer>());
        }
        // Eleven empty sprites, so a sprite lookup by digit has an entry for each digit.
        combo.TensSprites = combo.LeftSprites = combo.RightSprites = new Sprite[11];
        combo.Palette = Palette;
        meter.SetActive(true);
        Engine.Frame(1f / 60f);

        // On the first frame the tens digit takes ComboOne at alpha 0.85.
        Assert.Equal(new Color(Palette.ComboOne.r, Palette.ComboOne.g, Palette.ComboOne.b, 0.85f), combo.TensRenderer.color);
    }

    [Fact]
    public void ABeatPulseStaysOnItsBeatUntilTheNextOneComes()
    {
        GameManager game = GameplayTests.Load(Song("ExpertSingle", new[] { "768 0", "1152 1" }), Profile(Instrument.Guitar, true));
        BeatPulse pulse = game.gameObject.AddComponent<BeatPulse>();
        // Console.Error is captured so any error the pulse writes while running shows up in the
        // last assertion.
        TextWriter console = Console.Error;
        StringWriter errors = new StringWriter();
        Console.SetError(errors);

        GameplayTests.RunTo(game, 1.1);
        // The expected value uses the beat at 1 s and the 0.5 s beat length at 120 BPM, read at
        // the 1.1 s sample.
        float expected = (1f - (float)game.songTime) / 0.5f, early = pulse.NormalizedBeat;
        GameplayTests.RunTo(game, 4);
        Console.SetError(console);

        Assert.Equal(expected, early, 2);
        // Nothing must be written to the error stream between 1.1 and 4 s.
        Assert.Equal("", errors.ToString());
    }

    // A guitar song whose strikers are 1, 1.1 ... 1.4 wide, so that a mirror shows which scale went where.
    private static GameManager LoadWithFretScales(SongEntry song, PlayerProfile profile)
    {
        Boot.Start(song, profile);
        // The loaded prefab is changed in memory before the scene is built, so the new neck's
        // strikers take these scales.
        BaseFretAnimator[] frets = Resources.Load<GameObject>("Prefabs/Gameplay/Players/Guitar Player 1").GetComponent<NeckController>().fretAnimators;
        for (int i = 0; i < frets.Length; i++)
        {
            // Scales 1, 1.1, 1.2, 1.3 and 1.4 from the first striker to the last.
            frets[i].transform.localScale = new Vector3(1f + i * 0.1f, 1f, 1f);
        }
        SceneManager.LoadScene("Gameplay");
        Engine.Frame(1f / 60f);
        return GameManager.instance;
    }

    private sealed class Near : System.Collections.Generic.IEqualityComparer<float>
    {
        private readonly float tolerance;

        public Near(float tolerance)
        {
            this.tolerance = tolerance;
        }

        /// <summary>
        /// Equal within the tolerance, so positions with float rounding still match.
        /// </summary>
        public bool Equals(float a, float b) => Math.Abs(a - b) <= tolerance;

        /// <summary>
        /// A constant hash keeps any two values that are near each other in the same bucket.
        /// </summary>
        public int GetHashCode(float value) => 0;
    }
}
