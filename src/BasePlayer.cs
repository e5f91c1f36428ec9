using System.Collections.Generic;
using UnityEngine;

// The player component of one highway: its chart notes and the counters its results are built from.
public class BasePlayer : MonoBehaviour
{
    public CHPlayer playerStuff;

    public List<Note> notes = new List<Note>();

    public int score;

    public int highestCombo;

    public int notesHitCount;

    public int overstrums;

    public int challengeScore;

    public int starPowerActivations;

    public float timeInStarPower;

    public StrikeCore.PlayerStats BuildPlayerStats(List<SongSection> sections)
    {
        return new StrikeCore.PlayerStats
        {
            score = score,
            soloScore = challengeScore,
            combo = highestCombo,
            notesHit = notesHitCount,
            totalNotes = notes.Count,
            overstrums = overstrums,
            activations = starPowerActivations,
            timeInSP = (int)(timeInStarPower * 100f),
            isRemotePlayer = playerStuff.playerProfile.isRemotePlayer
        };
    }

    // The score of every note hit without multipliers: 50 points a gem.
    public int CalculateBaseScore()
    {
        int baseScore = 0;
        foreach (Note note in notes)
        {
            baseScore += 50 * Mathf.Max(1, NoteMath.PopCount(note.FretMask));
        }
        return baseScore;
    }
}
