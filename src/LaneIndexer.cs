using System;
using UnityEngine;

// Paces the note views' per-frame lane work to at most 200 updates a second: above 200 fps GameManager adds each
// frame's share to frameBudget, and Tick spends it a whole update at a time. It is also the whammy buffer the sustain
// shader reads (GameManager.whammyBuffer): a row for each lane of each player, Columns columns written round, one
// column further each update.
public class LaneIndexer : IDisposable
{
    public const float MaxUpdateRate = 200f;

    public const int Columns = 1024;

    // Five frets and open.
    public const int LanesPerPlayer = 6;

    private readonly GameManager gameManager;

    public float frameBudget;

    private bool running;

    public readonly float[,] values = new float[4 * LanesPerPlayer, Columns];

    // A level for each lane that the guitar renderer eases back to 1.
    public readonly float[] GhostFrets = { 1f, 1f, 1f, 1f, 1f, 1f };

    // The column written now.
    public int writePosition;

    // Where in its column the shader samples.
    public float readOffset = 0.5f;

    public LaneIndexer(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    // Whether the lanes are updated this frame.
    public bool UpdateThisFrame { get; private set; }

    // The buffer row of a player's lane.
    public static int GetSustainLane(int lane, int playerIndex)
    {
        return playerIndex * LanesPerPlayer + lane;
    }

    public void SetValue(int lane, float value)
    {
        values[lane, writePosition] = value;
    }

    public void Begin()
    {
        running = true;
        frameBudget = 0f;
    }

    public void Tick()
    {
        UpdateThisFrame = running && (Time.unscaledDeltaTime >= 1f / MaxUpdateRate || frameBudget >= 1f);
        if (frameBudget >= 1f)
        {
            frameBudget -= 1f;
        }
        if (UpdateThisFrame)
        {
            writePosition = (writePosition + 1) % Columns;
            for (int row = 0; row < values.GetLength(0); row++)
            {
                values[row, writePosition] = 0f;
            }
        }
    }

    public void Dispose()
    {
        running = false;
    }
}
