/*
 * Per-player stats panel: SetStatus shows the localized text for a key, and ApplySelection stores
 * a choice byte.
 */
using TMPro;
using UnityEngine;

public class PlayerStatsBox : MonoBehaviour
{
    public int PlayerIndex;

    [SerializeField]
    private TextMeshProUGUI statusText;

    public byte selection;

    public void SetStatus(string key)
    {
        statusText.text = Localization.Instance.TranslateText(key);
    }

    public void ApplySelection(byte choice)
    {
        selection = choice;
    }
}
