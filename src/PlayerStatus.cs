/*
 * Player status message that adds score, combo, hits and star power to the base player index.
 * Serialize stores a snapshot of what it sent so HasChanged can tell whether another send is
 * needed.
 */
using LiteNetLib.Utils;

public class PlayerStatus : PlayerStatusMessage
{
    public int score;

    public int combo;

    public int notesHit;

    public float starPower;

    public bool starPowerActive;

    private PlayerStatus sent;

    public bool HasChanged()
    {
        // A null snapshot means nothing has been serialized yet, so the first check returns true.
        return sent == null || score != sent.score || combo != sent.combo || notesHit != sent.notesHit
            || starPower != sent.starPower || starPowerActive != sent.starPowerActive;
    }

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(score);
        writer.Put(combo);
        writer.Put(notesHit);
        writer.Put(starPower);
        writer.Put(starPowerActive);
        // The snapshot is a shallow copy; clearing its own link stops snapshots from chaining and
        // keeping older ones alive.
        sent = (PlayerStatus)MemberwiseClone();
        sent.sent = null;
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        score = reader.GetInt();
        combo = reader.GetInt();
        notesHit = reader.GetInt();
        starPower = reader.GetFloat();
        starPowerActive = reader.GetBool();
    }
}
