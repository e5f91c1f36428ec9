/*
 * Tracks whether an open-note hit animation is playing. A plain play ends once Animator.PlayLength
 * seconds have passed, while a sustained play runs until ResetPersistent. DisableFlame(true)
 * resets the animation, and DisableFlame(false) starts a plain play.
 */
using UnityEngine;

public class OpenHitAnimator : MonoBehaviour
{
    public Color spHitColor;

    public Color hitColor;

    private float playedFor;

    private bool held;

    public bool IsPlaying { get; private set; }

    public void PlayAnimState(bool sustain)
    {
        IsPlaying = true;
        held = sustain;
        playedFor = 0f;
    }

    public void ResetPersistent()
    {
        IsPlaying = held = false;
    }

    public void DisableFlame(bool off)
    {
        if (off)
        {
            ResetPersistent();
        }
        else
        {
            PlayAnimState(false);
        }
    }

    private void Update()
    {
        playedFor += Time.deltaTime;
        // Held plays never time out here; only ResetPersistent or DisableFlame(true) ends them.
        if (IsPlaying && !held && playedFor >= Animator.PlayLength)
        {
            IsPlaying = false;
        }
    }
}
