/*
 * Runs the client side of an online lobby. TryStartLobby initialises the network client, creates
 * the song-sync Session, sends connect data built by StartClient, then calls Load. Incoming events
 * are routed by RegisterHandlers to handlers that read into reusable message objects and update
 * the shared GlobalVariables player list, the chat box and the profile menus. Outgoing Send*
 * methods fill those same message objects before sending them. A failed join, a rejection or any
 * disconnect ends in ResetToMainMenu, which undoes the slot changes made for remote players and
 * spectators.
 */
using System.Net;
using LiteNetLib;
using LiteNetLib.Utils;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnlineLobby : IChannel
{
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed lobby.
    /// </summary>
    public static OnlineLobby Instance;

    /// <summary>
    /// Created in TryStartLobby; the join, profile and disconnect handlers use it to start or reset
    /// song syncing.
    /// </summary>
    private SongSyncSender session;

    /// <summary>
    /// A slot in CHPlayerList. StartClient first sets it to the first playing slot, and
    /// OnJoinAccepted then replaces it with the index the server assigned.
    /// </summary>
    private int localPlayerIndex;

    /// <summary>
    /// Compared with LocalPlayerIndex by IsHost, and replaced whenever a host-change event arrives.
    /// </summary>
    private int hostIndex;

    /// <summary>
    /// Supplies the address or endpoint, the port, the password and the spectator flag for
    /// StartClient and IsSpectator.
    /// </summary>
    private ConnectRequest connectRequest;

    private int clientId;

    /// <summary>
    /// Reused for every SetPlayerStatus call, with only its Selection changed before each send.
    /// </summary>
    private PlayerSelectedMessage playerSelectedMessage = new PlayerSelectedMessage();

    /// <summary>
    /// Filled by the SpectatorCount handler, so SpectatorCount reports the last value received.
    /// </summary>
    private SpectatorCountMessage spectatorCountMessage = new SpectatorCountMessage();

    public int SpectatorCount => spectatorCountMessage.count;

    /// <summary>
    /// Accepts every incoming peer request without inspecting it.
    /// </summary>
    public override void HandleConnectionRequest(PeerRequest request)
    {
        request.Accept();
    }

    public override void ShowChatMessage(string message, string color)
    {
        CHNetChatBox.AddMessage(message, color, true);
    }

    /// <summary>
    /// Enters whichever state stateMessage currently holds; if that state cannot be entered, the
    /// client leaves the lobby entirely.
    /// </summary>
    protected override void OnClientStarted()
    {
        base.OnClientStarted();
        if (!TryEnterState(stateMessage.state))
        {
            ResetToMainMenu();
        }
    }

    /// <summary>
    /// Stores the received mode globally, then asks the scene object named "OnlineMenu" to redraw
    /// it.
    /// </summary>
    private void OnGameModeReceived()
    {
        GetClientContext().Read(gameModeMessage);
        GlobalVariables.instance.gameMode = gameModeMessage.gameMode;
        GameObject.Find("OnlineMenu").GetComponent<OnlineMenu>().RefreshGameMode();
    }

    /// <summary>
    /// Unconnected messages are deliberately ignored.
    /// </summary>
    public override void OnUnconnectedMessage(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    public int ClientId
    {
        get
        {
            return clientId;
        }
        private set
        {
            clientId = value;
        }
    }

    /// <summary>
    /// Sends the full profile; SendProfileUpdate sends the update form, and receivers tell them
    /// apart through isUpdate in HandleProfileReceived.
    /// </summary>
    public void SendProfile(PlayerProfile profile)
    {
        profileMessage.SetProfile(profile);
        Send(profileMessage, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Spectators skip the index check because they take no player slot. For players the check
    /// comes first, so an out-of-range index never reaches the list swap below. The update interval
    /// uses integer division, so a tickRate of 60 gives 16 ms and a tickRate of 30 gives 33 ms.
    /// </summary>
    private void OnJoinAccepted()
    {
        GetClientContext().Read(connectionOptions);
        if (!IsSpectator && !IsValidPlayerIndex(connectionOptions.playerIndex))
        {
            Debug.LogError("Join accepted with invalid player index " + connectionOptions.playerIndex);
            CHNetChatBox.AddMessage("connectionfailed", "FF0000", true);
            ResetToMainMenu();
            return;
        }
        // Captured before LocalPlayerIndex is overwritten, so the code below can tell whether the
        // server moved this player to another slot.
        int oldIndex = LocalPlayerIndex;
        LocalPlayerIndex = connectionOptions.playerIndex;
        HostIndex = connectionOptions.hostIndex;
        GlobalVariables.instance.gameMode = connectionOptions.gameMode;
        CHNetChatBox.Clear();
        CHNetManager.instance.OnConnected(connectionOptions);
        NetClient.UpdateInterval = 1000 / connectionOptions.tickRate;
        Session.SendSongStart();
        // If the server moved the local player to a new slot, the two list entries are exchanged
        // and their playerIndex fields are rewritten to match. For example, with the local player
        // at slot 0 and an assignment of 2, the local CHPlayer ends up at slot 2 and the former
        // slot-2 entry ends up at slot 0.
        if (oldIndex != LocalPlayerIndex && !IsSpectator)
        {
            CHPlayer swappedPlayer = GlobalVariables.instance.CHPlayerList[LocalPlayerIndex];
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex] = GlobalVariables.instance.CHPlayerList[oldIndex];
            GlobalVariables.instance.CHPlayerList[oldIndex] = swappedPlayer;
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex].playerIndex = LocalPlayerIndex;
            GlobalVariables.instance.CHPlayerList[oldIndex].playerIndex = oldIndex;
            PlayerProfileMenu oldMenu = null;
            PlayerProfileMenu newMenu = null;
            // Keeps the menu for the old slot and captures the menu for the new slot, blanking the
            // name of every menu except the old one, because the remote names are filled in again
            // as their profiles arrive.
            PlayerProfileMenu[] menus = UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>();
            for (int i = 0; i < menus.Length; i++)
            {
                PlayerProfileMenu menu = menus[i];
                if (menu.playerIndex == oldIndex)
                {
                    oldMenu = menu;
                }
                else
                {
                    if (menu.playerIndex == LocalPlayerIndex)
                    {
                        newMenu = menu;
                    }
                    menu.nameText.text = "";
                    menu.nameText.color = Color.white;
                }
            }
            // Exchanges the two panels' on-screen positions and indices, so the panel showing the
            // local player moves to the new slot's place and takes the new index.
            Vector2 position = oldMenu.GetComponent<RectTransform>().anchoredPosition;
            oldMenu.GetComponent<RectTransform>().anchoredPosition = newMenu.GetComponent<RectTransform>().anchoredPosition;
            newMenu.GetComponent<RectTransform>().anchoredPosition = position;
            oldMenu.playerIndex = LocalPlayerIndex;
            newMenu.playerIndex = oldIndex;
        }
        else
        {
            // Without a swap, the local player is simply marked; spectators pass -1 because they
            // own no panel.
            PlayerProfileMenu.SetLocalPlayer(IsSpectator ? (-1) : LocalPlayerIndex);
        }
    }

    /// <summary>
    /// Checks a fixed four slots and clears every playing remote player, lowering playerCount once
    /// for each one. A spectator's saved local player goes back into the slot StartClient emptied.
    /// The online flags, song-library state, audio and connection are then torn down before fading
    /// to the main menu.
    /// </summary>
    public void ResetToMainMenu()
    {
        for (int i = 0; i < 4; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying && GlobalVariables.instance.CHPlayerList[i].playerProfile.isRemotePlayer)
            {
                GlobalVariables.instance.playerCount--;
                GlobalVariables.instance.CHPlayerList[i].playerProfile = null;
            }
        }
        if (IsSpectator)
        {
            GlobalVariables.instance.CHPlayerList[GlobalVariables.instance.savedLocalPlayer.playerIndex] = GlobalVariables.instance.savedLocalPlayer;
            GlobalVariables.instance.savedLocalPlayer = null;
        }

        GlobalVariables.instance.isOnline = false;
        GlobalVariables.instance.onlineGameActive = false;
        GlobalVariables.instance.allowLocalInput = true;
        SongLibrary.ClearRecentLists();
        SongLibrary.SetAllAvailableOnline(true);
        BassAudioManager.instance.Unload();
        CHNetManager.instance.Disconnect();
        GlobalVariables.instance.ApplyFPSCap(true);
        CHNetChatBox.AddMessage("netwelcome", "8EDC4F", true);
        SongLibrary.ClearAllFilters();
        FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Main Menu", 1f);
    }

    /// <summary>
    /// An invalid index is logged and ignored. Otherwise the name is read before the profile is
    /// cleared, because clearing it removes the source of the name.
    /// </summary>
    private void OnPeerDisconnected()
    {
        GetClientContext().Read(peerDisconnectedMessage);
        if (!IsValidPlayerIndex(peerDisconnectedMessage.playerIndex))
        {
            Debug.LogError("Peer disconnect with invalid player index " + peerDisconnectedMessage.playerIndex);
            return;
        }
        string playerName = GlobalVariables.instance.CHPlayerList[peerDisconnectedMessage.playerIndex].playerProfile.playerName.CurrentValueNoTags;

        CHNetChatBox.AddMessage(Localization.Instance.TranslateText("peerdisconnect") + " " + playerName, "8EDC4F", false);
        GlobalVariables.instance.playerCount--;
        GlobalVariables.instance.CHPlayerList[peerDisconnectedMessage.playerIndex].playerProfile = null;

        // The current module is told which slot left, and the song list is rebuilt for the
        // remaining players.
        GetCurrentModule().OnPlayerLeft(peerDisconnectedMessage.playerIndex);
        Session.ResetSongList();
    }

    private void OnClientIdReceived()
    {
        GetClientContext().Read(clientIdMessage);
        ClientId = clientIdMessage.ClientId;
    }

    public void SendProfileUpdate(PlayerProfile profile)
    {
        profileMessage.SetProfileUpdate(profile);
        Send(profileMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public int LocalPlayerIndex
    {
        get
        {
            return localPlayerIndex;
        }
        private set
        {
            localPlayerIndex = value;
        }
    }

    /// <summary>
    /// The sender is identified by slot index, and the chat box resolves the name from that index.
    /// </summary>
    private void OnChatReceived()
    {
        GetClientContext().Read(chatMessage);
        CHNetChatBox.AddPlayerMessage(chatMessage.playerIndex, chatMessage.text);
    }

    /// <summary>
    /// Finds the first panel whose index matches the new player, shows the name in green and
    /// announces it. If no panel matches, nothing is shown.
    /// </summary>
    protected void ShowPeerJoined(CHPlayer player)
    {
        PlayerProfileMenu[] menus = UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>();
        for (int i = 0; i < menus.Length; i++)
        {
            PlayerProfileMenu profileMenu = menus[i];
            if (profileMenu.playerIndex == player.playerIndex)
            {
                profileMenu.nameText.text = player.playerProfile.playerName.CurrentValueNoTags;
                profileMenu.nameText.color = Color.green;
                CHNetChatBox.AddMessage(Localization.Instance.TranslateText("peerjoined") + " " + profileMenu.nameText.text, "8EDC4F", false);
                break;
            }
        }
    }

    /// <summary>
    /// Copies the received settings into the shared global chartSettings.
    /// </summary>
    private void OnChartSettingsReceived()
    {
        GetClientContext().Read(chartSettingsMessage);
        GlobalVariables.instance.chartSettings.CopyFrom(chartSettingsMessage);
    }

    public void SetPlayerStatus(byte status)
    {
        playerSelectedMessage.Selection = status;
        Send(playerSelectedMessage, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Maps each of the five GameCommand states to one module instance.
    /// </summary>
    protected override void RegisterModules()
    {
        modules.Add(GameCommand.OnlineMenu, new OnlineMenuState());
        modules.Add(GameCommand.Setlist, new SetlistState());
        modules.Add(GameCommand.PlayerSelection, new PlayerSelectionScreen());
        modules.Add(GameCommand.Gameplay, new PlayerGameplayState());
        modules.Add(GameCommand.Results, new ResultsState());
    }

    /// <summary>
    /// The message is read before any UI check, so it is consumed even when the canvas or menu is
    /// missing. The text written is the playing players' names, one per line, while the scores
    /// themselves stay available through Scores.
    /// </summary>
    private void OnScoresReceived()
    {
        GameObject canvas = GameObject.Find("Main Canvas");
        GetClientContext().Read(scoresMessage);
        if (canvas)
        {
            Transform onlineMenu = canvas.transform.Find("OnlineMenu");
            if (!onlineMenu)
            {
                return;
            }
            string playerNames = "";
            for (int i = 0; i < 4; i++)
            {
                if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
                {
                    playerNames = playerNames + GlobalVariables.instance.CHPlayerList[i].playerProfile.playerName.CurrentValueNoTags + "\n";
                }
            }
            onlineMenu.GetComponent<OnlineMenu>().latencyText.text = playerNames;
        }
    }

    /// <summary>
    /// HopoFrequency is narrowed to ushort and MultiplierNote to byte, so larger values wrap; for
    /// example, a HopoFrequency of 70000 is sent as 4464.
    /// </summary>
    public void SendChartSettings(ChartSettings settings)
    {
        chartSettingsMessage.HopoFrequency = (ushort)settings.HopoFrequency;
        chartSettingsMessage.SongEndTime = settings.SongEndTime;
        chartSettingsMessage.HasEighthnoteHopo = settings.EighthnoteHopo;
        chartSettingsMessage.MultiplierNote = (byte)settings.MultiplierNote;
        chartSettingsMessage.Delay = settings.Delay;
        chartSettingsMessage.VideoStartTime = settings.VideoStartTime;
        chartSettingsMessage.EndEvents = settings.EndEvents;
        Send(chartSettingsMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public short[] Scores
    {
        get
        {
            return scoresMessage.Scores;
        }
    }

    /// <summary>
    /// A fresh message is created for each send and carries no payload set here.
    /// </summary>
    public void SendPing()
    {
        Send(new PingMessage(), DeliveryMode.ReliableOrdered, 0);
    }

    public void SendReady()
    {
        Send(new ReadyMessage(), DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Registers itself as Instance, so the event handlers and static callers reach this object.
    /// </summary>
    public OnlineLobby(ConnectRequest request)
    {
        Instance = this;
        connectRequest = request;
    }

    public int HostIndex
    {
        get
        {
            return hostIndex;
        }
        private set
        {
            hostIndex = value;
        }
    }

    /// <summary>
    /// Goes out through the shared chatMessage on the reliable ordered channel, whereas
    /// SendChatMessage uses the unordered one.
    /// </summary>
    public void SetPlayerName(string name)
    {
        chatMessage.text = name;
        Send(chatMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public SongSyncSender Session
    {
        get
        {
            return session;
        }
        private set
        {
            session = value;
        }
    }

    /// <summary>
    /// Passes the received status to whichever module is current.
    /// </summary>
    private void OnPlayerStatusReceived()
    {
        GetClientContext().Read(playerStatusMessage);
        GetCurrentModule().OnPlayerReady(playerStatusMessage);
    }

    /// <summary>
    /// If no slot is playing, LocalPlayerIndex keeps its earlier value. The connect data is written
    /// in a fixed order: client id, password, spectator flag, then either the spectator's name or
    /// the length-prefixed profile bytes. The reading side must read it in that same order.
    /// </summary>
    private void StartClient()
    {
        for (int i = 0; i < GlobalVariables.instance.CHPlayerList.Count; i++)
        {
            if (GlobalVariables.instance.CHPlayerList[i].isPlaying)
            {
                LocalPlayerIndex = i;
                break;
            }
        }

        GetConnectData().Reset();
        GetConnectData().Put(CHNetManager.instance.ClientId);
        GetConnectData().Put(connectRequest.GetPassword());
        CHNetChatBox.Clear();
        // A spectator's real player is set aside and its slot gets a blank CHPlayer;
        // ResetToMainMenu puts the saved player back.
        if (IsSpectator)
        {
            GlobalVariables.instance.savedLocalPlayer = GlobalVariables.instance.CHPlayerList[LocalPlayerIndex];
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex] = new CHPlayer();
            CHNetChatBox.AddMessage("joinasspectator", "8EDC4F", true);
            GetConnectData().Put(true);
            GetConnectData().Put(GlobalVariables.instance.savedLocalPlayer.playerProfile.playerName.CurrentValueNoTags);
        }
        else
        {
            GetConnectData().Put(false);
            profileMessage.SetProfile(GlobalVariables.instance.CHPlayerList[LocalPlayerIndex].playerProfile);
            GetConnectData().PutBytesWithLength(profileMessage.profileData);
            CHNetChatBox.AddMessage("joinasplayer", "8EDC4F", true);
        }

        // The any-address string cannot be used as a destination, so it is replaced with loopback
        // to reach a server on this machine.
        if (connectRequest.GetAddress() == IPAddress.Any.ToString())
        {
            connectRequest.SetAddress("127.0.0.1");
        }

        // A resolved endpoint takes priority over the address and port strings.
        if (connectRequest.EndPoint != null)
        {
            NetClient.Connect(connectRequest.EndPoint, GetConnectData());
        }
        else
        {
            NetClient.Connect(connectRequest.GetAddress(), connectRequest.GetPort(), GetConnectData());
        }

        // Marks the chart settings as stale until the server sends new ones.
        GlobalVariables.instance.chartSettings.IsLoaded = false;
    }

    public void SetGameMode(GameMode gameMode)
    {
        gameModeMessage.gameMode = gameMode;
        Send(gameModeMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendStart()
    {
        Send(playerStatusMessage, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Sent unordered, so chat lines can arrive in a different order from the one they were sent
    /// in.
    /// </summary>
    public void SendChatMessage(string message)
    {
        chatMessage.text = message;
        Send(chatMessage, DeliveryMode.ReliableUnordered, 0);
    }

    public override void ShowSystemMessage(string message)
    {
        CHNetChatBox.AddMessage(message, "8EDC4F", true);
    }

    public bool IsSpectator => connectRequest.IsSpectator();

    /// <summary>
    /// Returns false with no state changed if the network client fails to start. Session must exist
    /// before StartClient and Load, because the join handler and RegisterHandlers use it. Online
    /// availability is turned off here and turned back on by ResetToMainMenu.
    /// </summary>
    public bool TryStartLobby()
    {
        if (!NetClient.Initialize())
        {
            return false;
        }
        ClientId = 0;
        Session = new SongSyncSender(GetClientContext());
        SongLibrary.SetAllAvailableOnline(false);
        StartClient();
        Load();
        return true;
    }

    /// <summary>
    /// Writes the shared stateMessage, which OnClientStarted also reads.
    /// </summary>
    public void SetReadyState(GameCommand command)
    {
        stateMessage.state = command;
        Send(stateMessage, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// The current module is re-entered only when this client becomes the host; losing host status
    /// triggers no change here.
    /// </summary>
    private void OnHostChanged()
    {
        GetClientContext().Read(hostChangedMessage);
        HostIndex = hostChangedMessage.hostIndex;
        if (IsHost)
        {
            GetCurrentModule().Enter();
            CHNetChatBox.AddMessage("onbecomehost", "8EDC4F", true);
        }
    }

    /// <summary>
    /// Drops invalid indices and any profile addressed to the local slot. An update is applied to
    /// the existing profile. A full profile replaces it with a clone of the template, filled
    /// according to the allowRemoteProfiles setting.
    /// </summary>
    public void HandleProfileReceived()
    {
        GetClientContext().Read(profileMessage);
        int playerIndex = profileMessage.playerIndex;
        if (!IsValidPlayerIndex(playerIndex))
        {
            Debug.LogError("Profile received with invalid player index " + playerIndex);
            return;
        }
        if (playerIndex == LocalPlayerIndex)
        {
            Debug.Log("Received profile update for own peer");
            return;
        }
        CHPlayer player = GlobalVariables.instance.CHPlayerList[playerIndex];
        if (profileMessage.isUpdate)
        {
            profileMessage.ApplyUpdate(player.playerProfile);
            return;
        }
        // Taken before the profile is replaced, so it reflects whether the slot was playing before
        // this message arrived.
        bool isNewPlayer = !player.isPlaying;
        player.playerProfile = GlobalVariables.instance.profileTemplate.Clone(false, true);
        profileMessage.ReadProfile(player.playerProfile, (bool)SettingsController.allowRemoteProfiles);
        player.playerIndex = profileMessage.playerIndex;
        if (player.playerProfile == null)
        {
            Debug.LogError("Profile update contains no profile!");
            int profileSize = profileMessage.profileData.Length;
            Debug.LogError(profileSize.ToString() + " profile size");
        }
        // A newcomer raises the player count, is announced and triggers a song-list rebuild; a
        // known player only has its panel name refreshed.
        if (isNewPlayer)
        {
            GlobalVariables.instance.playerCount++;
            ShowPeerJoined(player);
            Session.ResetSongList();
        }
        else
        {
            PlayerProfileMenu[] menus = UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>();
            if (menus != null)
            {
                for (int i = 0; i < menus.Length; i++)
                {
                    if (menus[i].playerIndex == player.playerIndex)
                    {
                        menus[i].nameText.text = (string)player.playerProfile.playerName;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Connection rejections carry their reason in the first byte of AdditionalData, and unknown
    /// rejection reasons fall back to "connectionfailed". Other disconnect reasons not listed leave
    /// no key set. Every path ends in ResetToMainMenu.
    /// </summary>
    public override void OnDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        string messageKey = string.Empty;
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.ConnectionFailed:
                messageKey = "connectionfailed";
                break;
            case DisconnectReason.ConnectionRejected:
                switch ((RejectReason)disconnectInfo.AdditionalData.GetByte())
                {
                    case RejectReason.ServerFull:
                    case RejectReason.LobbyFull:
                        messageKey = "fullserver";
                        break;
                    case RejectReason.NoPlayersToSpectate:
                        messageKey = "noplayerstospectate";
                        break;
                    case RejectReason.WrongVersion:
                        messageKey = "wrongserverversion";
                        break;
                    case RejectReason.NotJoinable:
                        messageKey = "serverunjoinable";
                        break;
                    case RejectReason.WrongPassword:
                        messageKey = "wrongserverpassword";
                        break;
                    default:
                        messageKey = "connectionfailed";
                        break;
                }
                break;
            case DisconnectReason.HostUnreachable:
                messageKey = "serverunreachable";
                break;
            case DisconnectReason.RemoteConnectionClose:
                messageKey = "connectionclosed";
                break;
            case DisconnectReason.Timeout:
                messageKey = "connectiontimeout";
                break;
        }
        CHNetChatBox.AddMessage(messageKey, "FF0000", true);
        ResetToMainMenu();
    }

    /// <summary>
    /// True only while the server's host index equals this client's slot; a spectator is host only
    /// if its index happens to match.
    /// </summary>
    public bool IsHost => LocalPlayerIndex == HostIndex;

    /// <summary>
    /// Bounds are taken from the list's current size; for example, with four entries, 0 to 3 pass
    /// while -1 and 4 fail.
    /// </summary>
    private static bool IsValidPlayerIndex(int index)
    {
        return index >= 0 && index < GlobalVariables.instance.CHPlayerList.Count;
    }

    /// <summary>
    /// Two handlers are bound to Session's own methods, so Session must already be set when this
    /// runs.
    /// </summary>
    protected override void RegisterHandlers()
    {
        EventManager.Register(EventCode.JoinAccepted, OnJoinAccepted);
        EventManager.Register(EventCode.ClientStarted, OnClientStarted);
        EventManager.Register(EventCode.Profile, HandleProfileReceived);
        EventManager.Register(EventCode.SongAvailability, Session.RefreshOnlineAvailability);
        EventManager.Register(EventCode.SongList, Session.Load);
        EventManager.Register(EventCode.PlayerStatus, OnPlayerStatusReceived);
        EventManager.Register(EventCode.PeerDisconnected, OnPeerDisconnected);
        EventManager.Register(EventCode.GameMode, OnGameModeReceived);
        EventManager.Register(EventCode.Chat, OnChatReceived);
        EventManager.Register(EventCode.Scores, OnScoresReceived);
        EventManager.Register(EventCode.ClientId, OnClientIdReceived);
        EventManager.Register(EventCode.ChartSettings, OnChartSettingsReceived);
        EventManager.Register(EventCode.HostChanged, OnHostChanged);
        // Only stores the count; no UI is refreshed when it changes.
        EventManager.Register(EventCode.SpectatorCount, () => GetClientContext().Read(spectatorCountMessage));
    }

    /// <summary>
    /// The success message is shown only when the manager reports no active client.
    /// </summary>
    public override void OnConnectSuccess(NetPeer peer)
    {
        if (!CHNetManager.instance.HasActiveClient)
        {
            CHNetChatBox.AddMessage("connectsuccess", "8EDC4F", true);
        }
    }
}
