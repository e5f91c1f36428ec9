using TMPro;
using UnityEngine;
using UnityEngine.UI;

// A list menu driven by the menu player (or the player who opened it): strum up and down (actions 5 and 14) move the choice, green (0) takes it,
// red (1) backs out, and left and right (31, 32) seek. The menus built on it act on the choice; one editing a value changes it with up and down
// instead. A menu without menuStrings lists items of its own instead: visibleItems rows at a time, scrolled by up to maxScroll items.
public class BaseMenu : MonoBehaviour
{
    public const int UpAction = 5;

    public const int DownAction = 14;

    public const int SubmitAction = 0;

    public const int CancelAction = 1;

    public const int LeftAction = 31;

    public const int RightAction = 32;

    // Cheat toggles for the highway: some notes drawn as open notes, notes flipped upside down, notes scattered.
    public static bool unrealNotes;

    public static bool isLefty;

    public static bool isBenchmarkMode;

    public string[] menuStrings = new string[0];

    // The rows' backgrounds, and their labels (row i shows menuStrings[i]).
    public Image[] backgroundObjects = new Image[0];

    public TextMeshProUGUI[] textObjects = new TextMeshProUGUI[0];

    // The option whose value up and down change; null while none is.
    protected string editingOption;

    public int selectedIndex;

    // The item list: the rows shown, how far it scrolls, the row chosen among those shown and the first item shown.
    protected int visibleItems;

    protected int maxScroll;

    protected int currentSelection;

    protected int scrollOffset;

    // Input is taken from OnEnable to OnDisable.
    protected bool isInMenu;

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
        RefreshText();
    }

    // The labels show menuStrings again.
    public void RefreshText()
    {
        for (int i = 0; i < textObjects.Length; i++)
        {
            textObjects[i].text = i < menuStrings.Length ? menuStrings[i] : "";
        }
    }

    // MIDISetupMenu's names: the player driving the menu, the label of the row chosen and its text row, the rows changed,
    // choosing a row.
    protected CHPlayer player => controllingPlayer;

    public string lastSelectedText => ʲʿʿʾʽʸʾˀʳʳˀ;

    protected int selectedTextIndex => selectedIndex;

    public void UpdateTextComponents() => ʺʽʳʼʸʻʸʺʵˀˀ();

    public void SetSelection(int index, bool refresh) => ʵʶʸʼʿʿʼʵˀʻˀ(index, refresh);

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
        isInMenu = true;
        ʺʽʳʼʸʻʸʺʵˀˀ();
    }

    protected virtual void OnDisable()
    {
        isInMenu = false;
    }

    protected virtual void Start()
    {
        UpdateItemLayout();
    }

    protected virtual void Update()
    {
        Rewired.Player input = (controllingPlayer ?? GlobalVariables.instance.menuPlayer)?.rewiredPlayer;
        if (input == null || !isInMenu)
        {
            return;
        }
        if (menuStrings.Length == 0)
        {
            UpdateItemList(input);
        }
        else if (input.GetButtonDown(UpAction))
        {
            OnIncrementPressed();
        }
        else if (input.GetButtonDown(DownAction))
        {
            OnDecrementValue();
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

    // Up and down move the choice within the rows shown, and scroll the list past them.
    private void UpdateItemList(Rewired.Player input)
    {
        if (input.GetButtonDown(UpAction) || input.GetButtonDown(DownAction))
        {
            int row = currentSelection + (input.GetButtonDown(UpAction) ? -1 : 1);
            if (row >= 0 && row < visibleItems)
            {
                currentSelection = row;
            }
            else
            {
                scrollOffset = Mathf.Clamp(scrollOffset + row - currentSelection, 0, maxScroll);
            }
            UpdateItemLayout();
        }
        else if (input.GetButtonDown(SubmitAction))
        {
            OnSubmitSelection();
        }
        else if (input.GetButtonDown(CancelAction))
        {
            OnCancelPressed();
        }
    }

    // Redraws the rows.
    protected virtual void UpdateItemLayout()
    {
        ApplyBackgroundState();
    }

    // The item chosen becomes selectedIndex.
    public virtual void OnSubmitSelection()
    {
        selectedIndex = scrollOffset + currentSelection;
    }

    public virtual void OnCancelPressed()
    {
        CancelPressed();
    }

    // Backing out: the choice goes back to the first item and the menu takes red's action.
    protected void CancelPressed()
    {
        selectedIndex = currentSelection = scrollOffset = 0;
        OnResumeSelected();
    }

    // Up and down: the choice moves up or down the rows, wrapping around.
    public virtual void OnIncrementPressed()
    {
        ʵʶʸʼʿʿʼʵˀʻˀ((selectedIndex + menuStrings.Length - 1) % menuStrings.Length, true);
    }

    public virtual void OnDecrementValue()
    {
        ʵʶʸʼʿʿʼʵˀʻˀ((selectedIndex + 1) % menuStrings.Length, true);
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

    // A row taken another way than with green (a pointer); nothing here has one.
    public virtual void ActivateSelectedItem()
    {
    }

    // Hooks for the screens a menu sits in and its other buttons; a menu overrides those it needs.
    public virtual void OnMenuOpened()
    {
    }

    public virtual void OnScreenEntered()
    {
    }

    public virtual void OnScreenFocused()
    {
    }

    public virtual void OnScreenHidden()
    {
    }

    public virtual void OnScreenReturn()
    {
    }

    public virtual void OnSortRefresh()
    {
    }

    public virtual void OnFocusRefresh()
    {
    }

    public virtual void OnSortReapply()
    {
    }

    public virtual void OnShowMenu()
    {
    }

    public virtual void OnJoinSelected()
    {
    }

    public virtual void OnConfirmShow()
    {
    }

    public virtual void OnBackHide()
    {
    }

    public virtual void OnQuickJoin()
    {
    }

    public virtual void OnDirectJoin()
    {
    }

    protected virtual void OnLateUpdate()
    {
    }

    protected virtual void LoadModeLabels()
    {
    }
}
