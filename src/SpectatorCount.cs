/*
 * Shows the lobby's spectator count in a text label on the same object, and hides the object when
 * offline or when the client id is zero.
 */
using TMPro;
using UnityEngine;

public class SpectatorCount : MonoBehaviour
{
    TextMeshProUGUI textMesh;
    int lastCount;

    void Start()
    {
        if (CHNetManager.instance.IsConnected == false || OnlineLobby.Instance.ClientId == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        textMesh = GetComponent<TextMeshProUGUI>();
    }

    void FixedUpdate()
    {
        // The label is rewritten only when the count changes, and lastCount starts at 0, so a zero
        // count never overwrites the label's initial text.
        if (OnlineLobby.Instance.SpectatorCount != lastCount)
        {
            lastCount = OnlineLobby.Instance.SpectatorCount;
            textMesh.text = lastCount.ToString();
        }
    }
}
