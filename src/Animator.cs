using UnityEngine;

public class Animator : MonoBehaviour
{
    public const float PlayLength = 0.25f;

    public Color particleColor;

    public Color altparticleColor;

    public bool loop;

    private float playedFor;

    private bool alt;

    public bool IsPlaying { get; private set; }

    public Color CurrentColor => alt ? altparticleColor : particleColor;

    public void PlayAnimState()
    {
        PlayAnimState(false);
    }

    public void PlayAnimState(bool alt)
    {
        IsPlaying = true;
        this.alt = alt;
        playedFor = 0f;
    }

    public void LockInPlaceAnim(bool alt)
    {
        this.alt = alt;
    }

    public void ResetPersistent()
    {
        IsPlaying = false;
    }

    private void Update()
    {
        playedFor += Time.deltaTime;
        if (IsPlaying && !loop && playedFor >= PlayLength)
        {
            IsPlaying = false;
        }
    }
}
