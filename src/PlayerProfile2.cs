/*
 * Network message carrying a player slot and a snapshot of that player's stats. Serialize writes
 * the slot byte, eleven numeric stats and two flags; Deserialize reads them back in the same
 * order, with the numeric stats read as ints.
 */
using LiteNetLib.Utils;

public class PlayerProfile2 : INetMessage
{
    public byte PlayerSlot;

    public StrikeCore.PlayerStats PlayerStats = new StrikeCore.PlayerStats();

    public EventCode Code => EventCode.PlayerProfile;

    /// <summary>
    /// A new stat must be added at the same position in both methods; peers using different layouts
    /// misread every field after the change.
    /// </summary>
    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerSlot);
        writer.Put(PlayerStats.score);
        writer.Put(PlayerStats.soloScore);
        writer.Put(PlayerStats.combo);
        writer.Put(PlayerStats.notesHit);
        writer.Put(PlayerStats.totalNotes);
        writer.Put(PlayerStats.overstrums);
        writer.Put(PlayerStats.activations);
        writer.Put(PlayerStats.timeInSP);
        writer.Put(PlayerStats.stars);
        writer.Put(PlayerStats.chartBaseScore);
        writer.Put(PlayerStats.totalStarPowers);
        writer.Put(PlayerStats.isRemotePlayer);
        writer.Put(PlayerStats.versusWinner);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerSlot = reader.GetByte();
        // Replaces PlayerStats with a new object, so any reference held to the previous stats
        // keeps the old values.
        PlayerStats = new StrikeCore.PlayerStats
        {
            score = reader.GetInt(),
            soloScore = reader.GetInt(),
            combo = reader.GetInt(),
            notesHit = reader.GetInt(),
            totalNotes = reader.GetInt(),
            overstrums = reader.GetInt(),
            activations = reader.GetInt(),
            timeInSP = reader.GetInt(),
            stars = reader.GetInt(),
            chartBaseScore = reader.GetInt(),
            totalStarPowers = reader.GetInt(),
            isRemotePlayer = reader.GetBool(),
            versusWinner = reader.GetBool()
        };
    }
}
