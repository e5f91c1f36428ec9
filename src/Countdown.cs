/*
 * Shows an on-screen countdown during long gaps between the player's notes, unless practice mode
 * is on. Start hides the timer visuals, reads whether to count in measures or seconds, takes the
 * chart timeline and launches one coroutine that polls song time every frame. That coroutine waits
 * until just after the last note ends, then checks the next note; if it is at least ten seconds
 * away, it shows a shrinking fill and a number until about two seconds remain. isCounting is true
 * while that display is up, and the object disables itself once no next note exists.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour
{
    private IEnumerator RunCountdown()
    {
        int lastMeasure = 0;
        int lastSeconds = -1;
        // Remembering the note already handled keeps a gap from being evaluated twice, so a
        // finished or too-short gap does not start another countdown.
        Note lastNote = null;
        while (true)
        {
            while (gameManager.songTime < player.LastNote.EndTime + StartDelay)
            {
                yield return null;
            }
            Note note = player.NextNote;
            if (note == null)
            {
                gameObject.SetActive(value: false);
                yield break;
            }
            if (note != lastNote)
            {
                lastNote = note;
                // Example: songTime 12 and note.Time 25 gives 25 >= 22, so the countdown starts; a
                // note at 20 would not.
                if (note.Time >= gameManager.songTime + CountdownThreshold)
                {
                    int targetMeasure = beatMap.GetMeasureIndex(player.NextNote);
                    double gapStart = player.LastNote.EndTime;
                    double gapEnd = note.Time;
                    double gapLength = gapEnd - gapStart;
                    isCounting = true;
                    fill.enabled = true;
                    timerText.enabled = true;
                    timerImage.enabled = true;
                    while (gameManager.songTime < gapEnd)
                    {
                        // The cast truncates, so 4.7 seconds left reads as 4.
                        int secondsLeft = (int)(gapEnd - gameManager.songTime);
                        if (countInMeasures)
                        {
                            if (lastMeasure != beatMap.MeasureCursor)
                            {
                                lastMeasure = beatMap.MeasureCursor;
                                timerText.text = (targetMeasure - lastMeasure).ToString();
                            }
                        }
                        else if (secondsLeft != lastSeconds)
                        {
                            lastSeconds = secondsLeft;
                            timerText.text = lastSeconds.ToString();
                        }
                        // Example: gap from 10 to 30 at songTime 15 gives 1 - 5/20 = 0.75.
                        fill.fillAmount = 1f - (float)((gameManager.songTime - gapStart) / gapLength);
                        if (secondsLeft <= 2)
                        {
                            // Example: 2.5 seconds left gives alpha 0.5, reaching 0 at two
                            // seconds.
                            fadeColor.a = (float)(gapEnd - gameManager.songTime) - 2f;
                            timerImage.color = fadeColor;
                            timerText.color = fadeColor;
                            fill.color = fadeColor;
                        }
                        if (secondsLeft <= 1)
                        {
                            // Below two seconds left the loop exits, so the display is hidden
                            // before the note arrives.
                            break;
                        }
                        yield return null;
                    }
                    isCounting = false;
                    timerImage.enabled = false;
                    timerText.enabled = false;
                    fill.enabled = false;
                    // Restoring full alpha lets the next countdown start opaque.
                    fadeColor.a = 1f;
                    timerImage.color = fadeColor;
                    timerText.color = fadeColor;
                    fill.color = fadeColor;
                    // Skips this frame's yield and returns straight to waiting on the current last
                    // note.
                    continue;
                }
            }
            yield return null;
        }
    }

    [HideInInspector]
    public GameManager gameManager;

    private BeatMap beatMap;

    [SerializeField]
    private Image fill;

    [SerializeField]
    private Image timerImage;

    [SerializeField]
    private TextMeshProUGUI timerText;

    [SerializeField]
    private BasePlayer player;

    private bool countInMeasures;

    private const int CountdownThreshold = 10;

    private const double StartDelay = 0.20000000298023224;

    [HideInInspector]
    public bool isCounting;

    private Color fadeColor = Color.white;

    private void Start()
    {
        // In practice mode the object is turned off and the coroutine never starts.
        if (GlobalVariables.instance.isPracticeEnabled)
        {
            base.gameObject.SetActive(value: false);
            return;
        }
        timerImage.enabled = false;
        timerText.enabled = false;
        fill.enabled = false;
        countInMeasures = SettingsController.countdownMeasures;
        beatMap = gameManager.ChartTimeline;
        StartCoroutine(RunCountdown());
    }
}
