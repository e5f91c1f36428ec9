/*
 * Tracks song time against the chart's beat times from GameManager and exposes NormalizedBeat, the
 * signed fraction of the current beat interval, disabling itself when fewer than two beats exist.
 */
using UnityEngine;

public class BeatPulse : MonoBehaviour
{
    private GameManager gameManager;

    public BeatMap Timeline;
    public float NormalizedBeat;
    private float currentBeat, nextBeat, beatLength, lastTime;
    private int beatIndex = -1;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        Timeline = gameManager.ChartTimeline;
        if (Timeline.BeatCount < 2) { base.enabled = false; return; }
        AdvanceBeat();
    }

    void Update()
    {
        if (gameManager.songTime < 0) return;
        if (gameManager.songTime < lastTime) return;
        // Stops when beatIndex reaches Count-2, so AdvanceBeat's read at beatIndex+1 stays in
        // range.
        while (beatIndex + 2 < Timeline.BeatTimes.Count)
        {
            if (nextBeat <= gameManager.songTime) AdvanceBeat();
            else { break; }
        }
        // With beats at 1.0 and 1.5 and songTime 1.25: (1.0-1.25)/0.5 = -0.5.
        NormalizedBeat = (currentBeat - (float)gameManager.songTime) / beatLength;
        lastTime = (float)gameManager.songTime;
    }

    private void AdvanceBeat() { beatIndex++; currentBeat = Timeline.BeatTimes[beatIndex]; nextBeat = Timeline.BeatTimes[beatIndex + 1]; beatLength = nextBeat - currentBeat; }
}
