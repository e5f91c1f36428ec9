/*
 * Once players have spawned, each frame sums the scores of the non-null players whose slots are
 * not hidden and passes the total to the star progress. HideScoreSlot takes a slot out of that
 * sum, and nothing here puts it back.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private StarProgress starProgress;

    private GameManager gameManager;

    /// <summary>
    /// One flag per player index, with room for four slots.
    /// </summary>
    private readonly bool[] hiddenSlots = new bool[4];

    private void Awake()
    {
        gameManager = GetComponent<GameManager>();
    }

    private void Update()
    {
        if (gameManager.players == null || !gameManager.playersSpawned)
        {
            return;
        }
        int total = 0;
        for (int i = 0; i < gameManager.players.Length; i++)
        {
            if (gameManager.players[i] != null && !hiddenSlots[i])
            {
                total += gameManager.players[i].score;
            }
        }
        starProgress.UpdateProgress(total);
    }

    public void HideScoreSlot(int playerIndex)
    {
        hiddenSlots[playerIndex] = true;
    }
}
