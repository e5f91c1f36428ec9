/*
 * Animates an alpha value over 0.2 s of unscaled time, after an optional real-time delay, starting
 * from whatever alpha it currently has. Each new fade, and SetVisible, stops the running fade
 * first, so only one fade runs at a time. On an inactive object, where a coroutine can't start,
 * the target value is applied at once.
 */
using System.Collections;
using UnityEngine;

public class CanvasFader : MonoBehaviour
{
    public const float FadeLength = 0.2f;

    public float alpha = 1f;

    private Coroutine fade;

    /// <summary>
    /// Counts as visible until a fade-out fully reaches zero.
    /// </summary>
    public bool isVisible => alpha > 0f;

    public void FadeIn()
    {
        FadeIn(0f);
    }

    public void FadeIn(float delay)
    {
        Fade(1f, delay);
    }

    public void FadeOut()
    {
        FadeOut(0f);
    }

    public void FadeOut(float delay)
    {
        Fade(0f, delay);
    }

    public void SetVisible(bool visible)
    {
        StopFade();
        alpha = visible ? 1f : 0f;
    }

    private void Fade(float target, float delay)
    {
        StopFade();
        if (isActiveAndEnabled)
        {
            fade = StartCoroutine(FadeRoutine(target, delay));
        }
        else
        {
            alpha = target;
        }
    }

    private void StopFade()
    {
        if (fade != null)
        {
            StopCoroutine(fade);
            fade = null;
        }
    }

    private IEnumerator FadeRoutine(float target, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        float start = alpha;
        for (float t = 0f; t < FadeLength; t += Time.unscaledDeltaTime)
        {
            alpha = Mathf.Lerp(start, target, t / FadeLength);
            yield return null;
        }
        alpha = target;
    }
}
