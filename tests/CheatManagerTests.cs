/*
 * Drives CheatManager with simulated button presses on player one's controller, one frame down and
 * one frame up per button. The tests check that a sequence fires its callback once when finished,
 * restarts on a wrong button, and can be removed or disabled, and that freed indices are reused.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

public class CheatManagerTests
{
    // The cheat manager with player one on controller 0 and three empty slots.
    private static CheatManager StartCheats()
    {
        // Four player slots are filled, but only slot 0 gets a controller, so every press in these
        // tests comes from player index 0.
        GlobalVariables globals = TestWorld.Start();
        for (int i = 0; i < 4; i++)
        {
            // The callback's argument is the player index, which is why the fired lists hold 0.
            globals.CHPlayerList.Add(new CHPlayer { playerIndex = i, rewiredPlayer = i == 0 ? ReInput.players.GetPlayer(0) : null });
        }
        return new GameObject("Cheat Manager").AddComponent<CheatManager>();
    }

    // Presses and releases each button in turn, a frame each.
    private static void Press(params int[] actions)
    {
        Player player = ReInput.players.GetPlayer(0);
        foreach (int action in actions)
        {
            player.SetButton(action, true);
            // Each press and each release gets its own frame at 60 fps, so the manager sees a
            // separate rising edge for every button, repeated ones included.
            Engine.Frame(1f / 60f);
            player.SetButton(action, false);
            Engine.Frame(1f / 60f);
        }
    }

    [Fact]
    public void ASequenceFiresOnceAndAWrongButtonStartsItOver()
    {
        CheatManager cheats = StartCheats();
        List<int> fired = new List<int>();
        cheats.RegisterCheat("Code", new[] { 5, 5, 14, 14, 1, 2 }, p => fired.Add(p));

        Press(5, 5, 14, 14, 1);
        Assert.Empty(fired);
        Press(2);
        Assert.Equal(new[] { 0 }, fired);
        // The stray 3 after 5, 5, 14 throws the sequence back to the start, so the 14, 1, 2 that
        // follow complete nothing.
        Press(5, 5, 14, 3, 14, 1, 2);
        Assert.Single(fired);
        Press(5, 5, 14, 14, 1, 2);
        Assert.Equal(new[] { 0, 0 }, fired);
    }

    [Fact]
    public void ARemovedCheatStopsFiringAndTheOthersKeepTheirIndices()
    {
        CheatManager cheats = StartCheats();
        List<string> fired = new List<string>();
        int a = cheats.RegisterCheat("A", new[] { 1, 2 }, p => fired.Add("A"));
        cheats.RegisterCheat("B", new[] { 3, 4 }, p => fired.Add("B"));
        int c = cheats.RegisterCheat("C", new[] { 5, 6 }, p => fired.Add("C"));

        // A is removed and C disabled, so of the three sequences pressed only B fires. Once C is
        // re-enabled it fires again.
        cheats.RemoveCheat(a);
        cheats.SetCheatEnabled(c, false);
        Press(1, 2, 5, 6, 3, 4);
        Assert.Equal(new[] { "B" }, fired);
        cheats.SetCheatEnabled(c, true);
        Press(5, 6);
        Assert.Equal(new[] { "B", "C" }, fired);
        // Registering after the removal gets back A's freed index, while B and C kept their
        // original indices.
        Assert.Equal(a, cheats.RegisterCheat("D", new[] { 7, 8 }, p => fired.Add("D")));
    }

    [Fact]
    public void AOneButtonCheatFiresEachTime()
    {
        CheatManager cheats = StartCheats();
        int count = 0;
        cheats.RegisterCheat("Star", new[] { 7 }, p => count++);

        // A one-button sequence completes on every press, so two presses give two calls.
        Press(7, 7);
        Assert.Equal(2, count);
    }
}
