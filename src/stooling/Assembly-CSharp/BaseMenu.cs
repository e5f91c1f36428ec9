using UnityEngine;
using UnityEngine.UI;

// A list menu driven by the menu player (or the player who opened it): strum up and down (actions 5 and 14) move the choice, green (0) takes it,
// red (1) backs out, and left and right (31, 32) seek. The menus built on it act on the choice.
public class BaseMenu : MonoBehaviour
{
    public const int UpAction = 5;

    public const int DownAction = 14;

    public const int SubmitAction = 0;

    public const int CancelAction = 1;

    public const int LeftAction = 31;

    public const int RightAction = 32;

    public string[] menuStrings = new string[0];

    // The rows' backgrounds.
    public Image[] backgroundObjects = new Image[0];

    public int selectedIndex;

    // The player driving the menu; the menu player when none is set.
    private CHPlayer controllingPlayer;

    public void OverrideCheckPlayerIsViable(CHPlayer player)
    {
        controllingPlayer = player;
    }

    // The label of the row chosen.
    public string ʲʿʿʾʽʸʾˀʳʳˀ => selectedIndex < menuStrings.Length ? menuStrings[selectedIndex] : "";

    // The number of rows shown.
    public int ˀʸʳʷʳʺʻʴʴʿʵ => menuStrings.Length;

    // The rows changed: the choice is kept within them and the rows redrawn.
    public void ʺʽʳʼʸʻʸʺʵˀˀ()
    {
        selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(0, menuStrings.Length - 1));
        ApplyBackgroundState();
    }

    // Chooses a row by its index, or by its label.
    public void ʵʶʸʼʿʿʼʵˀʻˀ(int index, bool refresh)
    {
        selectedIndex = index;
        ApplySeekNavigation(refresh);
    }

    public void ʵʶʸʼʿʿʼʵˀʻˀ(string label)
    {
        int index = System.Array.IndexOf(menuStrings, label);
        if (index >= 0)
        {
            ʵʶʸʼʿʿʼʵˀʻˀ(index, true);
        }
    }

    // Back to the first row.
    public void ʷʹʾʲʳˀʿʻʽʿʼ()
    {
        selectedIndex = 0;
    }

    // Hides the menu, or shows it.
    public void ʴʹʾʷʾʻʿʼʳʵʸ(bool hide)
    {
        gameObject.SetActive(!hide);
    }

    protected virtual void OnEnable()
    {
        ʺʽʳʼʸʻʸʺʵˀˀ();
    }

    protected virtual void Update()
    {
        Rewired.Player input = (controllingPlayer ?? GlobalVariables.instance.menuPlayer)?.rewiredPlayer;
        if (input == null || menuStrings.Length == 0)
        {
            return;
        }
        if (input.GetButtonDown(UpAction) || input.GetButtonDown(DownAction))
        {
            int step = input.GetButtonDown(UpAction) ? -1 : 1;
            ʵʶʸʼʿʿʼʵˀʻˀ((selectedIndex + step + menuStrings.Length) % menuStrings.Length, true);
        }
        else if (input.GetButtonDown(SubmitAction))
        {
            HandleMenuSelection();
        }
        else if (input.GetButtonDown(CancelAction))
        {
            OnResumeSelected();
        }
        else if (input.GetButtonDown(LeftAction))
        {
            SeekBackward();
        }
        else if (input.GetButtonDown(RightAction))
        {
            SeekForward();
        }
    }

    protected virtual void UpdateAfterTwoFrames()
    {
    }

    public virtual void SetHostMenu()
    {
    }

    protected virtual void ApplySeekNavigation(bool refresh = true)
    {
        if (refresh)
        {
            ApplyBackgroundState();
        }
    }

    protected virtual void ApplySeekNavigationAlt(bool refresh = true)
    {
        ApplySeekNavigation(refresh);
    }

    protected virtual void ApplyBackgroundState()
    {
        for (int i = 0; i < backgroundObjects.Length; i++)
        {
            backgroundObjects[i].color = i == selectedIndex ? Color.white : Color.clear;
        }
    }

    public virtual void SeekBackward()
    {
    }

    public virtual void SeekForward()
    {
    }

    public virtual void HandleMenuSelection()
    {
    }

    public virtual void OnResumeSelected()
    {
    }
}
