/*
 * Draws calibration beats as pooled markers that scroll with song position. Each Render first
 * advances the current beat past beats more than 0.25 s old, always keeping the last one. It then
 * places a marker for every beat inside the look-ahead window, instantiating more only when the
 * pool runs short, and hides the rest. Reset rewinds the index and hides all markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalVideoRenderer : MonoBehaviour
{
    [SerializeField]
    private GameObject beatPrefab;

    [SerializeField]
    private float scrollSpeed = 4f;

    [SerializeField]
    private float lookAhead = 2f;

    private Calibrator calibrator;

    private readonly List<GameObject> marks = new List<GameObject>();

    public int CurrentBeatIndex { get; private set; }

    private void Awake()
    {
        calibrator = GetComponent<Calibrator>();
    }

    public void Reset()
    {
        CurrentBeatIndex = 0;
        foreach (GameObject mark in marks)
        {
            mark.SetActive(false);
        }
    }

    public void Render()
    {
        List<BeatMark> beats = calibrator.Beats;
        float now = calibrator.SongPosition;
        while (CurrentBeatIndex < beats.Count - 1 && beats[CurrentBeatIndex].BeatTime < now - 0.25)
        {
            CurrentBeatIndex++;
        }
        int shown = 0;
        for (int i = CurrentBeatIndex; i < beats.Count && beats[i].BeatTime < now + lookAhead; i++, shown++)
        {
            if (shown == marks.Count)
            {
                marks.Add(Instantiate(beatPrefab, transform));
            }
            marks[shown].SetActive(true);
            // Height is seconds until the beat times scroll speed, so a beat 0.5 s ahead at speed
            // 4 sits 2 units up.
            marks[shown].transform.localPosition = new Vector3(0f, (float)(beats[i].BeatTime - now) * scrollSpeed, 0f);
        }
        for (int i = shown; i < marks.Count; i++)
        {
            marks[i].SetActive(false);
        }
    }
}
