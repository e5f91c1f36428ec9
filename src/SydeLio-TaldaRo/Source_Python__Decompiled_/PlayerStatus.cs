using LiteNetLib.Utils;

// A player's state during a song, sent every 2 s or when it changes. PlayerIndex 5 from the server starts the song.
public class PlayerStatus : PlayerStatusMessage
{
    public int score;

    public int combo;

    public int notesHit;

    public float starPower;

    public bool starPowerActive;

    private PlayerStatus sent;

    // Whether the status differs from the one last written.
    public bool HasChanged()
    {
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
        sent = (PlayerStatus)MemberwiseClone();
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
