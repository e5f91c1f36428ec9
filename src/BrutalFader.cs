using System;
using UnityEngine;

public class BrutalFader : MonoBehaviour
{
    private void Start()
    {
        if (this.isArmed)
        {
            this.Begin();
            return;
        }
        base.enabled = false;
    }

    public void Arm()
    {
        this.isArmed = true;
    }

    public void Activate()
    {
        this.isArmed = true;
        base.enabled = true;
        this.Begin();
    }

    public void Begin()
    {
        this.FadePosition = 63;
        this.FadeLevel = this.FadePosition / StepDivisor;
        this.brutalPropThreshold = this.brutalStepProps[this.FadeLevel];
        this.trackFader.fadeTarget = ChartData.Notes;
        this.trackFader.near = this.brutalPropThreshold;
        this.trackFader.SetFadeDefault(0f);
    }

    public void StepUp()
    {
        this.FadePosition += 3;
        if (this.FadePosition > MaxPosition)
        {
            this.FadePosition = MaxPosition;
        }
        this.FadeLevel = this.FadePosition / StepDivisor;
    }

    public void StepBackOne()
    {
        this.FadePosition--;
        if (this.FadePosition < 0)
        {
            this.FadePosition = 0;
        }
        this.FadeLevel = this.FadePosition / StepDivisor;
    }

    private void Update()
    {
        if (!base.enabled)
        {
            return;
        }
        float num = this.brutalStepProps[this.FadeLevel];
        float num2 = (this.FadeLevel == 4) ? 0f : 1.75f;
        if (Mathf.Abs(this.brutalPropThreshold - num) > float.Epsilon)
        {
            this.brutalPropThreshold = Mathf.MoveTowards(this.brutalPropThreshold, num, Time.deltaTime / 2f);
            this.trackFader.near = Mathf.Lerp(0f, this.trackFader.far, this.brutalPropThreshold);
            this.trackFader.fadeTarget = ChartData.Notes;
            this.trackFader.SetFadeDefault(num2);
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
