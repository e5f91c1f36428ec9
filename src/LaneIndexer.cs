using System;
using UnityEngine;

// Paces the note views' per-frame lane work to at most 200 updates a second: above 200 fps GameManager adds each
// frame's share to frameBudget, and Tick spends it a whole update at a time.
public class LaneIndexer : IDisposable
{
    public const float MaxUpdateRate = 200f;

    private readonly GameManager gameManager;

    public float frameBudget;

    private bool running;

    public LaneIndexer(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    // Whether the lanes are updated this frame.
    public bool UpdateThisFrame { get; private set; }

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
    }

    public void Dispose()
    {
        running = false;
    }
}
