using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Scene changes behind a fade to black: the screen fades out, the scene loads (at normal speed, also when a paused
// song is left), and the new one fades in. The object outlives the scenes it changes.
public class FadeBehaviour : MonoBehaviour
{
    public const float DefaultDuration = 0.5f;

    public static FadeBehaviour Instance;

    // How dark the screen is, 0 to 1.
    public float alpha;

    public bool isFading;

    // PauseMenu's names for Instance and for a change of scene with the usual fade.
    public static FadeBehaviour ʷʲʺʷʻʳʾʶˁˀʷ => Instance;

    public void ʻʲʿʴʺʳˁʷʶʵʾ(string sceneName)
    {
        FadeIntoSceneTransitionNoDestroy(sceneName, DefaultDuration);
    }

    // PlayerGameplayState's name.
    public void LoadScene(string sceneName, float duration)
    {
        FadeIntoSceneTransitionNoDestroy(sceneName, duration);
    }

    private void Awake()
    {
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
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = t / duration;
            yield return null;
        }
        alpha = 1f;
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneName);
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
