/*
 * Shows one modifier as a label: it stores the modifier, sets the text to its translated name for
 * the instrument, sizes the width to fit, and tints the background.
 */
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModifierFlowElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textbox;
    [SerializeField]
    private LayoutElement layoutElement;
    [SerializeField]
    private Image background;

    [HideInInspector]
    public Modifier CurrentModifier;

    private const int HighlightedModifierMask = 24576;

    public void ActivateTintedLabel(int p_modifierInt, Instrument p_instrument)
    {
        CurrentModifier = (Modifier)p_modifierInt;
        gameObject.SetActive(true);
        
        textbox.text = Localization.Instance.TranslateText(PlayerSelectionMenu.GetModifierNameStringFormat(CurrentModifier, p_instrument));
        // Pads the measured text width by 10 so the label keeps room around its text.
        layoutElement.preferredWidth = textbox.GetPreferredValues().x + 10;
        
        // Any bit shared with the mask gives the red tint; otherwise the background is dark grey.
        if ((p_modifierInt & HighlightedModifierMask) > 0)
            background.color = new Color(0.643f, 0f, 0f);
        else
            background.color = new Color(0.105f, 0.105f, 0.105f);
    }
}
