/*
 * Rocks a UI Image about Z, pulses its scale and blends its color toward white, driven by unscaled
 * real time. The shared pulse term runs 0.04 to 1.21.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ExclamationWiggle : MonoBehaviour
{
    RectTransform rectTransform;
    Image image;

    public Color baseColor;

    void OnEnable()
    {
        rectTransform = transform as RectTransform;
        image = GetComponent<Image>();
    }

    private void Update()
    {
        float time = Time.realtimeSinceStartup * 4f;
        // Swing angle peaks near 20 × 1.21 ≈ 24 degrees; Color.Lerp clamps the pulse above 1 to
        // plain white.
        rectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(time * 3.5f) * 20f * Mathf.Pow(Mathf.Sin(time) * 0.45f + 0.65f, 2));
        rectTransform.localScale = Vector3.one + Vector3.one * Mathf.Pow(Mathf.Sin(time) * 0.45f + 0.65f, 2) * 0.15f;

        image.color = Color.Lerp(baseColor, Color.white, Mathf.Pow(Mathf.Sin(time) * 0.45f + 0.65f, 2));
    }
}
