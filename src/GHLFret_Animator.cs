using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GHLFret_Animator : BaseFretAnimator
{
    public SpriteRenderer FretRenderer;
    private SpriteRenderer modtimeOverlay;
    public Sprite DefaultSprite;
    public Sprite WhammySprite;
    public Sprite SfxSprite;
    public Sprite WhammyOverlaySprite;
    public Sprite DefaultOverlaySprite;
    public Sprite ActiveOverlaySprite;
    public Sprite InactiveOverlaySprite;
    public bool CutoutEnabled;
    private Color normalColourNoVelo;

    public Material FretMaterial;
    public Material OverlayMaterial;

    private void Awake()
    {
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

        modtimeOverlay = overlayGO.GetComponent<SpriteRenderer>();
        modtimeOverlay.color = FretRenderer.color;
        modtimeOverlay.sortingLayerName = FretRenderer.sortingLayerName;
        modtimeOverlay.sortingOrder = FretRenderer.sortingOrder + 1;
        modtimeOverlay.sharedMaterial = OverlayMaterial;
        
        normalColourNoVelo = FretRenderer.color;
    }

    public override void ResetFretFrame()
    {
    }

    public override void ClearFretSprites()
    {
        FretRenderer.sprite = null;
        modtimeOverlay.sprite = null;
    }

    public GHLFret_Animator()
    {
    }

    public void ShowFretFrameFour(ColorPalette NoteColors, int fretIndex, ushort noteFlags)
    {
        var isActive = (noteFlags & 4) > 0;
        var isSfx = (noteFlags & 3) == 3;
        var isWhammy = (noteFlags & 1) > 0;
        var fretNum = fretIndex;
        
        if (isActive)
        {
            isWhammy = !isWhammy;
        }
        
        if (noteFlags == 0)
        {
            FretRenderer.sprite = null;
            modtimeOverlay.sprite = null;

            return;
        }
        
        if (isSfx)
        {
            FretRenderer.sprite = SfxSprite;
            modtimeOverlay.sprite = isActive ? ActiveOverlaySprite : InactiveOverlaySprite;
            FretMaterial.SetTexture("_CutoutTexture", modtimeOverlay.sprite.texture);
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretNum] * normalColourNoVelo;
            modtimeOverlay.color = NoteColors.SixFretStrikerBaseColors[fretNum + 3] * normalColourNoVelo;
        }
        else if (isWhammy)
        {
            FretRenderer.sprite = WhammySprite;
            modtimeOverlay.sprite = WhammyOverlaySprite;
            FretMaterial.SetTexture("_CutoutTexture", modtimeOverlay.sprite.texture);
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretNum] * normalColourNoVelo;
            modtimeOverlay.color = NoteColors.SixFretStrikerBaseColors[fretNum + 3] * normalColourNoVelo;
        }
        else
        {
            FretRenderer.sprite = DefaultSprite;
            modtimeOverlay.sprite = DefaultOverlaySprite;
            FretMaterial.SetTexture("_CutoutTexture", modtimeOverlay.sprite.texture);
            FretRenderer.color = NoteColors.SixFretStrikerBaseColors[fretNum + 3] * normalColourNoVelo;
            modtimeOverlay.color = NoteColors.SixFretStrikerBaseColors[fretNum] * normalColourNoVelo;
        }
    }
}
