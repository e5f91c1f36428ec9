/*
 * Persistent fader that ramps a public alpha from 0 to 1, loads a scene, then ramps alpha back to
 * 0. It sets isFading for the whole run, so WaitForFade can hold a coroutine until the fade ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeBehaviour : MonoBehaviour
{
    public const float DefaultDuration = 0.5f;

    public static FadeBehaviour Instance;

    public float alpha;

    public bool isFading;

    public void LoadScene(string sceneName)
    {
        FadeIntoSceneTransitionNoDestroy(sceneName, DefaultDuration);
    }

    private void Awake()
    {
        // The last instance to wake becomes Instance, and DontDestroyOnLoad keeps it alive through
        // the scene load it starts.
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void FadeIntoSceneTransitionNoDestroy(string sceneName, float duration)
    {
        StartCoroutine(Transition(sceneName, duration));
    }

    public IEnumerator WaitForFade()
    {
        while (isFading)
        {
            yield return null;
        }
    }

    private IEnumerator Transition(string sceneName, float duration)
    {
        isFading = true;
        // Unscaled time keeps the fade moving even when timeScale is 0. With duration 0.5, alpha
        // is 0.5 after 0.25 s; a zero duration jumps straight to the final value.
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = t / duration;
            yield return null;
        }
        alpha = 1f;
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneName);
        // Waiting one frame lets the scene load finish before the fade back in.
        yield return null;
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = 1f - t / duration;
            yield return null;
        }
        alpha = 0f;
        isFading = false;
    }
}
