/*
 * Shows a combo counter tinted by tier. SetCombo turns the count into a multiplier tier and a
 * digit, picks the matching sprites and colors, and paints four sprite renderers. Start loads the
 * palette colors through ApplyScheme before the first SetCombo. ActivateSp and DeactivateSp flip
 * spActive and redraw with the stored combo.
 */
using UnityEngine;

public class ComboColor : MonoBehaviour, IColorDisplay
{
    public SpriteRenderer BackgroundRenderer;

    public SpriteRenderer TensRenderer;

    public SpriteRenderer LeftRenderer;

    public SpriteRenderer RightRenderer;

    public Sprite[] TensSprites;

    public Sprite[] LeftSprites;

    public Sprite[] RightSprites;

    /// <summary>
    /// Indexed by multiplier: 0 is a black placeholder, 1 to 4 are the combo tiers and 5 is the SP
    /// color; glowColors follows the same layout.
    /// </summary>
    private Color[] colors = new Color[6];

    private Color[] glowColors = new Color[6];

    private int maxMultiplier = 4;

    private Color currentColor;

    private Color currentGlowColor;

    private bool spActive;

    private int combo;

    private ColorPalette scheme;

    public ColorPalette Palette
    {
        get
        {
            return scheme;
        }
        set
        {
            scheme = value;
        }
    }

    public void ActivateSp()
    {
        spActive = true;
        SetCombo(combo);
    }

    public void SetCombo(int value)
    {
        combo = value;
        // Each ten of combo raises the tier, capped at maxMultiplier with digit 10: 25 gives tier
        // 3 and digit 5, 20 gives tier 3 and digit 10 instead of 0, and 35 gives tier 4 and digit
        // 10.
        int multiplier = value / 10 + 1;
        int digit;
        if (multiplier >= maxMultiplier)
        {
            multiplier = maxMultiplier;
            digit = 10;
        }
        else
        {
            digit = value % 10;
            if (multiplier > 1 && digit == 0)
            {
                digit = 10;
            }
        }
        if (spActive)
        {
            if ((bool)SettingsController.comboSpColor)
            {
                currentColor = colors[5];
                currentGlowColor = glowColors[5];
            }
            else
            {
                currentColor = colors[multiplier];
                currentGlowColor = glowColors[multiplier];
            }
            // Colors are chosen from the undoubled tier, and the doubled value only indexes
            // LeftSprites and RightSprites, so tier 4 needs index 8 there.
            multiplier = ((multiplier != 0) ? (multiplier * 2) : 2);
        }
        else
        {
            currentColor = colors[multiplier];
            currentGlowColor = glowColors[multiplier];
        }
        TensRenderer.sprite = TensSprites[digit];
        if (multiplier > 1)
        {
            LeftRenderer.sprite = LeftSprites[multiplier];
            RightRenderer.sprite = RightSprites[multiplier];
        }
        else
        {
            LeftRenderer.sprite = null;
            RightRenderer.sprite = null;
        }
        // Tens, left and background share the tier color, while the right sprite takes the glow
        // color.
        TensRenderer.color = (LeftRenderer.color = (BackgroundRenderer.color = currentColor));
        RightRenderer.color = currentGlowColor;
    }

    public void DeactivateSp()
    {
        spActive = false;
        SetCombo(combo);
    }

    private void Start()
    {
        // Palette must be assigned before Start, since ApplyScheme reads every tier color from it.
        ApplyScheme(Palette);
        SetCombo(0);
    }

    protected void ApplyScheme(ColorPalette palette)
    {
        colors[0] = Color.black;
        colors[1] = palette.ComboOne;
        colors[2] = palette.ComboTwo;
        colors[3] = palette.ComboThree;
        colors[4] = palette.ComboFour;
        colors[5] = palette.ComboSpActive;
        glowColors[0] = new Color(0, 0, 0, 0);
        glowColors[1] = new Color(0, 0, 0, 0);
        glowColors[2] = palette.ComboTwoGlow;
        glowColors[3] = palette.ComboThreeGlow;
        glowColors[4] = palette.ComboFourGlow;
        glowColors[5] = palette.ComboSpActiveGlow;
        for (int i = 0; i < colors.Length; i++)
        {
            // Every entry ends with alpha 0.85, replacing the palette alpha and the zero alpha set
            // on the first two glows.
            Color color = glowColors[i];
            color.a = 0.85f;
            glowColors[i] = color;
            color = colors[i];
            color.a = 0.85f;
            colors[i] = color;
        }
    }
}
