/*
 * Counters for one player's run, from which the total score, a rounded-down accuracy percent and a
 * full-combo check are derived.
 */
namespace StrikeCore
{
    public class PlayerStats
    {
        public int score;

        public int soloScore;

        public int combo;

        public int notesHit;

        public int totalNotes;

        public int overstrums;

        public int activations;

        public int timeInSP;

        public int stars;

        public int chartBaseScore;

        public int totalStarPowers;

        public bool isRemotePlayer;

        public bool versusWinner;

        public int TotalScore => score + soloScore;

        /// <summary>
        /// 47 hits of 50 notes gives 94, and zero notes gives 0.
        /// </summary>
        public int Accuracy => totalNotes == 0 ? 0 : notesHit * 100 / totalNotes;

        public bool IsFC => notesHit == totalNotes && overstrums == 0;
    }
}
