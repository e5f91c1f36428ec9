using UnityEngine;
using UnityEngine.UI;
public class ImageFader : MonoBehaviour
{
	public Image targetImage;

	public Color baseColor;

	private bool isFading;

	private float fromAlpha;

	private float toAlpha = 1f;

	private float duration = 1f;

	private float elapsed;

	public void SetAlpha(float opacity)
	{
		Color color = baseColor;
		// A running fade is not stopped, so its next update overwrites this alpha.
		color.a = opacity;
		targetImage.color = color;
	}

	public float Alpha => targetImage.color.a;

	public void UpdateFade()
	{
		if (isFading)
		{
			// Advances only when called, by Time.deltaTime; clamping at duration makes the last
			// step land exactly on toAlpha and ends the fade.
			elapsed += Time.deltaTime;
			if (elapsed >= duration)
			{
				elapsed = duration;
				isFading = false;
			}
			Color color = baseColor;
			// A zero or negative duration jumps straight to toAlpha; e.g. 0 to 1 over 2 s at
			// elapsed 0.5 gives alpha 0.25.
			color.a = Mathf.Lerp(fromAlpha, toAlpha, duration > 0f ? elapsed / duration : 1f);
			targetImage.color = color;
		}
	}

	public void StartFade(float from, float to, float fadeDuration)
	{
		fromAlpha = from;
		toAlpha = to;
		elapsed = 0f;
		duration = fadeDuration;
		isFading = true;
	}

	public float BaseAlpha => baseColor.a;

	public void ResetFade()
	{
		isFading = false;
		fromAlpha = 0f;
		toAlpha = 1f;
		duration = 1f;
		elapsed = 0f;
		// Leaves the image fully transparent in baseColor's RGB.
		Color color = baseColor;
		color.a = fromAlpha;
		targetImage.color = color;
	}
}
