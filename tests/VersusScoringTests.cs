/*
 * Plays two guitar players' stats on a loaded chart into the static VersusScoring and checks what
 * it derives: per-player base score, stars, full combo and accuracy, then team score, combo and
 * stars after RefreshTeamTotals. TwoPlayers fills four profile slots but builds BasePlayers for
 * only the first two. The tests that read player stats first call TestWorld.Start and
 * UpdateFromPlayers, and the remote test then swaps one slot's stats.
 */
using Rewired;
using StrikeCore;
using UnityEngine;
using Xunit;

public class VersusScoringTests
{
    private static BasePlayer[] TwoPlayers(GlobalVariables globals, Chart chart)
    {
        // The array has four entries, but entries 2 and 3 stay null; playerCount of 2 matches the
        // two players built.
        BasePlayer[] players = new BasePlayer[4];
        for (int i = 0; i < 4; i++)
        {
            CHPlayer slot = new CHPlayer { playerIndex = i, playerProfile = new PlayerProfile { instrument = Instrument.Guitar } };
            globals.CHPlayerList.Add(slot);
            if (i < 2)
            {
                // Only the first two slots get a Rewired player and a BasePlayer whose notes come
                // from the chart.
                slot.rewiredPlayer = ReInput.players.GetPlayer(i);
                players[i] = new GameObject("Player " + i).AddComponent<BasePlayer>();
                players[i].playerStuff = slot;
                players[i].notes = ChartProcessor.BuildPlayerTrack(players[i], chart).Notes;
            }
        }
        globals.playerCount = 2;
        return players;
    }

    [Fact]
    public void ResultsComeFromThePlayersStats()
    {
        GlobalVariables globals = TestWorld.Start();
        Chart chart = ChartTests.Load();
        BasePlayer[] players = TwoPlayers(globals, chart);
        int baseScore = players[0].CalculateBaseScore();
        // Exactly twice the 750 base score, which is expected to give 4 stars.
        players[0].score = baseScore * 2;
        players[0].notesHitCount = 13;
        players[0].highestCombo = 14;
        players[0].challengeScore = 300;
        // Ceil(375) - 1 = 374, one point under half of the 750 base score; it is expected to give
        // 1 star.
        players[1].score = Mathf.CeilToInt(baseScore * 0.5f) - 1;
        players[1].notesHitCount = 7;
        players[1].highestCombo = 5;

        VersusScoring.UpdateFromPlayers(chart, players);
        VersusScoring.RefreshTeamTotals();

        Assert.Equal(50 * 15, baseScore);
        Assert.Equal(new[] { "Intro Part", "Verse" }, VersusScoring.SectionNames);
        StrikeCore.PlayerStats first = VersusScoring.PlayerStats[0], second = VersusScoring.PlayerStats[1];
        Assert.Equal(baseScore, first.chartBaseScore);
        Assert.Equal(1, first.totalStarPowers);
        Assert.Equal(4, first.stars);
        Assert.Equal(1, second.stars);
        Assert.True(first.IsFC);
        Assert.False(second.IsFC);
        Assert.Equal(100, first.Accuracy);
        Assert.Equal(53, second.Accuracy);
        // (100 + 53) / 2 = 76.5, expected back as 76.
        Assert.Equal(76, VersusScoring.AverageAccuracy());
        Assert.False(VersusScoring.AllPlayersFullCombo());
        Assert.Equal(1, VersusScoring.SumNonRemoteScores(stats => stats.IsFC ? 1 : 0));
        // The team score adds the first player's challenge score of 300 to both players' scores.
        Assert.Equal(first.score + second.score + 300, VersusScoring.TeamScore);
        // 19 is the sum of the two highest combos, 14 + 5.
        Assert.Equal(19, VersusScoring.TeamCombo);
        Assert.Equal(VersusScoring.CalculateStars(first.score + second.score, 2 * baseScore), VersusScoring.TeamStars);
        Assert.True(first.versusWinner);
        Assert.False(second.versusWinner);
        Assert.Equal(first.TotalScore + second.TotalScore, VersusScoring.SumNonRemoteScores(stats => stats.TotalScore));
        // Marking every note hit for the second player turns AllPlayersFullCombo true without
        // another update.
        second.notesHit = second.totalNotes;
        Assert.True(VersusScoring.AllPlayersFullCombo());
    }

    [Fact]
    public void StarsFollowTheStepMultipliers()
    {
        // Stars follow the ratio of score to base score: 0.099 gives 0 and 0.1 gives 1, and 1.999
        // still gives 3, while 1500 of 750 in the first test gives 4.
        Assert.Equal(0, VersusScoring.CalculateStars(99, 1000));
        Assert.Equal(1, VersusScoring.CalculateStars(100, 1000));
        Assert.Equal(3, VersusScoring.CalculateStars(1999, 1000));
        Assert.Equal(9, VersusScoring.CalculateStars(6000, 1000));
    }

    [Fact]
    public void RemotePlayerStatsReplaceTheSlotButKeepTheBaseScore()
    {
        GlobalVariables globals = TestWorld.Start();
        Chart chart = ChartTests.Load();
        BasePlayer[] players = TwoPlayers(globals, chart);
        VersusScoring.UpdateFromPlayers(chart, players);
        int baseScore = VersusScoring.PlayerStats[1].chartBaseScore;

        // The remote profile claims slot 1; its stats object replaces that slot's, takes over the
        // old chartBaseScore and is marked remote, so SumNonRemoteScores counts only player 0.
        PlayerProfile2 remote = new PlayerProfile2 { PlayerSlot = 1 };
        remote.PlayerStats.score = 1234;
        VersusScoring.ReplaceWithRemotePlayer(remote);

        Assert.Same(remote.PlayerStats, VersusScoring.PlayerStats[1]);
        Assert.Equal(baseScore, remote.PlayerStats.chartBaseScore);
        Assert.True(remote.PlayerStats.isRemotePlayer);
        Assert.Equal(VersusScoring.PlayerStats[0].score, VersusScoring.SumNonRemoteScores(stats => stats.score));
    }
}
