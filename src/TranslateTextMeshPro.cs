/*
 * Sets the sibling TMP text to the translation of SourceText whenever the object is enabled or
 * started. If Localization is not yet initialized, a coroutine waits for it and then applies the
 * translation. Awake caches the text component, so refreshes assume it is already present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class TranslateTextMeshPro : MonoBehaviour
{
    [Multiline(2)]public string SourceText;
    private TMP_Text cachedText;
    VerticalLayoutGroup parentLayoutGroup;
    /// <summary>
    /// Static, so every instance and every waiting coroutine reuses this one condition object
    /// instead of allocating a new one per wait.
    /// </summary>
    static readonly WaitUntil waitForLocalization = new WaitUntil(() => Localization.Instance != null && Localization.Instance.isInitialized);
    private void Awake()
    {
        cachedText = GetComponent<TMP_Text>();
        parentLayoutGroup = GetComponentInParent<VerticalLayoutGroup>();
    }
    private void OnEnable()
    {
        RefreshSourceText();
    }
    private void Start()
    {
        RefreshSourceText();
    }
    public void RefreshSourceText()
    {
        if (Localization.Instance != null && Localization.Instance.isInitialized)
        {
            cachedText.text = Localization.Instance.TranslateText(SourceText);
        }
        else
        {
            StartCoroutine(WaitAndTranslate());
        }
    }
    IEnumerator WaitAndTranslate()
    {
        yield return waitForLocalization;
        cachedText.text = Localization.Instance.TranslateText(SourceText);
    }
}
