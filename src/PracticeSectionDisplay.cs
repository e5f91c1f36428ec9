/*
 * Shows the name of the song section that the game's song time is in, and only in practice mode. A
 * load method copies each section's start time into an array and either leaves updates off or
 * turns them on. While on, FixedUpdate moves to the next section once song time passes its start,
 * fades the label out, swaps in the new name and fades it back in. ShowSectionAtTime jumps
 * straight to the right section at full opacity and skips the fade.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PracticeSectionDisplay : MonoBehaviour
{
    [HideInInspector] public List<SongSection> Sections;

    /// <summary>
    /// Holds start times in the same order as Sections. It is sized once from the chart's section
    /// count on the first load and reused afterwards.
    /// </summary>
    private float[] sectionStartTimes;

    [SerializeField] private TextMeshProUGUI sectionDisplay;
    [SerializeField] private GameManager gameManager;

    private int currentSection;
    private bool textShown;
    private bool fadeFinished = false;
    private const float fadeCycleLength = 1.0f;
    private float fadeDuration;

    public void ShowSectionAtTime()
    {
        if (Sections == null || Sections.Count == 0)
        {
            return;
        }

        // Finds the last section whose successor starts after the song time. For example, with
        // starts 0, 10 and 20 at time 15, it stops at index 1. The final section is taken when no
        // later start exists.
        for (currentSection = 0;
             currentSection < Sections.Count;
             currentSection += 1)
        {
            if (currentSection + 1 == Sections.Count
                || sectionStartTimes[currentSection + 1] >
                    gameManager.songTime)
            {
                break;
            }
        }

        sectionDisplay.text = Sections[currentSection].Name;
        sectionDisplay.alpha = 1.0f;
        // Marks the fade as done so FixedUpdate leaves the label as set.
        fadeFinished = true;
        textShown = true;
    }

    public void LoadSectionsPaused(List<SongSection> sections)
    {
        if (sectionStartTimes == null)
        {
            sectionStartTimes =
                new float[gameManager.Chart.Sections.Count];
        }
        enabled = false;

        Sections = sections;
        for (int i = 0
                ; i < Sections.Count
                ; i += 1)
        {
            sectionStartTimes[i] =
                Sections[i].time;
        }
    }

    public void LoadSectionsPlaying(List<SongSection> sections)
    {
        if (sectionStartTimes == null)
        {
            sectionStartTimes =
                new float[gameManager.Chart.Sections.Count];
        }
        // A null list turns updates off but is replaced by an empty list so later Count reads
        // still work.
        enabled = sections != null;
        currentSection = 0;
        textShown = fadeFinished = false;

        Sections = sections ?? new List<SongSection>();
        for (int i = 0
                ; i < Sections.Count
                ; i += 1)
        {
            sectionStartTimes[i] =
                Sections[i].time;
        }
    }

    private void Awake()
    {
        if (GlobalVariables.instance == null || !GlobalVariables.instance.isPracticeEnabled)
        {
            Destroy(gameObject);
            return;
        }

        sectionDisplay.text = "";
        fadeDuration = 0.5f;
        // Stays off until a load method turns it on.
        enabled = false;
    }

    private void FixedUpdate()
    {
        if (currentSection + 1 < Sections.Count
                && gameManager.songTime >= sectionStartTimes[currentSection + 1])
        {
            currentSection += 1;
            textShown = false;
            fadeFinished = false;
        }

        if (fadeFinished)
        {
            return;
        }

        float elapsed = (float)gameManager.songTime - sectionStartTimes[currentSection];

        // For the first second of a section, the label fades out and then back in. At elapsed
        // 0.25, alpha is 0.5 on the way out. Past 0.5, the new name is set and alpha rises, so
        // 0.75 gives 0.5. After that, alpha is held at 1.
        if (elapsed < fadeCycleLength || !textShown)
        {
            if (elapsed < fadeDuration)
            {
                sectionDisplay.alpha = 1.0f - elapsed / fadeDuration;
                return;
            }

            if (!textShown)
            {
                sectionDisplay.text = Sections[currentSection].Name;
                textShown = true;
            }
            sectionDisplay.alpha = (elapsed - fadeDuration) / fadeDuration;
            return;
        }

        sectionDisplay.alpha = 1.0f;
        fadeFinished = true;
    }
}
