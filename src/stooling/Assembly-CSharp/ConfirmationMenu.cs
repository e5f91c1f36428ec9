using System;
using TMPro;
using UnityEngine;

// A yes/no question over a menu; the answer runs the action given for it.
public class ConfirmationMenu : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI messageText;

    public string yesLabel;

    public string noLabel;

    private Action onYes;

    private Action onNo;

    // Whether a question is showing.
    public bool ʿˁʲˁʴʸʿˁˁʹʸ;

    // Asks a question.
    public void ˀʷʳʸʲʹʲʼʾʸʽ(string message, string yes, string no, Action yesAction, Action noAction = null)
    {
        messageText.text = message;
        yesLabel = yes;
        noLabel = no;
        onYes = yesAction;
        onNo = noAction;
        ʿˁʲˁʴʸʿˁˁʹʸ = true;
    }

    public void Answer(bool yes)
    {
        ʿˁʲˁʴʸʿˁˁʹʸ = false;
        (yes ? onYes : onNo)?.Invoke();
    }
}
