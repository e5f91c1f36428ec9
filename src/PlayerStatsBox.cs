using TMPro;
using UnityEngine;

// One player's box on the online results screen: its status ("Ready", "netQuit") and the choice it made.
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
