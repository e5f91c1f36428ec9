/*
 * Sets a fret's look from a note-flag bitmask by pairing the fret's SpriteRenderer with a child
 * overlay renderer built in Awake. Awake must run before ShowFretFrameFour or ClearFretSprites,
 * because both use the overlay it creates. Each call picks an SFX, whammy or default sprite pair.
 * It then passes the overlay sprite's texture to the fret material as a cutout and tints both
 * renderers from the palette times the colour captured in Awake.
 */
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GHLFret_Animator : BaseFretAnimator
{
    public SpriteRenderer FretRenderer;
    private SpriteRenderer overlayRenderer;
    public Sprite DefaultSprite;
    public Sprite WhammySprite;
    public Sprite SfxSprite;
    public Sprite WhammyOverlaySprite;
    public Sprite DefaultOverlaySprite;
    public Sprite ActiveOverlaySprite;
    public Sprite InactiveOverlaySprite;
    public bool CutoutEnabled;
    /// <summary>
    /// Tints multiply against this stored colour rather than the renderer's current one, so
    /// repeated calls do not keep darkening the fret.
    /// </summary>
    private Color normalColourNoVelo;

    public Material FretMaterial;
    public Material OverlayMaterial;

    private void Awake()
    {
        // Both materials are created only when FretMaterial is unassigned; if FretMaterial is
        // already set, OverlayMaterial keeps whatever value it already had.
        if (FretMaterial == null)
        {
            FretMaterial = new Material(FretRenderer.material);
            OverlayMaterial = new Material(FretRenderer.material);
            FretRenderer.sharedMaterial = FretMaterial;
            
            FretMaterial.EnableKeyword("TEXTURE_CUTOUT");
        }

        // Create the overlay SpriteRenderer as a child object
        var overlayGO = new GameObject("CatcherOverlay", typeof(SpriteRenderer));
        overlayGO.transform.SetParent(transform);
        overlayGO.transform.localPosition = Vector3.zero;
        overlayGO.transform.localRotation = Quaternion.identity;
        overlayGO.transform.localScale = Vector3.one;
        overlayGO.layer = gameObject.layer;

        overlayRenderer = overlayGO.GetComponent<SpriteRenderer>();
        overlayRenderer.color = FretRenderer.color;
        overlayRenderer.sortingLayerName = FretRenderer.sortingLayerName;
        // Sorting one step above the fret keeps the overlay drawn on top of it.
        overlayRenderer.sortingOrder = FretRenderer.sortingOrder + 1;
        overlayRenderer.sharedMaterial = OverlayMaterial;
        
        normalColourNoVelo = FretRenderer.color;
    }

    public override void ResetFretFrame()
    {
    }

    public override void ClearFretSprites()
    {
        FretRenderer.sprite = null;
        overlayRenderer.sprite = null;
    }

    public GHLFret_Animator()
    {
    }

    public void ShowFretFrameFour(ColorPalette NoteColors, int fretIndex, ushort noteFlags)
    {
        // Bit 4 marks active, bits 1 and 2 together mark SFX, and bit 1 marks whammy. Active
        // inverts whammy: flags 4 gives whammy sprites, while flags 5 gives the default pair.
        var isActive = (noteFlags & 4) > 0;
        var isSfx = (noteFlags & 3) == 3;
        var isWhammy = (noteFlags & 1) > 0;
        
        if (isActive)
        {
            isWhammy = !isWhammy;
        }
        
        // Flags 0 hides both sprites; any other value, such as 8, falls through to a sprite pair
        // below.
        if (noteFlags == 0)
        {
            FretRenderer.sprite = null;
            overlayRenderer.sprite = null;

            return;
        }
        
        // SFX is checked before whammy, so flags 3 and 7 both land here, and 7 gets the active
        // overlay.
        if (isSfx)
        {
            FretRenderer.sprite = SfxSprite;
            overlayRenderer.sprite = isActive ? ActiveOverlaySprite : InactiveOverlaySprite;
            // The overlay sprite must not be null, because its texture is read for the cutout.
            FretMaterial.SetTexture("_CutoutTexture", overlayRenderer.sprite.texture);
            // fretIndex + 3 must stay within the palette; the fret takes the lower entry and the
            // overlay the upper one.
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex] * normalColourNoVelo;
            overlayRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex + 3] * normalColourNoVelo;
        }
        else if (isWhammy)
        {
            FretRenderer.sprite = WhammySprite;
            overlayRenderer.sprite = WhammyOverlaySprite;
            FretMaterial.SetTexture("_CutoutTexture", overlayRenderer.sprite.texture);
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex] * normalColourNoVelo;
            overlayRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex + 3] * normalColourNoVelo;
        }
        else
        {
            FretRenderer.sprite = DefaultSprite;
            overlayRenderer.sprite = DefaultOverlaySprite;
            FretMaterial.SetTexture("_CutoutTexture", overlayRenderer.sprite.texture);
            // The default pair swaps the two palette entries that the other branches use.
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex + 3] * normalColourNoVelo;
            overlayRenderer.color = NoteColors.SixFretStrikerBaseColors[fretIndex] * normalColourNoVelo;
        }
    }
}
