// The versus HUD's scores: one slot a player.
public class ScoreManager_Versus : ScoreManager
{
    public void HidePlayerSlot(int playerIndex)
    {
        HideScoreSlot(playerIndex);
    }
}
