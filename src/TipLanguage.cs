/*
 * Replaces the sibling UI Text's content with its translation from Localization, on enable and
 * again on start. If localization is not initialized yet, a coroutine waits until it is and then
 * does the same steps. The first nonblank text becomes the source kept in originalText, so later
 * refreshes translate that source rather than already translated text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TipLanguage : MonoBehaviour
{
    public string originalText;

    private Text cachedText;
    private void OnEnable()
    {
        RefreshTip();
    }
    private void Start()
    {
        RefreshTip();
    }
    public void RefreshTip()
    {
        if (Localization.Instance != null && Localization.Instance.isInitialized)
        {
            if (cachedText == null)
            {
                cachedText = GetComponent<Text>();
            }
            if (string.IsNullOrWhiteSpace(originalText))
            {
                originalText = cachedText.text;
            }
            cachedText.text = Localization.Instance.TranslateText(originalText);
        }
        else
        {
            // Each refresh made before initialization starts its own waiting coroutine, so
            // OnEnable and Start can each queue one.
            StartCoroutine(WaitForLocalization());
        }
    }
    IEnumerator WaitForLocalization()
    {
        yield return new WaitUntil(() => Localization.Instance != null && Localization.Instance.isInitialized);
        if (cachedText == null)
        {
            cachedText = GetComponent<Text>();
        }
        if (string.IsNullOrWhiteSpace(originalText))
        {
            originalText = cachedText.text;
        }
        cachedText.text = Localization.Instance.TranslateText(originalText);
    }
}
