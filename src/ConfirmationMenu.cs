/*
 * Yes/no prompt driven by the menu player's Submit and Cancel buttons. Show stores the message and
 * callbacks and opens the prompt. LateUpdate turns a later button press into Answer, which closes
 * the prompt and runs the matching callback.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationMenu : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI messageText;

    public string yesLabel;

    public string noLabel;

    private Action onYes;

    private Action onNo;

    private int askedFrame;

    public bool isOpen;

    public void Show(string message, string yes, string no, Action yesAction, Action noAction = null)
    {
        messageText.text = message;
        yesLabel = yes;
        noLabel = no;
        onYes = yesAction;
        onNo = noAction;
        isOpen = true;
        // Storing the frame lets LateUpdate ignore the press that opened the prompt, which would
        // otherwise answer it in the same frame.
        askedFrame = Time.frameCount;
    }

    private void LateUpdate()
    {
        Rewired.Player input = GlobalVariables.instance.menuPlayer?.rewiredPlayer;
        if (isOpen && Time.frameCount != askedFrame && input != null && (input.GetButtonDown(BaseMenu.SubmitAction) || input.GetButtonDown(BaseMenu.CancelAction)))
        {
            // If both buttons go down in the same frame, Submit wins and counts as yes.
            Answer(input.GetButtonDown(BaseMenu.SubmitAction));
        }
    }

    public void Answer(bool yes)
    {
        // The prompt is closed before the callback runs, so a callback that calls Show again
        // leaves the new prompt open.
        isOpen = false;
        (yes ? onYes : onNo)?.Invoke();
    }
}
