using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseMenu : MonoBehaviour
{
    public const int UpAction = 5;

    public const int DownAction = 14;

    public const int SubmitAction = 0;

    public const int CancelAction = 1;

    public const int LeftAction = 31;

    public const int RightAction = 32;

    public static bool unrealNotes;

    public static bool isLefty;

    public static bool isBenchmarkMode;

    public string[] menuStrings = new string[0];

    public Image[] backgroundObjects = new Image[0];

    public TextMeshProUGUI[] textObjects = new TextMeshProUGUI[0];

    protected string editingOption;

    public int selectedIndex;

    protected int visibleItems;

    protected int maxScroll;

    protected int currentSelection;

    protected int scrollOffset;

    protected bool isInMenu;

    private CHPlayer controllingPlayer;

    public void OverrideCheckPlayerIsViable(CHPlayer player)
    {
        controllingPlayer = player;
    }

    public string lastSelectedText => selectedIndex < menuStrings.Length ? menuStrings[selectedIndex] : "";

    public int menuItemCount => menuStrings.Length;

    public void UpdateTextComponents()
    {
        selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(0, menuStrings.Length - 1));
        ApplyBackgroundState();
        RefreshText();
    }

    public void RefreshText()
    {
        for (int i = 0; i < textObjects.Length; i++)
        {
            textObjects[i].text = i < menuStrings.Length ? menuStrings[i] : "";
        }
    }

    protected CHPlayer player => controllingPlayer;

    public void SetSelection(int index, bool refresh)
    {
        selectedIndex = index;
        ApplySeekNavigation(refresh);
    }

    public void SetSelection(string label)
    {
        int index = System.Array.IndexOf(menuStrings, label);
        if (index >= 0)
        {
            SetSelection(index, true);
        }
    }

    public void ResetSelection()
    {
        selectedIndex = 0;
    }

    public void SetHidden(bool hide)
    {
        gameObject.SetActive(!hide);
    }

    protected virtual void OnEnable()
    {
        isInMenu = true;
        UpdateTextComponents();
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

    protected virtual void UpdateItemLayout()
    {
        ApplyBackgroundState();
    }

    public virtual void OnSubmitSelection()
    {
        selectedIndex = scrollOffset + currentSelection;
    }

    public virtual void OnCancelPressed()
    {
        CancelPressed();
    }

    protected void CancelPressed()
    {
        selectedIndex = currentSelection = scrollOffset = 0;
        OnResumeSelected();
    }

    public virtual void OnIncrementPressed()
    {
        SetSelection((selectedIndex + menuStrings.Length - 1) % menuStrings.Length, true);
    }

    public virtual void OnDecrementValue()
    {
        SetSelection((selectedIndex + 1) % menuStrings.Length, true);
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

    public virtual void ActivateSelectedItem()
    {
    }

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
