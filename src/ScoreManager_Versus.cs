/// <summary>
/// Versus variant whose HidePlayerSlot simply hides the score slot.
/// </summary>
public class ScoreManager_Versus : ScoreManager
{
    public void HidePlayerSlot(int playerIndex)
    {
        HideScoreSlot(playerIndex);
    }
}
