using System.Net;
using LiteNetLib;
using LiteNetLib.Utils;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnlineLobby : IChannel
{
    public static OnlineLobby Instance;

    private SongSyncSender session;

    private int localPlayerIndex;

    private int hostIndex;

    private ConnectRequest connectRequest;

    private int clientId;

    private PlayerSelectedMessage playerSelectedMessage = new PlayerSelectedMessage();

    private SpectatorCountMessage spectatorCountMessage = new SpectatorCountMessage();

    public int SpectatorCount => spectatorCountMessage.count;

    public override void HandleConnectionRequest(PeerRequest request)
    {
        request.Accept();
    }

    public override void ShowChatMessage(string message, string color)
    {
        CHNetChatBox.AddMessage(message, color, true);
    }

    protected override void OnClientStarted()
    {
        base.OnClientStarted();
        if (!TryEnterState(stateMessage.state))
        {
            ResetToMainMenu();
        }
    }

    private void OnGameModeReceived()
    {
        base.GetClientContext().Read<GameModeMessage>(gameModeMessage);
        GlobalVariables.instance.gameMode = gameModeMessage.gameMode;
        GameObject.Find("OnlineMenu").GetComponent<OnlineMenu>().RefreshGameMode();
    }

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

    public void SendProfile(PlayerProfile profile)
    {
        profileMessage.SetProfile(profile);
        base.Send(profileMessage, DeliveryMode.ReliableOrdered, 0);
    }

    private void OnJoinAccepted()
    {
        base.GetClientContext().Read<ConnectionOptions>(connectionOptions);
        if (!IsSpectator && !IsValidPlayerIndex(connectionOptions.playerIndex))
        {
            Debug.LogError((object)("Join accepted with invalid player index " + connectionOptions.playerIndex));
            CHNetChatBox.AddMessage("connectionfailed", "FF0000", true);
            ResetToMainMenu();
            return;
        }
        int oldIndex = LocalPlayerIndex;
        LocalPlayerIndex = connectionOptions.playerIndex;
        HostIndex = connectionOptions.hostIndex;
        GlobalVariables.instance.gameMode = connectionOptions.gameMode;
        CHNetChatBox.Clear();
        CHNetManager.instance.OnConnected(connectionOptions);
        NetClient.UpdateInterval = 1000 / connectionOptions.tickRate;
        Session.SendSongStart();
        if (oldIndex != LocalPlayerIndex && !IsSpectator)
        {
            CHPlayer swappedPlayer = GlobalVariables.instance.CHPlayerList[LocalPlayerIndex];
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex] = GlobalVariables.instance.CHPlayerList[oldIndex];
            GlobalVariables.instance.CHPlayerList[oldIndex] = swappedPlayer;
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex].playerIndex = LocalPlayerIndex;
            GlobalVariables.instance.CHPlayerList[oldIndex].playerIndex = oldIndex;
            PlayerProfileMenu oldMenu = null;
            PlayerProfileMenu newMenu = null;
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
                    ((Graphic)menu.nameText).color = Color.white;
                }
            }
            Vector2 position = ((Component)oldMenu).GetComponent<RectTransform>().anchoredPosition;
            ((Component)oldMenu).GetComponent<RectTransform>().anchoredPosition = ((Component)newMenu).GetComponent<RectTransform>().anchoredPosition;
            ((Component)newMenu).GetComponent<RectTransform>().anchoredPosition = position;
            oldMenu.playerIndex = LocalPlayerIndex;
            newMenu.playerIndex = oldIndex;
        }
        else
        {
            PlayerProfileMenu.SetLocalPlayer(IsSpectator ? (-1) : LocalPlayerIndex);
        }
    }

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

    private void OnPeerDisconnected()
    {
        base.GetClientContext().Read<PeerDisconnectedMessage>(peerDisconnectedMessage);
        if (!IsValidPlayerIndex(peerDisconnectedMessage.playerIndex))
        {
            Debug.LogError((object)("Peer disconnect with invalid player index " + peerDisconnectedMessage.playerIndex));
            return;
        }
        string playerName = GlobalVariables.instance.CHPlayerList[peerDisconnectedMessage.playerIndex].playerProfile.playerName.CurrentValueNoTags;

        CHNetChatBox.AddMessage(Localization.Current.GetString("peerdisconnect") + " " + playerName, "8EDC4F", false);
        GlobalVariables.instance.playerCount--;
        GlobalVariables.instance.CHPlayerList[peerDisconnectedMessage.playerIndex].playerProfile = null;

        base.GetCurrentModule().OnPlayerLeft(peerDisconnectedMessage.playerIndex);
        Session.ResetSongList();
    }

    private void OnClientIdReceived()
    {
        base.GetClientContext().Read<ClientIdMessage>(clientIdMessage);
        ClientId = clientIdMessage.ClientId;
    }

    public void SendProfileUpdate(PlayerProfile profile)
    {
        profileMessage.SetProfileUpdate(profile);
        base.Send(profileMessage, DeliveryMode.ReliableOrdered, 0);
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

    private void OnChatReceived()
    {
        base.GetClientContext().Read<ChatMessage>(chatMessage);
        CHNetChatBox.AddPlayerMessage(chatMessage.playerIndex, chatMessage.text);
    }

    protected void ShowPeerJoined(CHPlayer player)
    {
        PlayerProfileMenu[] menus = UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>();
        for (int i = 0; i < menus.Length; i++)
        {
            PlayerProfileMenu profileMenu = menus[i];
            if (profileMenu.playerIndex == player.playerIndex)
            {
                profileMenu.nameText.text = player.playerProfile.playerName.CurrentValueNoTags;
                ((Graphic)profileMenu.nameText).color = Color.green;
                CHNetChatBox.AddMessage(Localization.Current.GetString("peerjoined") + " " + profileMenu.nameText.text, "8EDC4F", false);
                break;
            }
        }
    }

    private void OnChartSettingsReceived()
    {
        base.GetClientContext().Read<ChartSettingsMessage>(chartSettingsMessage);
        GlobalVariables.instance.chartSettings.CopyFrom(chartSettingsMessage);
    }

    public void SetPlayerStatus(byte status)
    {
        playerSelectedMessage.status = status;
        base.Send(playerSelectedMessage, DeliveryMode.ReliableOrdered, 0);
    }

    protected override void RegisterModules()
    {
        modules.Add(GameCommand.OnlineMenu, new OnlineMenuState());
        modules.Add(GameCommand.Setlist, new SetlistState());
        modules.Add(GameCommand.PlayerSelection, new PlayerSelectionScreen());
        modules.Add(GameCommand.Gameplay, new PlayerGameplayState());
        modules.Add(GameCommand.Results, new ResultsState());
    }

    private void OnScoresReceived()
    {
        GameObject canvas = GameObject.Find("Main Canvas");
        base.GetClientContext().Read<ScoresMessage>(scoresMessage);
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
            ((TMP_Text)((Component)onlineMenu).GetComponent<OnlineMenu>().latencyText).text = playerNames;
        }
    }

    public void SendChartSettings(ChartSettings settings)
    {
        chartSettingsMessage.HopoFrequency = (ushort)settings.HopoFrequency;
        chartSettingsMessage.AudioOffset = settings.AudioOffset;
        chartSettingsMessage.HasEighthnoteHopo = settings.EighthnoteHopo;
        chartSettingsMessage.MultiplierNote = (byte)settings.MultiplierNote;
        chartSettingsMessage.Delay = settings.Delay;
        chartSettingsMessage.VideoStartTime = settings.VideoStartTime;
        chartSettingsMessage.EndEvents = settings.EndEvents;
        base.Send(chartSettingsMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public short[] Scores
    {
        get
        {
            return scoresMessage.Scores;
        }
    }

    public void SendPing()
    {
        base.Send(new PingMessage(), DeliveryMode.ReliableOrdered, 0);
    }

    public void SendReady()
    {
        base.Send(new ReadyMessage(), DeliveryMode.ReliableOrdered, 0);
    }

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

    public void SetPlayerName(string name)
    {
        chatMessage.text = name;
        base.Send(chatMessage, DeliveryMode.ReliableOrdered, 0);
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

    private void OnPlayerStatusReceived()
    {
        base.GetClientContext().Read<PlayerStatusMessage>(playerStatusMessage);
        base.GetCurrentModule().OnPlayerReady(playerStatusMessage);
    }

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

        base.GetConnectData().Reset();
        base.GetConnectData().Put(CHNetManager.instance.ClientId);
        base.GetConnectData().Put(connectRequest.GetPassword());
        CHNetChatBox.Clear();
        if (IsSpectator)
        {
            GlobalVariables.instance.savedLocalPlayer = GlobalVariables.instance.CHPlayerList[LocalPlayerIndex];
            GlobalVariables.instance.CHPlayerList[LocalPlayerIndex] = new CHPlayer();
            CHNetChatBox.AddMessage("joinasspectator", "8EDC4F", true);
            base.GetConnectData().Put(true);
            base.GetConnectData().Put(GlobalVariables.instance.savedLocalPlayer.playerProfile.playerName.CurrentValueNoTags);
        }
        else
        {
            base.GetConnectData().Put(false);
            profileMessage.SetProfile(GlobalVariables.instance.CHPlayerList[LocalPlayerIndex].playerProfile);
            base.GetConnectData().PutBytesWithLength(profileMessage.profileData);
            CHNetChatBox.AddMessage("joinasplayer", "8EDC4F", true);
        }

        if (connectRequest.GetAddress() == IPAddress.Any.ToString())
        {
            connectRequest.SetAddress("127.0.0.1");
        }

        if (connectRequest.EndPoint != null)
        {
            NetClient.Connect(connectRequest.EndPoint, base.GetConnectData());
        }
        else
        {
            NetClient.Connect(connectRequest.GetAddress(), connectRequest.GetPort(), base.GetConnectData());
        }

        GlobalVariables.instance.chartSettings.IsLoaded = false;
    }

    public void SetGameMode(GameMode gameMode)
    {
        gameModeMessage.gameMode = gameMode;
        base.Send(gameModeMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendStart()
    {
        base.Send(playerStatusMessage, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendChatMessage(string message)
    {
        chatMessage.text = message;
        base.Send(chatMessage, DeliveryMode.ReliableUnordered, 0);
    }

    public override void ShowSystemMessage(string message)
    {
        CHNetChatBox.AddMessage(message, "8EDC4F", true);
    }

    public bool IsSpectator => connectRequest.IsSpectator();

    public bool TryStartLobby()
    {
        if (!NetClient.Initialize())
        {
            return false;
        }
        ClientId = 0;
        Session = new SongSyncSender(base.GetClientContext());
        SongLibrary.SetAllAvailableOnline(false);
        StartClient();
        base.Load();
        return true;
    }

    public void SetReadyState(GameCommand command)
    {
        stateMessage.state = command;
        base.Send(stateMessage, DeliveryMode.ReliableOrdered, 0);
    }

    private void OnHostChanged()
    {
        base.GetClientContext().Read<HostChangedMessage>(hostChangedMessage);
        HostIndex = hostChangedMessage.hostIndex;
        if (IsHost)
        {
            base.GetCurrentModule().Enter();
            CHNetChatBox.AddMessage("onbecomehost", "8EDC4F", true);
        }
    }

    public void HandleProfileReceived()
    {
        base.GetClientContext().Read<ProfileMessage>(profileMessage);
        int playerIndex = profileMessage.playerIndex;
        if (!IsValidPlayerIndex(playerIndex))
        {
            Debug.LogError((object)("Profile received with invalid player index " + playerIndex));
            return;
        }
        if (playerIndex == LocalPlayerIndex)
        {
            Debug.Log((object)"Received profile update for own peer");
            return;
        }
        CHPlayer player = GlobalVariables.instance.CHPlayerList[playerIndex];
        if (profileMessage.isUpdate)
        {
            profileMessage.ApplyUpdate(player.playerProfile);
            return;
        }
        bool isNewPlayer = !player.isPlaying;
        player.playerProfile = GlobalVariables.instance.profileTemplate.Clone(false, true);
        profileMessage.ReadProfile(player.playerProfile, (bool)SettingsController.allowRemoteProfiles);
        player.playerIndex = profileMessage.playerIndex;
        if (player.playerProfile == null)
        {
            Debug.LogError((object)"Profile update contains no profile!");
            int profileSize = profileMessage.profileData.Length;
            Debug.LogError((object)(profileSize.ToString() + " profile size"));
        }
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

    public override void OnDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        string messageKey = string.Empty;
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.ConnectionFailed:
                messageKey = "connectionfailed";
                break;
            case DisconnectReason.ConnectionRejected:
                switch ((RejectReason)((NetDataReader)disconnectInfo.AdditionalData).GetByte())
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

    public bool IsHost => LocalPlayerIndex == HostIndex;

    private static bool IsValidPlayerIndex(int index)
    {
        return index >= 0 && index < GlobalVariables.instance.CHPlayerList.Count;
    }

    public bool IsServerRole()
    {
        return connectRequest.IsSpectator();
    }

    protected override void RegisterHandlers()
    {
        EventManager.Register(EventCode.JoinAccepted, new ActionCallback(OnJoinAccepted));
        EventManager.Register(EventCode.ClientStarted, new ActionCallback(this.OnClientStarted));
        EventManager.Register(EventCode.Profile, new ActionCallback(HandleProfileReceived));
        EventManager.Register(EventCode.SongAvailability, new ActionCallback(Session.RefreshOnlineAvailability));
        EventManager.Register(EventCode.SongList, new ActionCallback(Session.Load));
        EventManager.Register(EventCode.PlayerStatus, new ActionCallback(OnPlayerStatusReceived));
        EventManager.Register(EventCode.PeerDisconnected, new ActionCallback(OnPeerDisconnected));
        EventManager.Register(EventCode.GameMode, new ActionCallback(OnGameModeReceived));
        EventManager.Register(EventCode.Chat, new ActionCallback(OnChatReceived));
        EventManager.Register(EventCode.Scores, new ActionCallback(OnScoresReceived));
        EventManager.Register(EventCode.ClientId, new ActionCallback(OnClientIdReceived));
        EventManager.Register(EventCode.ChartSettings, new ActionCallback(OnChartSettingsReceived));
        EventManager.Register(EventCode.HostChanged, new ActionCallback(OnHostChanged));
        EventManager.Register(EventCode.SpectatorCount, () => base.GetClientContext().Read(spectatorCountMessage));
    }

    public override void OnConnectSuccess(NetPeer peer)
    {
        if (!CHNetManager.instance.HasActiveClient)
        {
            CHNetChatBox.AddMessage("connectsuccess", "8EDC4F", true);
        }
    }
}
