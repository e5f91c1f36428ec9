/*
 * Tints a sprite each frame, in edit mode too, by multiplying two colors and lifting each RGB
 * channel toward white by brightness, so 0.4 at brightness 0.5 becomes 0.7.
 */
using UnityEngine;

[ExecuteAlways]
public class AnimatorColorBehavior : MonoBehaviour
{
	public Color color;

	[Range(0f, 1f)]
	public float brightness;

	public Color colorizeColor;

	public bool ApplyColorization;

	public SpriteRenderer spriteRenderer;

	private void Update()
	{
		if (ApplyColorization)
		{
			Color value = color * colorizeColor;
			value.r = Mathf.Clamp01((1f - value.r) * brightness + value.r);
			value.g = Mathf.Clamp01((1f - value.g) * brightness + value.g);
			value.b = Mathf.Clamp01((1f - value.b) * brightness + value.b);
			value.a = color.a;
			spriteRenderer.color = value;
		}
	}
}
