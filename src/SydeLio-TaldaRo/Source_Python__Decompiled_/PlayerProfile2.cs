// A remote player's final stats, by slot.
public class PlayerProfile2
{
    public byte PlayerSlot;

    public StrikeCore.PlayerStats PlayerStats = new StrikeCore.PlayerStats();
}
