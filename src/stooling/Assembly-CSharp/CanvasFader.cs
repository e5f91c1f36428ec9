using System.Collections;
using UnityEngine;

// Fades a group of UI elements in and out (unscaled time, so it works while the game is paused).
public class CanvasFader : MonoBehaviour
{
    public const float FadeLength = 0.2f;

    public float alpha = 1f;

    private Coroutine fade;

    // Whether the elements are shown.
    public bool ʳʶʷʲʼʾʶʻʻʿʶ => alpha > 0f;

    // Fades in now, or after a delay.
    public void ʾʿʳʽʸʽʼˁʳʴʲ()
    {
        ˀʵʶʿʵʿʸʾʹʺʿ(0f);
    }

    public void ˀʵʶʿʵʿʸʾʹʺʿ(float delay)
    {
        Fade(1f, delay);
    }

    // Fades out now, or after a delay.
    public void ʻʼʺʼʼʼʴˀʻʸʺ()
    {
        ʸʾʸʻˁʿʿʴʼʺʼ(0f);
    }

    public void ʸʾʸʻˁʿʿʴʼʺʼ(float delay)
    {
        Fade(0f, delay);
    }

    // Shows or hides at once.
    public void ʼʷʳʷʲʻʲʹˀʾʷ(bool visible)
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
