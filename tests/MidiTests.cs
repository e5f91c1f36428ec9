/*
 * Each test builds its setup through the helpers below. MidiDeviceList simulates plugging and
 * unplugging devices and sends raw MIDI status bytes. Every hit is followed by at least one Engine
 * frame so the MIDI manager can turn it into input. Pad presses are read back as buttons on
 * Rewired player 0. The setup menu is driven by the same presses the pause menu tests use, and a
 * YAML profile saved by one run is read back after a fresh start.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using StrikeCore;
using TMPro;
using UnityEngine;
using Xunit;
using static Parts;

// MIDI drum kits: a kit assigned to a player feeds its pads as velocity axes to a played drums song, follows the kit
// through hot-plugging, and is set up in the MIDI setup menu (device, quick setup, learned mappings, thresholds) with a
// YAML profile in the data folder.
public class MidiTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new MidiTests for each test, so each test gets its own song fixture, and
    /// Dispose releases it.
    /// </summary>
    private readonly GhlAndDrumsTests songs = new GhlAndDrumsTests();

    public void Dispose()
    {
        songs.Dispose();
    }

    private static Player Input => ReInput.players.GetPlayer(0);

    private static CHPlayer Player(int index) => GlobalVariables.instance.CHPlayerList[index];

    // A note-on from the kit (channel 10), then a frame.
    private static void Hit(string kit, byte note, byte velocity = 100)
    {
        // 0x99 is the MIDI note-on status 0x90 combined with channel index 9, since channels are
        // counted from zero on the wire.
        MidiDeviceList.Send(kit, 0x99, note, velocity);
        Engine.Frame(1f / 60f);
    }

    private static void HitAt(GameManager game, double time, byte note, byte velocity)
    {
        // Stops 0.03 s before the note's time; the frame inside Hit and the extra frame here then
        // let the game process the hit.
        GameplayTests.RunTo(game, time - 0.03);
        Hit("Kit", note, velocity);
        Engine.Frame(1f / 60f);
    }

    // Two drum players without a song, the kits plugged in and the MIDI manager started.
    private static void Kits(params string[] kits)
    {
        Boot.Start(null, Boot.Profile(Instrument.Drums, Difficulty.Expert, false), Boot.Profile(Instrument.Drums, Difficulty.Expert, false));
        foreach (string kit in kits)
        {
            // Plug order sets the device index: the first kit is 0 and the second is 1, which the
            // reassignment tests rely on.
            MidiDeviceList.Plug(kit);
        }
        Engine.Frame(1f / 60f);
    }

    private static void Assign(CHPlayer player, int device)
    {
        // Both the profile value and the manager's assignment are set; the tests later read the
        // profile value to see where hot-plugging moved the device.
        player.playerProfile.midiDevice.CurrentValue = device;
        MIDIInputManager.Instance.AssignDevice(player, device);
    }

    [Fact]
    public void NoteOnsOfTheAssignedKitArePadsWithVelocityThatDrumsPlayerJudges()
    {
        string notes = GhlAndDrumsTests.Chart("768 1", "768 40", "1152 2", "1152 66", "1152 35", "1536 3", "1536 42", "1920 4", "2304 0");
        PlayerProfile profile = Boot.Profile(Instrument.ProDrums, Difficulty.Expert, false);
        profile.midiDevice.CurrentValue = 0;
        profile.dynamicsThreshold.CurrentValue = 50;
        GameManager game = GameplayTests.Load(songs.Song("ExpertDrums", notes), profile);
        // Plugged as the only device, the kit gets index 0, which matches the midiDevice already
        // set on the profile.
        MidiDeviceList.Plug("Kit");
        MIDIInputManager.Instance.AssignDevice(Player(0), 0);
        GameplayTests.RunTo(game, 0);
        DrumsPlayer player = (DrumsPlayer)game.players[0];

        // Velocities fall on both sides of the dynamics threshold of 50 set above: 25 is below it,
        // and the rest are above it.
        HitAt(game, 2, 38, 25);
        HitAt(game, 3, 22, 127);
        HitAt(game, 4, 45, 127);
        HitAt(game, 5, 41, 90);
        HitAt(game, 6, 36, 100);

        Assert.Equal(5, player.notesHitCount);
        Assert.Equal(1, player.tapScore);
        Assert.Equal(1, player.strumScore);
        Assert.Equal(0, player.overstrums);
        // By the end of the run, a profile named after the device exists under
        // persistentDataPath/MIDI Profiles.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "MIDI Profiles", "Kit.yaml")));
    }

    [Fact]
    public void AKitThatMovesInTheDeviceListWhenAnotherIsUnpluggedAndPluggedBackIsReassignedAndAnUnpluggedKitIsReleased()
    {
        GameManager game = GameplayTests.Load(songs.Song("ExpertDrums", GhlAndDrumsTests.Chart("768 1", "1152 1", "1536 1")), Boot.Profile(Instrument.Drums, Difficulty.Expert, false));
        MidiDeviceList.Plug("Other Kit");
        // Other Kit is plugged first, so Kit is device 1.
        MidiDeviceList.Plug("Kit");
        Assign(Player(0), 1);
        GameplayTests.RunTo(game, 1);

        // Unplugging the earlier device shifts Kit down to index 0; the profile must follow it and
        // the next hit must still count.
        MidiDeviceList.Unplug("Other Kit");
        HitAt(game, 2, 38, 100);
        Assert.Equal(0, Player(0).playerProfile.midiDevice.CurrentValue);
        // Plugging at position 0 puts Other Kit back in front, so Kit returns to index 1.
        MidiDeviceList.Plug("Other Kit", 0);
        HitAt(game, 3, 38, 100);
        Assert.Equal(1, Player(0).playerProfile.midiDevice.CurrentValue);
        // Unplugging the assigned kit itself releases it: midiDevice drops to -1 and no player
        // owns "Kit".
        MidiDeviceList.Unplug("Kit");
        Engine.Frame(1f / 60f);

        Assert.Equal(2, game.players[0].notesHitCount);
        Assert.Equal(-1, Player(0).playerProfile.midiDevice.CurrentValue);
        Assert.Null(MIDIInputManager.Instance.GetPlayerByDevice("Kit"));
    }

    private static MIDISetupMenu Menu()
    {
        GameObject root = new GameObject("MIDI Setup");
        MIDISetupMenu menu = root.AddComponent<MIDISetupMenu>();
        // Rows 0–9 are the labels the test reads; row 0 shows the chosen device and row 1 the
        // velocity threshold.
        menu.textObjects = Enumerable.Range(0, 10).Select(i => Child<TextMeshProUGUI>(root, "Row " + i)).ToArray();
        GameObject panel = Child(root, "Note Detection");
        Set(menu, "NoteDetectionPanel", panel.transform);
        Set(menu, "NoteDetectionInstructions", Child<TextMeshProUGUI>(panel, "Instructions"));
        Set(menu, "DetectedNoteDisplay", Child<TextMeshProUGUI>(panel, "Detected Note"));
        PlayerProfileMenu profiles = Child<PlayerProfileMenu>(root, "Profile Menu");
        profiles.enabled = false;
        Set(menu, "profileMenu", profiles);
        menu.ShowMainMenuForPlayer(Player(0));
        // One frame runs before returning, so the menu is showing player 0's main menu when the
        // first press arrives.
        Engine.Frame(1f / 60f);
        return menu;
    }

    private static void Press(int action, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            PauseMenuTests.Press(action);
        }
    }

    private static MIDIInputManager.NoteMapping[] Mappings(string pad)
    {
        return MIDIInputManager.Instance.GetNoteMappings(Player(0), pad).ToArray();
    }

    [Fact]
    public void TheSetupMenuChoosesTheKitSetsItUpLearnsAndRemovesMappingsAndSetsTheThresholdsAndTheProfileLoadsBack()
    {
        Kits("Kit");
        MIDISetupMenu menu = Menu();
        // With no device chosen, only the device entry is listed; once a kit is chosen there are
        // five entries.
        Assert.Equal(new[] { "Input Device" }, menu.menuStrings);
        Press(BaseMenu.SubmitAction);
        Assert.Equal("<None>", menu.textObjects[0].text);
        // Up, not Down, moves from <None> to the plugged kit.
        Press(BaseMenu.UpAction);
        Assert.Equal("<Kit>", menu.textObjects[0].text);
        Press(BaseMenu.SubmitAction);
        Assert.Equal(Player(0), MIDIInputManager.Instance.GetPlayerByDevice("Kit"));
        Assert.Equal(5, menu.menuStrings.Length);

        Press(BaseMenu.DownAction);
        // The first Submit shows the reset warning, and the next one confirms it.
        Press(BaseMenu.SubmitAction);
        Assert.Equal("This will reset your MIDI mappings.", menu.GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.name == "Instructions").text);
        Press(BaseMenu.SubmitAction);
        // Pads are learned in the order hit, so 38 becomes the Red Pad, 48 (second) the Yellow Pad
        // and 35 (fifth) the Kick Pad; Start gets no note.
        foreach (byte note in new byte[] { 38, 48, 45, 41, 35, 22, 51, 49 })
        {
            Hit("Kit", note);
            Hit("Kit", note);
        }
        Assert.Equal(35, Mappings("Kick Pad").Single().NoteNumber);
        Assert.Equal(48, Mappings("Yellow Pad").Single().NoteNumber);
        Assert.Empty(Mappings("Start"));

        Press(BaseMenu.DownAction);
        Press(BaseMenu.SubmitAction);
        // Four Downs reach the fifth pad, the kick, whose only mapping is Pad 35.
        Press(BaseMenu.DownAction, 4);
        Press(BaseMenu.SubmitAction);
        Assert.Equal(new[] { "Pad 35", "Add New Mapping" }, menu.menuStrings);
        Press(BaseMenu.DownAction);
        Press(BaseMenu.SubmitAction);
        // Add New Mapping learns the next note hit, here 36.
        Hit("Kit", 36);
        Hit("Kit", 36);
        Assert.Equal("Note Number: 36", menu.menuStrings[0]);
        Press(BaseMenu.DownAction);
        Press(BaseMenu.SubmitAction);
        // These presses set the new mapping's thresholds; after reloading they come back as
        // velocity 15 and over-hit 0.02.
        Press(BaseMenu.UpAction, 5);
        Press(BaseMenu.SubmitAction);
        Press(BaseMenu.DownAction);
        Press(BaseMenu.SubmitAction);
        Press(BaseMenu.UpAction, 4);
        Press(BaseMenu.SubmitAction);
        Assert.Equal("Velocity Threshold: 15", menu.textObjects[1].text);
        Press(BaseMenu.CancelAction);
        Press(BaseMenu.SubmitAction);
        // These presses remove the Pad 35 mapping, leaving 36 as the kick's only note.
        Press(BaseMenu.DownAction, 3);
        Press(BaseMenu.SubmitAction);
        Assert.Equal(new[] { "Pad 36", "Add New Mapping" }, menu.menuStrings);
        Press(BaseMenu.CancelAction, 2);

        Press(BaseMenu.DownAction, 3);
        Press(BaseMenu.SubmitAction);
        // Six Ups on the thresholds entry bring the profile's dynamics threshold to 70, and Cancel
        // then closes the menu.
        Press(BaseMenu.UpAction, 6);
        Press(BaseMenu.SubmitAction);
        Press(BaseMenu.CancelAction);
        Assert.Equal(70, Player(0).playerProfile.dynamicsThreshold.CurrentValue);
        Assert.False(menu.enabled);

        // A fresh start and reassignment read the saved YAML profile back, so the learned and
        // edited mappings return.
        Kits("Kit");
        Assign(Player(0), 0);
        MIDIInputManager.NoteMapping kick = Mappings("Kick Pad").Single();
        Assert.Equal(36, kick.NoteNumber);
        Assert.Equal(15, kick.Velocity);
        // Compared to four decimal places, because the value is stored as a float.
        Assert.Equal(0.02f, kick.OverHitThreshold, 4);
        Assert.Equal(38, Mappings("Red Pad").Single().NoteNumber);
    }

    [Fact]
    public void AProfileWithoutMappingsGetsTheDefaultsWhoseKickIsNotTheYellowTomsNote()
    {
        Kits("Kit");
        // A profile that holds only the device name has no mappings, so the defaults apply.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "MIDI Profiles")).FullName, "Kit.yaml"), "DeviceName: Kit\n");
        Assign(Player(0), 0);

        // With the defaults, 48 presses button 2 but not button 4; after a frame, 36 presses
        // button 4, so the two notes land on different pads.
        Hit("Kit", 48);
        Assert.True(Input.GetButtonDown(2));
        Assert.False(Input.GetButton(4));
        Engine.Frame(1f / 60f);
        Hit("Kit", 36);
        Assert.True(Input.GetButtonDown(4));
    }

    [Fact]
    public void ASecondTriggerWithinTheOverHitThresholdIsIgnored()
    {
        Kits("Kit");
        Assign(Player(0), 0);
        MIDIInputManager.Instance.SetNoteMappings(Player(0), MIDIInputManager.RedPad, new System.Collections.Generic.List<MIDIInputManager.NoteMapping>
        {
            new MIDIInputManager.NoteMapping { NoteNumber = 38, Velocity = 10, OverHitThreshold = 0.05f }
        });
        Engine.Frames(6, 1f / 60f);

        // Hit 1 and hit 2 are two frames apart (2/60 ≈ 0.033 s, under the 0.05 s over-hit
        // threshold), so the second is ignored; hit 3 comes four frames after hit 2 (≈ 0.067 s)
        // and counts.
        Hit("Kit", 38);
        bool first = Input.GetButtonDown(1);
        Engine.Frame(1f / 60f);
        Hit("Kit", 38);
        bool overHit = Input.GetButton(1);
        Engine.Frames(3, 1f / 60f);
        Hit("Kit", 38);

        Assert.True(first);
        Assert.False(overHit);
        Assert.True(Input.GetButtonDown(1));
    }

    [Fact]
    public void NoteOffsAndZeroVelocityNoteOnsAreNoHits()
    {
        Kits("Kit");
        Assign(Player(0), 0);

        // 0x89 is a note-off on channel 10, and by MIDI convention a note-on with velocity 0 also
        // counts as a note-off.
        MidiDeviceList.Send("Kit", 0x89, 38, 64);
        MidiDeviceList.Send("Kit", 0x99, 45, 0);
        Engine.Frame(1f / 60f);
        Assert.False(Input.GetButton(1) || Input.GetButton(3));
        // No frame runs here; the note-off sent after the note-on must not replace it, so the
        // latest hit still has velocity 100.
        MIDIInputManager.Instance.SetPlayerActive(Player(0), false);
        MidiDeviceList.Send("Kit", 0x99, 38, 100);
        MidiDeviceList.Send("Kit", 0x89, 38, 64);

        Assert.Equal(100, MIDIInputManager.Instance.TakeLatestHit(Player(0)).Velocity);
    }

    [Fact]
    public void WhenAKitIsUnpluggedEveryPlayerIsCheckedThoughAnotherIsReassigned()
    {
        // Kit A is index 0 and Kit B is index 1; player 0 takes Kit B and player 1 takes Kit A.
        Kits("Kit A", "Kit B");
        Assign(Player(0), 1);
        Assign(Player(1), 0);

        // Unplugging Kit A moves Kit B to index 0 and player 0 follows it, but player 1 still has
        // to be checked and released.
        MidiDeviceList.Unplug("Kit A");
        Engine.Frame(1f / 60f);

        Assert.Equal(0, Player(0).playerProfile.midiDevice.CurrentValue);
        Assert.Equal(Player(0), MIDIInputManager.Instance.GetPlayerByDevice("Kit B"));
        Assert.Equal(-1, Player(1).playerProfile.midiDevice.CurrentValue);
        Assert.Null(MIDIInputManager.Instance.GetPlayerByDevice("Kit A"));
    }
}
