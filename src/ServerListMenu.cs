/*
 * Lists the game servers that answer broadcast queries and lets the player sort, scroll and join
 * them. Enabling the menu builds a ServerBrowser from the global and user-configured address lists
 * and starts a coroutine that broadcasts a fixed number of times. Meanwhile Update polls for
 * responses and redraws the rows whenever the server count changes. Sorting works in place on the
 * browser's server list: choosing a new column sorts it and choosing the same column again
 * reverses it, while currentSort and ignoreNextSort decide what the refresh callbacks do next.
 * Joining takes the entry at selectedIndex and either asks ServerDetails for a password or
 * connects through OnlineMenu by relay key.
 */
using System;
using System.Collections;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class ServerListMenu : BaseMenu
{
    /// <summary>
    /// Created anew in every OnEnable and closed in OnDisable; its server list is the shared
    /// collection that sorting, layout and joining all read.
    /// </summary>
    private ServerBrowser serverBrowser;
    private Coroutine broadcastRoutine;
    /// <summary>
    /// Set from the start of BroadcastRoutine until its last wait ends; the screen callbacks skip
    /// Reset while it is set, so a scan in progress is not restarted.
    /// </summary>
    private bool isBroadcasting;
    [SerializeField]
    private GameObject[] itemObjects;
    /// <summary>
    /// Localized mode labels, filled in Start and LoadModeLabels and shown in the mode column.
    /// </summary>
    private string versus;
    private string quickPlayString;
    /// <summary>
    /// Server count seen at the last refresh; Update compares it with the live list to notice newly
    /// received servers.
    /// </summary>
    private int serverCount;
    [SerializeField]
    private Transform thisSelection;
    [SerializeField]
    private GameObject loadIcon;
    [SerializeField]
    private GameObject[] sortOrderIcons;
    [SerializeField]
    private OnlineMenu onlineMenu;
    [SerializeField]
    private ServerDetails serverDetails;
    public TextMeshProUGUI statusText;
    /// <summary>
    /// Set false when a column is first sorted and true when the same column is pressed again and
    /// the list reversed; ShowSortIcon uses it to orient the arrow.
    /// </summary>
    private bool ascending;
    /// <summary>
    /// When set, the next OnSortRefresh, OnFocusRefresh or OnScreenReturn clears it and returns
    /// instead of moving to the next sort.
    /// </summary>
    private bool ignoreNextSort;
    [SortButton]
    public void SortPassword()
    {
        // bool.CompareTo orders false before true, so on the first press servers without a
        // password come before protected ones.
        SortBy(SortOrder.Password, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.passwordProtected.CompareTo(itemB.passwordProtected);
    }

    /// <summary>
    /// Number of broadcasts per scan; with the defaults of 3 tries and a 2 second wait, a scan
    /// lasts about 6 seconds.
    /// </summary>
    [SerializeField]
    private int maxBroadcastTries = 3;
    [SerializeField]
    private float broadcastRetryTime = 2f;
    /// <summary>
    /// Also used as an index into sortOrderIcons, so every SortOrder other than None needs a
    /// matching icon in that array.
    /// </summary>
    private SortOrder currentSort = SortOrder.None;
    /// <summary>
    /// Absolute 180 degree Z rotation given to the sort icon when ascending is false.
    /// </summary>
    private Quaternion flippedRotation = Quaternion.Euler(0f, 0f, 180f);

    public override void OnMenuOpened()
    {
        // Re-sorts by the remembered column from scratch: clearing currentSort first makes SortBy
        // take its fresh-sort branch instead of reversing the list. ignoreNextSort is then set so
        // the following refresh callback does not advance to another column.
        if(currentSort != SortOrder.None)
        {
            SortOrder sort = currentSort;
            currentSort = SortOrder.None;
            ascending = true;
            ApplySort(sort);
            ignoreNextSort = true;
        }
    }

    public override void OnScreenEntered()
    {
        if(!isBroadcasting)
        {
            Reset();
        }
    }

    [SortButton]
    public void SortGameMode()
    {
        SortBy(SortOrder.GameMode, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.gameMode.CompareTo(itemB.gameMode);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    [SortButton]
    public void SortJoinable()
    {
        SortBy(SortOrder.Joinable, Comparison);

        // As with the password column, false sorts before true, so servers that are not joinable
        // come first on the first press.
        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.joinable.CompareTo(itemB.joinable);
    }

    /// <summary>
    /// Steps to the following SortOrder by its integer value and wraps to zero on reaching 6; a
    /// value of 5 becomes 6, which becomes 0.
    /// </summary>
    private SortOrder NextSort(SortOrder currentSort)
    {
        int increment = (int)currentSort;
        increment++;
        if(increment == 6)increment = 0;
        return (SortOrder)increment;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // OnEnable creates a fresh browser, so nothing from this scan carries over.
        serverBrowser.Close();
        isInMenu = false;
        // Stops a scan still in progress so it does not keep broadcasting while the menu is
        // inactive.
        if(isBroadcasting)
        {
            StopCoroutine(broadcastRoutine);
        }
    }

    [SortButton]
    public void SortName()
    {
        SortBy(SortOrder.Name, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.serverDisplayName.CompareTo(itemB.serverDisplayName);
    }

    /// <summary>
    /// Maps a SortOrder to its sort method, which goes through SortBy; None and any unlisted value
    /// return without touching the list or icons.
    /// </summary>
    private void ApplySort(SortOrder currentSort)
    {
        switch(currentSort)
        {
            default:
                return;
            case SortOrder.Name:
                SortName();
                break;
            case SortOrder.Joinable:
                SortJoinable();
                break;
            case SortOrder.Password:
                SortPassword();
                break;
            case SortOrder.Players:
                SortPlayers();
                break;
            case SortOrder.Spectators:
                SortSpectators();
                break;
            case SortOrder.GameMode:
                SortGameMode();
                break;
        }
    }

    public override void OnScreenFocused()
    {
        if(!isBroadcasting)
        {
            Reset();
        }
    }

    /// <summary>
    /// Advances to the next column unless OnMenuOpened asked for this refresh to be skipped.
    /// </summary>
    public override void OnSortRefresh()
    {
        if(ignoreNextSort)
        {
            ignoreNextSort = false;
            return;
        }
        ApplySort(NextSort(currentSort));
    }

    protected override void OnEnable()
    {
        // The browser needs its addresses and client id before Reset, at the end of this method,
        // starts the broadcast coroutine.
        serverBrowser = new ServerBrowser();
        serverBrowser.AddAddresses(GlobalVariables.instance.serverListAddress);
        serverBrowser.AddAddresses(SettingsController.customServerAddresses.CurrentValue);
        serverBrowser.SetClientId(CHNetManager.instance.ClientId);
        // The highlight stays hidden until RefreshServerCount finds servers.
        thisSelection.gameObject.SetActive(false);
        isInMenu = true;
        Reset();
    }

    /// <summary>
    /// Clamps the number of filled rows to the item slots and works out how far the list can
    /// scroll; 12 servers with 8 slots give visibleItems 8 and maxScroll 4, while 3 servers give 3
    /// and 0.
    /// </summary>
    private void RefreshServerCount()
    {
        serverCount = serverBrowser.GetServers().Count;
        visibleItems = Mathf.Clamp(serverCount, 0, itemObjects.Length);
        maxScroll = Mathf.Clamp(serverCount - visibleItems, 0, int.MaxValue);
        thisSelection.gameObject.SetActive(true);
        UpdateItemLayout();
    }

    public override void OnFocusRefresh()
    {
        if(ignoreNextSort)
        {
            ignoreNextSort = false;
            return;
        }
        ApplySort(NextSort(currentSort));
    }

    /// <summary>
    /// Same fresh re-sort as OnMenuOpened, but ignoreNextSort ends up cleared, so the next refresh
    /// callback does advance the sort.
    /// </summary>
    public override void OnSortReapply()
    {
        if(currentSort != SortOrder.None)
        {
            SortOrder sort = currentSort;
            currentSort = SortOrder.None;
            ascending = true;
            ApplySort(sort);
            ignoreNextSort = false;
        }
    }

    /// <summary>
    /// Clears selection, scrolling and any active sort with its icon, redraws the empty list and
    /// restarts the scan; with serverCount at zero, the next Update refreshes once the list holds
    /// any servers.
    /// </summary>
    private void Reset()
    {
        serverCount = 0;
        currentSelection = 0;
        visibleItems = 0;
        maxScroll = 0;
        scrollOffset = 0;
        ascending = false;
        if(currentSort != SortOrder.None)
        {
            sortOrderIcons[(int)currentSort].SetActive(false);
            currentSort = SortOrder.None;
        }
        UpdateItemLayout();
        if(isBroadcasting)
        {
            // Stops the running scan first so only one coroutine broadcasts and clears the list.
            StopCoroutine(broadcastRoutine);
        }
        broadcastRoutine = StartCoroutine(BroadcastRoutine());
    }

    /// <summary>
    /// Shows the column's icon; when ascending, Rotate turns it 180 degrees relative to its current
    /// orientation, otherwise its rotation is set outright to flippedRotation.
    /// </summary>
    public void ShowSortIcon(SortOrder currentSort, bool ascending)
    {
        if(currentSort == SortOrder.None)return;
        GameObject icon = sortOrderIcons[(int)currentSort];
        icon.SetActive(true);
        if(ascending)
        {
            icon.transform.Rotate(0, 0, 180);
        }
        else
        {
            icon.transform.rotation = flippedRotation;
        }
    }

    public override void OnShowMenu()
    {
        CancelPressed();
        gameObject.SetActive(true);
    }

    public void OnSortNameClicked()
    {
        SortBy(SortOrder.Name, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.serverDisplayName.CompareTo(itemB.serverDisplayName);
    }

    /// <summary>
    /// On the same column the list is reversed in place instead of re-sorted, so pressing Players
    /// twice goes from lowest to highest player count and then highest to lowest. On a new column
    /// the old icon is hidden, the new column recorded and the list sorted with the comparer. Both
    /// paths redraw the icon and rows.
    /// </summary>
    private void SortBy(SortOrder newSort, Comparison<ServerEntry> comparer)
    {
        if(currentSort == newSort)
        {
            ascending = true;
            serverBrowser.GetServers().Reverse();
        }
        else
        {
            ascending = false;
            HideSortIcon(currentSort);
            currentSort = newSort;
            serverBrowser.GetServers().Sort(comparer);
        }
        ShowSortIcon(currentSort, ascending);
        UpdateItemLayout();
    }

    public override void OnJoinSelected()
    {
        // With no servers there is nothing at selectedIndex, so the join is skipped. Protected
        // servers go to ServerDetails for a password and others connect directly by relay key;
        // unlike OnSubmitSelection, this menu stays active.
        if(serverCount == 0)return;
        base.OnSubmitSelection();
        ServerEntry thisServer = serverBrowser.GetServers()[selectedIndex];
        gameObject.SetActive(true);
        if(thisServer.passwordProtected)
        {
            serverDetails.StartJoin(thisServer);
        }
        else
        {
            onlineMenu.Connect(new ConnectRequest{RelayCode = thisServer.relayKey});
        }
    }

    public void HideSortIcon(SortOrder currentSort)
    {
        if(currentSort == SortOrder.None)return;
        GameObject icon = sortOrderIcons[(int)currentSort];
        icon.SetActive(false);
    }

    public override void OnScreenHidden()
    {
        if(!isBroadcasting)
        {
            Reset();
        }
    }

    /// <summary>
    /// Clears previously found servers, then sends one broadcast per try and waits
    /// broadcastRetryTime after each, leaving replies to be collected by Update. Only after the
    /// final wait does it hide the load icon and, if nothing answered, show the translated
    /// no-servers message.
    /// </summary>
    private IEnumerator BroadcastRoutine()
    {
        isBroadcasting = true;
        serverBrowser.GetServers().Clear();
        loadIcon.SetActive(true);
        statusText.text = "";
        for(int i = 0; i < maxBroadcastTries; i++)
        {
            serverBrowser.SendBroadcast();
            yield return new WaitForSeconds(broadcastRetryTime);
        }
        loadIcon.SetActive(false);
        isBroadcasting = false;
        if(serverBrowser.GetServers().Count == 0)
        {
            statusText.text = Localization.Instance.TranslateText("noserversfound");
        }
    }

    [SortButton]
    public void SortSpectators()
    {
        SortBy(SortOrder.Spectators, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.spectatorCount.CompareTo(itemB.spectatorCount);
    }

    /// <summary>
    /// Like RefreshServerCount, but keeps the highlight hidden and counts at least one visible item
    /// even for an empty list, so maxScroll stays 0 when serverCount is 0 or 1.
    /// </summary>
    private void RefreshServerCountHidden()
    {
        serverCount = serverBrowser.GetServers().Count;
        visibleItems = Mathf.Clamp(serverCount, 1, itemObjects.Length);
        maxScroll = Mathf.Clamp(serverCount - visibleItems, 0, int.MaxValue);
        thisSelection.gameObject.SetActive(false);
        UpdateItemLayout();
    }

    public override void OnScreenReturn()
    {
        // Same skip-or-advance rule as OnSortRefresh.
        if(ignoreNextSort)
        {
            ignoreNextSort = false;
            return;
        }
        ApplySort(NextSort(currentSort));
    }

    protected override void Start()
    {
        versus = Localization.Instance.TranslateText("Versus");
        quickPlayString = Localization.Instance.TranslateText("Quickplay");
        base.Start();
    }

    /// <summary>
    /// Also polls for replies here and, when the count changes, refreshes without showing the
    /// highlight.
    /// </summary>
    protected override void OnLateUpdate()
    {
        serverBrowser.ReceiveResponses();
        if(serverCount != serverBrowser.GetServers().Count)
        {
            RefreshServerCountHidden();
        }
        base.Update();
    }

    /// <summary>
    /// Collects replies that have arrived and rebuilds the rows only when the number of known
    /// servers changed, not every frame.
    /// </summary>
    protected override void Update()
    {
        serverBrowser.ReceiveResponses();
        if(serverCount != serverBrowser.GetServers().Count)
        {
            RefreshServerCount();
        }
        base.Update();
    }

    public override void OnCancelPressed()
    {
        CancelPressed();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Same join path as OnJoinSelected, but hides this menu before handing off.
    /// </summary>
    public override void OnSubmitSelection()
    {
        if(serverCount == 0)return;
        base.OnSubmitSelection();
        ServerEntry thisServer = serverBrowser.GetServers()[selectedIndex];
        gameObject.SetActive(false);
        if(thisServer.passwordProtected)
        {
            serverDetails.StartJoin(thisServer);
        }
        else
        {
            onlineMenu.Connect(new ConnectRequest{RelayCode = thisServer.relayKey});
        }
    }

    public override void OnBackHide()
    {
        CancelPressed();
        gameObject.SetActive(false);
    }

    public override void OnConfirmShow()
    {
        if(serverCount == 0)return;
        base.OnSubmitSelection();
        ServerEntry thisServer = serverBrowser.GetServers()[selectedIndex];
        gameObject.SetActive(true);
        if(thisServer.passwordProtected)
        {
            serverDetails.StartJoin(thisServer);
        }
        else
        {
            onlineMenu.Connect(new ConnectRequest{RelayCode = thisServer.relayKey});
        }
    }

    /// <summary>
    /// Hands off to ServerDetails with no server chosen and hides this menu; OnDirectJoin does the
    /// same.
    /// </summary>
    public override void OnQuickJoin()
    {
        base.OnQuickJoin();
        serverDetails.StartJoin();
        gameObject.SetActive(false);
    }

    protected override void LoadModeLabels()
    {
        versus = Localization.Instance.TranslateText("Versus");
        quickPlayString = Localization.Instance.TranslateText("Quickplay");
        base.LoadModeLabels();
    }

    [SortButton]
    public void SortPlayers()
    {
        SortBy(SortOrder.Players, Comparison);

        int Comparison(ServerEntry itemA, ServerEntry itemB)
            => itemA.playerCount.CompareTo(itemB.playerCount);
    }

    public override void OnDirectJoin()
    {
        base.OnQuickJoin();
        serverDetails.StartJoin();
        gameObject.SetActive(false);
    }

    protected override void UpdateItemLayout()
    {
        // An empty list forces selection and scroll back to the top so the highlight and slots
        // start from row 0.
        if(serverCount == 0)
        {
            scrollOffset = currentSelection = 0;
        }
        // The highlight starts at 250 and moves 50 units down per row, so row 2 sits at 150.
        thisSelection.localPosition = new Vector3(0f, 250 - 50 * currentSelection);
        for(int i = 0; i < itemObjects.Length; i++)
        {
            // Slot i shows the server at scrollOffset + i; with scrollOffset 4, slot 0 shows
            // server 4, and slots past the last server are hidden.
            int serverIndex = scrollOffset + i;
            if(serverIndex >= serverCount)
            {
                itemObjects[i].SetActive(false);
            }
            else
            {
                itemObjects[i].SetActive(true);
                ServerEntry server = serverBrowser.GetServers()[serverIndex];
                Transform item = itemObjects[i].transform;
                // The selected slot is drawn black and the rest white; currentSelection is
                // compared with the slot index, not the server index.
                Color color = i == currentSelection ? Color.black : Color.white;
                // Each item object needs this child order: name, joinable icon, password icon,
                // players, spectators, mode.
                Transform nameField = item.GetChild(0);
                Transform joinableIcon = item.GetChild(1);
                Transform passwordIcon = item.GetChild(2);
                Transform playersField = item.GetChild(3);
                Transform spectatorsField = item.GetChild(4);
                Transform modeField = item.GetChild(5);
                nameField.GetComponent<ScrollingText>().SetColoredTextAndRestart(server.serverDisplayName, color, i == currentSelection);
                // Any mode other than Quickplay shows the Versus label.
                modeField.GetComponent<TextMeshProUGUI>().text = server.gameMode == GameMode.Quickplay ? quickPlayString : versus;
                // Counts read as current over maximum, so 3 players of 8 shows "3/8".
                playersField.GetComponent<TextMeshProUGUI>().text = string.Format("{0}/{1}", server.playerCount, server.maxPlayers);
                spectatorsField.GetComponent<TextMeshProUGUI>().text = string.Format("{0}/{1}", server.spectatorCount, server.maxSpectators);
                passwordIcon.gameObject.SetActive(server.passwordProtected);
                joinableIcon.gameObject.SetActive(server.joinable);
                modeField.GetComponent<TextMeshProUGUI>().color = color;
                playersField.GetComponent<TextMeshProUGUI>().color = color;
                spectatorsField.GetComponent<TextMeshProUGUI>().color = color;
                passwordIcon.GetComponent<Image>().color = color;
                joinableIcon.GetComponent<Image>().color = color;
            }
        }
    }
}
