/*
 * Eases a TrackFadeManager's near fade value for the note track toward one of five preset
 * proportions chosen by FadePosition. Start runs Begin only when Arm was called first and
 * otherwise disables itself. StepUp and StepBackOne move the position, and Update glides the
 * threshold toward the new level's proportion.
 */
using System;
using UnityEngine;

public class BrutalFader : MonoBehaviour
{
    private void Start()
    {
        if (isArmed)
        {
            Begin();
            return;
        }
        base.enabled = false;
    }

    public void Arm()
    {
        isArmed = true;
    }

    public void Activate()
    {
        isArmed = true;
        base.enabled = true;
        Begin();
    }

    public void Begin()
    {
        FadePosition = 63;
        // 63 / 14 gives level 4, whose proportion is 0.
        FadeLevel = FadePosition / StepDivisor;
        brutalPropThreshold = brutalStepProps[FadeLevel];
        trackFader.fadeTarget = ChartData.Notes;
        trackFader.near = brutalPropThreshold;
        trackFader.SetFadeDefault(0f);
    }

    public void StepUp()
    {
        FadePosition += 3;
        if (FadePosition > MaxPosition)
        {
            FadePosition = MaxPosition;
        }
        // This is integer division, so positions 56 to 69 all map to level 4; from 63 it takes
        // eight StepBackOne calls to reach level 3.
        FadeLevel = FadePosition / StepDivisor;
    }

    public void StepBackOne()
    {
        FadePosition--;
        if (FadePosition < 0)
        {
            FadePosition = 0;
        }
        FadeLevel = FadePosition / StepDivisor;
    }

    private void Update()
    {
        if (!base.enabled)
        {
            return;
        }
        float stepThreshold = brutalStepProps[FadeLevel];
        float fadeDefault = (FadeLevel == 4) ? 0f : 1.75f;
        if (Mathf.Abs(brutalPropThreshold - stepThreshold) > float.Epsilon)
        {
            // The threshold moves at 0.5 per second, so going from 0 to 0.705 takes about 1.4
            // seconds.
            brutalPropThreshold = Mathf.MoveTowards(brutalPropThreshold, stepThreshold, Time.deltaTime / 2f);
            // Lerp clamps to 0..1, so near stays a fraction of far.
            trackFader.near = Mathf.Lerp(0f, trackFader.far, brutalPropThreshold);
            trackFader.fadeTarget = ChartData.Notes;
            trackFader.SetFadeDefault(fadeDefault);
        }
    }

    public const int StepDivisor = 14;

    public const int MaxPosition = 69;

    public const int DefaultMode = 1;

    public const int StepSize = 3;

    public TrackFadeManager trackFader;

    public BasePlayer basePlayer;

    public bool isArmed;

    private float brutalPropThreshold;

    [Range(0f, 69f)]
    public int FadePosition = 63;

    public int FadeLevel = 4;

    private readonly float[] brutalStepProps = new float[]
    {
        0.705f,
        0.625f,
        0.4f,
        0.2f,
        0f
    };
}
