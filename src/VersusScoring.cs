/*
 * Collects end-of-song statistics for four player slots and derives team totals, star counts and
 * the versus winner from them. UpdateFromPlayers fills the shared static PlayerStats array from
 * the live players and the chart's sections, and ReplaceWithRemotePlayer swaps in stats received
 * for a remote slot. RefreshTeamTotals then sums the playing slots, assigns stars through
 * CalculateStars and calls MarkVersusWinner. Slot i of PlayerStats is read alongside
 * GlobalVariables.instance.CHPlayerList[i] throughout. EnsurePlayerStats creates the array lazily,
 * so methods that skip it expect it to exist already.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StrikeCore;
using UnityEngine.SceneManagement;

public static class VersusScoring
{
    public static int TeamScore { get; private set; }
    public static int TeamCombo { get; private set; }
    public static int TeamStars { get; private set; }
    public static string[] SectionNames { get; private set; }
    public static StrikeCore.PlayerStats[] PlayerStats { get; private set; }
    public delegate int PlayerScoreSelector(StrikeCore.PlayerStats stats);


    /// <summary>
    /// Adds the selector's value for each slot that is non-null, not remote and marked playing, so
    /// remote players never count toward the total.
    /// </summary>
    public static int SumNonRemoteScores(PlayerScoreSelector selector)
    {
        int total = 0;

        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (PlayerStats[i] != null && !PlayerStats[i].isRemotePlayer && GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                total += selector(PlayerStats[i]);
            }
        }
        return total;
    }

    /// <summary>
    /// Counts the thresholds the score reaches, stopping at the first one it misses and capping at
    /// 9; threshold k is ceil(baseScore * StepMultipliers[k]), so baseScore 1000 with a multiplier
    /// of 0.25 would need 250. StepMultipliers must hold at least nine entries.
    /// </summary>
    public static int CalculateStars(int score, int baseScore)
    {
        int stars;
        for (stars = 0; (stars < 9) && (score >= Mathf.CeilToInt(baseScore * StarProgress.StepMultipliers[stars])); stars++)
        {
        }
        return stars;
    }


    /// <summary>
    /// True only when the number of playing slots with IsFC equals playerCount; a playing slot with
    /// null stats would throw here.
    /// </summary>
    public static bool AllPlayersFullCombo()
    {
        int count = 0;
        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying && PlayerStats[i].IsFC)
            {
                count++;
            }
        }
        return count == GlobalVariables.instance.playerCount;
    }

    /// <summary>
    /// Averages Accuracy over playing slots: players at 90 and 80 give 170 / (2 * 100) * 100 = 85.
    /// </summary>
    public static byte AverageAccuracy()
    {
        int tempAccuracy = 0;
        int tempPlayerCount = 0;

        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                tempPlayerCount++;
                tempAccuracy += PlayerStats[i].Accuracy;
            }
        }

        return (byte)(((float)tempAccuracy / (tempPlayerCount * 100)) * 100);
    }


    /// <summary>
    /// Only the first call allocates; later calls keep every existing entry, including remote stats
    /// swapped in.
    /// </summary>
    private static void EnsurePlayerStats()
    {
        if (PlayerStats == null)
        {
            PlayerStats = new StrikeCore.PlayerStats[4];
            for (int i = 0; i < PlayerStats.Length; i++)
            {
                PlayerStats[i] = new StrikeCore.PlayerStats();
            }
        }
    }

    public static void ReplaceWithRemotePlayer(PlayerProfile2 remoteProfile)
    {
        EnsurePlayerStats();

        // The old entry is kept so its locally computed chartBaseScore carries over onto the
        // received stats object, which becomes the slot's entry and is then modified in place.
        StrikeCore.PlayerStats oldStats = PlayerStats[remoteProfile.PlayerSlot];

        PlayerStats[remoteProfile.PlayerSlot] = remoteProfile.PlayerStats;

        PlayerStats[remoteProfile.PlayerSlot].chartBaseScore = oldStats.chartBaseScore;
        PlayerStats[remoteProfile.PlayerSlot].isRemotePlayer = true;
    }

    public static void UpdateFromPlayers(Chart chart, BasePlayer[] players)
    {
        List<SongSection> sections = chart.Sections;

        EnsurePlayerStats();

        // If we have an "_endofsong" event, that means the notes were written by a legacy vocal chart
        // (i.e. a chart containing phrase markers)
        // As such, we don't actually want to include the marker
        if (chart.Sections[chart.Sections.Count - 1].Name.Equals("_endofsong", StringComparison.OrdinalIgnoreCase))
        {
            // Builds a copy without the last section so chart.Sections itself is left unchanged.
            sections = new List<SongSection>(chart.Sections.Count - 1);

            for (int i = 0; i < chart.Sections.Count - 1; i++)
            {
                sections.Add(chart.Sections[i]);
            }
        }

        SectionNames = new string[sections.Count];
        for (int i = 0; i < SectionNames.Length; i++)
        {
            SectionNames[i] = sections[i].Name;
        }

        for (int i = 0; i < players.Length; i++)
        {
            BasePlayer player = players[i];

            // players[i] fills PlayerStats[i], so both arrays share slot order.
            if ((player != null) && player.playerStuff.isPlaying)
            {
                if (!player.playerStuff.playerProfile.isRemotePlayer)
                {
                    PlayerStats[i] = player.BuildPlayerStats(sections);
                }
                else
                {
                    // A remote slot keeps the stats set by ReplaceWithRemotePlayer; only its flag
                    // is set again.
                    PlayerStats[i].isRemotePlayer = true;
                }

                Chart.Instrument2 soloInstrument = player.playerStuff.playerProfile.ChartInstrument;
                // Pro drums are looked up on the Drums track, whose star power phrases are then
                // counted.
                if (player.playerStuff.playerProfile.ChartInstrument == Chart.Instrument2.ProDrums)
                {
                    soloInstrument = Chart.Instrument2.Drums;
                }
                ChartParser track = chart.GetTrack(soloInstrument, player.playerStuff.playerProfile.ChartDifficulty);
                PlayerStats[i].chartBaseScore = player.CalculateBaseScore();

                PlayerStats[i].totalStarPowers = track.StarPowerPhrases.Count;
            }
        }
    }

    /// <summary>
    /// First pass finds the highest TotalScore among playing slots, second flags every playing slot
    /// equal to it, so ties produce several winners and all-zero scores make every playing slot a
    /// winner. Non-playing slots keep their old flag.
    /// </summary>
    public static void MarkVersusWinner()
    {
        int highestScore = 0;

        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                if (highestScore < PlayerStats[i].TotalScore)
                {
                    highestScore = PlayerStats[i].TotalScore;
                }
            }
        }

        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                PlayerStats[i].versusWinner = highestScore == PlayerStats[i].TotalScore;
            }
        }
    }

    public static void RefreshTeamTotals()
    {
        EnsurePlayerStats();
        int tempBaseScore = 0;
        int tempSoloBonus = 0;

        TeamCombo = 0;
        TeamScore = 0;

        for (int i = 0; i < PlayerStats.Length; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                TeamScore += PlayerStats[i].score;
                TeamCombo += PlayerStats[i].combo;

                tempBaseScore += PlayerStats[i].chartBaseScore;
                tempSoloBonus += PlayerStats[i].soloScore;

                PlayerStats[i].stars = CalculateStars(PlayerStats[i].score, PlayerStats[i].chartBaseScore);
            }
        }

        // Stars come from combined score against combined base before solo bonuses are added:
        // scores 300 and 500 with bases 400 and 600 give CalculateStars(800, 1000), then solo
        // scores of 50 raise TeamScore to 850 without changing TeamStars.
        TeamStars = CalculateStars(TeamScore, tempBaseScore);
        TeamScore += tempSoloBonus;

        MarkVersusWinner();
        bool hasWinner = false;
        // Scans every slot, playing or not, for a winner flag; finding none only triggers
        // diagnostic logging of each playing slot's score.
        foreach (var stat in PlayerStats)
        {
            if (stat.versusWinner)
            {
                hasWinner = true;
                break;
            }
        }

        if (!hasWinner)
        {
            Debug.Log("No Winner for " + GlobalVariables.instance.trackMetaData.Name_StrippedTags + "!");
            for (int j = 0; j < PlayerStats.Length; j++)
            {
                if (GlobalVariables.instance.CHPlayerList[j].isPlaying)
                {
                    Debug.Log(string.Format("Player {0} Score: {1} isWinner: {2}", j + 1, PlayerStats[j].TotalScore, PlayerStats[j].versusWinner));
                }
            }
        }
    }
}
