/*
 * Keeps a ring buffer of per-lane values, with four players of six lanes each as rows and 1024
 * frame columns. SetValue writes into the current column. While the buffer is running, Tick
 * advances to the next column and zeroes it, but only when the frame took at least 1/200 s or
 * frameBudget has reached 1. Begin starts the buffer and resets the budget; Dispose stops it.
 */
using System;
using UnityEngine;

public class LaneIndexer : IDisposable
{
    public const float MaxUpdateRate = 200f;

    public const int Columns = 1024;

    public const int LanesPerPlayer = 6;

    private readonly GameManager gameManager;

    public float frameBudget;

    private bool running;

    /// <summary>
    /// Rows are indexed by GetSustainLane, and columns wrap at writePosition.
    /// </summary>
    public readonly float[,] values = new float[4 * LanesPerPlayer, Columns];

    public readonly float[] GhostFrets = { 1f, 1f, 1f, 1f, 1f, 1f };

    public int writePosition;

    public float readOffset = 0.5f;

    public LaneIndexer(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    public bool UpdateThisFrame { get; private set; }

    public static int GetSustainLane(int lane, int playerIndex)
    {
        // Player 2's lane 3 maps to row 2*6+3 = 15.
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
        // At 60 fps a delta of about 0.0167 s exceeds 0.005 s, so every frame updates; faster
        // frames update only once the budget reaches 1.
        UpdateThisFrame = running && (Time.unscaledDeltaTime >= 1f / MaxUpdateRate || frameBudget >= 1f);
        if (frameBudget >= 1f)
        {
            frameBudget -= 1f;
        }
        if (UpdateThisFrame)
        {
            // Goes from 1023 back to 0 and clears the oldest column before it is reused.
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
