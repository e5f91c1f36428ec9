/*
 * Tints the sprite by writing one of two serialized colors into its "_BlendColor" shader property
 * through a per-renderer property block, leaving the shared material unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TrackSidebarColoring : MonoBehaviour
{
	private SpriteRenderer spriteRenderer;

	private MaterialPropertyBlock propertyBlock;

	private int blendColorId;

	[SerializeField]
	private Color drunkModeColor;

	[SerializeField]
	private Color precisionModeColor;

	public void SetColorMode(ColorMode mode)
	{
		// SetColorMode can run before Unity calls Awake, so Awake is called here first to set up
		// the renderer, block and property id.
		if (spriteRenderer == null)
		{
			Awake();
		}
		// Reads the current block first so that other per-renderer overrides survive the write.
		spriteRenderer.GetPropertyBlock(propertyBlock);
		switch (mode)
		{
		case ColorMode.DrunkMode:
			propertyBlock.SetColor(blendColorId, drunkModeColor);
			break;
		case ColorMode.PrecisionMode:
			propertyBlock.SetColor(blendColorId, precisionModeColor);
			break;
		}
		spriteRenderer.SetPropertyBlock(propertyBlock);
	}

	public void Awake()
	{
		propertyBlock = new MaterialPropertyBlock();
		spriteRenderer = GetComponent<SpriteRenderer>();
		blendColorId = Shader.PropertyToID("_BlendColor");
	}
}
