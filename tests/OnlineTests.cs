/*
 * Runs online play end to end on loopback. Each test gets its own GameServer on a free port and a
 * temporary PROGRAM_DATA folder with a Songs directory. Song writes a chart and a silent stem into
 * that folder. Menu scans the folder, boots the game with a named bot profile and loads the main
 * menu, and Game additionally connects through OnlineMenu. Player adds scripted OnlineTestClient
 * peers. RunUntil advances the servers, the peers and one 60 fps engine frame per round until the
 * condition holds or the time runs out. Dispose disconnects the game first and then resets the
 * static game state and deletes the folder, so the next test starts clean.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Online play on loopback: the server stand-in, the game (one client, through the game's classes on the stand-in engine)
// and an OnlineTestClient as the other player.
public class OnlineTests : IDisposable
{
    /// <summary>
    /// Started on port 0 in the constructor, so the system picks a free port and tests read it back
    /// through server.Port.
    /// </summary>
    private readonly GameServer server = new GameServer();

    private readonly List<OnlineTestClient> clients = new List<OnlineTestClient>();

    /// <summary>
    /// Extra servers for the server-list tests. They are polled and stopped along with the main
    /// one.
    /// </summary>
    private readonly List<GameServer> others = new List<GameServer>();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary folder.
    /// </summary>
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    private readonly string songs;

    public OnlineTests()
    {
        // Must be set before any game code reads the data folder.
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
        songs = Directory.CreateDirectory(Path.Combine(data, "Songs")).FullName;
        Assert.True(server.Start(0));
    }

    public void Dispose()
    {
        CHNetManager.instance?.Disconnect();
        clients.ForEach(client => client.Close());
        server.Stop();
        others.ForEach(other => other.Stop());
        SettingsController.customServerAddresses.Reset();
        Engine.Reset();
        CHNetChatBox.Clear();
        typeof(VersusScoring).GetProperty("PlayerStats").SetValue(null, null);
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(data, true);
    }

    // A song of the library: its chart's [ExpertSingle] notes, with a silent guitar stem.
    private void Song(string name, string notes = "  768 = N 0 0\n  960 = N 1 0\n", double seconds = 4)
    {
        string folder = Directory.CreateDirectory(Path.Combine(songs, name)).FullName;
        File.WriteAllText(Path.Combine(folder, "notes.chart"), "[Song]\n{\n  Name = \"" + name + "\"\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = TS 4\n  0 = B 120000\n}\n"
            + "[Events]\n{\n  0 = E \"section Intro\"\n}\n[ExpertSingle]\n{\n" + notes + "}\n");
        File.WriteAllBytes(Path.Combine(folder, "guitar.wav"), AudioTests.Wav(seconds));
    }

    // The game with its library and one local bot player on the online screens.
    private GlobalVariables Menu(string name)
    {
        // The scan has to finish before boot, so that the library is complete when the menus open.
        SongScanner.Scan(songs);
        PlayerProfile profile = GameplayTests.Bot;
        profile.playerName.CurrentValue = name;
        GlobalVariables globals = Boot.Start(null, profile);
        OnlineScenes.Register();
        SceneManager.LoadScene("Main Menu");
        // One 60 fps frame lets the scene load take effect.
        Engine.Frame(1f / 60f);
        return globals;
    }

    // The game joining the server through the online menu.
    private GlobalVariables Game(string name, string password = "", bool spectator = false)
    {
        GlobalVariables globals = Menu(name);
        Connect(password, spectator);
        return globals;
    }

    private void Connect(string password = "", bool spectator = false)
    {
        // The relay code is host:port on loopback.
        UnityEngine.Object.FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = "127.0.0.1:" + server.Port, Password = password, Spectator = spectator });
    }

    private OnlineTestClient Player(string name, string password = "")
    {
        // Adding the peer to clients means RunUntil ticks it and Dispose closes it.
        OnlineTestClient client = new OnlineTestClient();
        clients.Add(client);
        PlayerProfile profile = new PlayerProfile();
        profile.playerName.CurrentValue = name;
        client.Join(server.Port, password, profile);
        return client;
    }

    // Frames of the game, the servers and the test clients until done (at most 10 s of real time, or the given time).
    private bool RunUntil(Func<bool> done, int milliseconds = 10000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < milliseconds)
        {
            server.Poll();
            others.ForEach(other => other.Poll());
            clients.ForEach(client => client.Tick());
            Engine.Frame(1f / 60f);
            Thread.Sleep(1);
        }
        return done();
    }

    // A chat line without its colour tags.
    private static string Plain(string line)
    {
        // Removes every tag between angle brackets, leaving the visible text.
        return System.Text.RegularExpressions.Regex.Replace(line, "<[^>]*>", "");
    }

    private static string Name(int slot)
    {
        // Single fails unless exactly one profile panel has that slot.
        return UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>().Single(menu => menu.playerIndex == slot).nameText.text;
    }

    [Fact]
    public void PlayersJoinTheLobbyExchangeProfilesAndChatAndAWrongPasswordIsRefused()
    {
        // A wrong password first: the chat must show three lines and the Menu object must be
        // replaced before the right password is tried.
        server.password = "secret";
        GlobalVariables globals = Game("Ann", "guess");
        GameObject menu = GameObject.Find("Menu");
        Assert.True(RunUntil(() => CHNetChatBox.lines.Count == 3 && GameObject.Find("Menu") != menu));
        Assert.Equal(new[] { "Joining as a player.", "Wrong password.", "Welcome to online play." }, CHNetChatBox.lines.Select(Plain));
        Assert.True(CHNetManager.instance.IsDisconnected);

        UnityEngine.Object.FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = "127.0.0.1:" + server.Port, Password = "secret" });
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        OnlineTestClient bob = Player("Bob", "secret");
        List<ChatMessage> chats = bob.Keep<ChatMessage>();
        Assert.True(RunUntil(() => Name(1) == "Bob" && bob.profiles.Count == 1));
        // Ann connected first, so she takes index 0 and is host. Bob gets index 1.
        Assert.Equal(new[] { 0, 1 }, new[] { OnlineLobby.Instance.LocalPlayerIndex, bob.options.playerIndex });
        Assert.True(OnlineLobby.Instance.IsHost);
        Assert.Equal(2, globals.playerCount);
        Assert.Equal("Bob", globals.CHPlayerList[1].playerProfile.playerName.CurrentValue);
        Assert.True(globals.CHPlayerList[1].IsRemote);
        PlayerProfile ann = new PlayerProfile();
        // Bob reads Ann's profile the way a settings-allowed read does.
        bob.profiles[0].ReadProfile(ann, true);
        Assert.Equal("Ann", ann.playerName.CurrentValue);

        OnlineLobby.Instance.SendChatMessage("hello");
        bob.Send(new ChatMessage { text = "hi Ann" }, DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => chats.Count == 2 && CHNetChatBox.lines.Any(line => line.Contains("hi Ann"))));
        // Sorting the lines removes any dependence on which chat message arrived first.
        Assert.Equal(new[] { "0: hello", "1: hi Ann" }, chats.Select(chat => chat.playerIndex + ": " + chat.text).OrderBy(line => line));
        Assert.Contains("Bob: hi Ann", CHNetChatBox.lines.Select(Plain));
    }

    [Fact]
    public void SongSyncMarksTheSongsBothPlayersHave()
    {
        Song("Alpha");
        Song("Beta");
        Song("Gamma");
        Game("Ann");
        Assert.True(RunUntil(() => SongSyncSender.SongListProgress == 3));
        Assert.Equal(3, SongSyncSender.OnlineSongCount);
        Assert.Contains("Syncing the song list.", CHNetChatBox.lines.Select(Plain));

        SongEntry[] library = SongLibrary.SongsByChecksum.ToArray();
        SongHash other = new SongHash();
        // Sixteen bytes of 7 give a checksum that no scanned song has.
        other.SetData(Enumerable.Repeat((byte)7, 16).ToArray());
        // Bob offers the unknown hash, then library songs 2 and 0.
        OnlineTestClient bob = new OnlineTestClient { songs = new[] { other, library[2].checksum, library[0].checksum } };
        clients.Add(bob);
        bob.Join(server.Port);
        Assert.True(RunUntil(() => bob.availability.Count == 3 && SongSyncSender.SongListProgress == 3 && SongSyncSender.OnlineSongCount == 2));
        // The game marks only the two songs Bob also has. Bob's flags follow his own order: the
        // unknown hash first, so that flag is false.
        Assert.Equal(new[] { true, false, true }, library.Select(song => song.isAvailableOnline));
        Assert.Equal(new[] { false, true, true }, bob.availability);
    }

    // Bob, the first player, with the library's first song.
    private OnlineTestClient SyncedPlayerAlone()
    {
        // Waits until the server confirms the single offered song, that is, one true flag.
        OnlineTestClient bob = new OnlineTestClient { songs = new[] { SongLibrary.AllSongs[0].checksum } };
        clients.Add(bob);
        PlayerProfile profile = new PlayerProfile();
        profile.playerName.CurrentValue = "Bob";
        bob.Join(server.Port, profile: profile);
        Assert.True(RunUntil(() => bob.availability.SequenceEqual(new[] { true })));
        return bob;
    }

    // Bob, a second player with the game's songs, once the song sync is done on both sides.
    private OnlineTestClient SyncedPlayer()
    {
        // Offers every checksum in the library. Both sides must mark every song before this
        // returns.
        OnlineTestClient bob = new OnlineTestClient { songs = SongLibrary.SongsByChecksum.Select(song => song.checksum).ToArray() };
        clients.Add(bob);
        PlayerProfile profile = new PlayerProfile();
        profile.playerName.CurrentValue = "Bob";
        bob.Join(server.Port, profile: profile);
        Assert.True(RunUntil(() => SongLibrary.AllSongs.All(song => song.isAvailableOnline) && bob.availability.Count == bob.songs.Length && bob.availability.All(flag => flag)));
        return bob;
    }

    /// <summary>
    /// The cast throws if the current module is of another type, which fails the test at that
    /// point.
    /// </summary>
    private static T Module<T>() where T : GameplayModule
    {
        return (T)OnlineLobby.Instance.GetCurrentModule();
    }

    [Fact]
    public void TheHostPicksASongAndBothPlayItFromTheSetlistThroughPlayerSelectionToTheResults()
    {
        Song("Alpha", FiveNotes);
        GlobalVariables globals = Game("Ann");
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        OnlineTestClient bob = SyncedPlayer();
        List<PlayerIndexMessage> added = bob.Keep<PlayerIndexMessage>();
        List<SetlistMessage> locks = bob.Keep<SetlistMessage>();
        List<PlayerSelectedMessage> selections = bob.Keep<PlayerSelectedMessage>();
        List<PlayerStatusMessage> statuses = bob.Keep<PlayerStatusMessage>();
        List<ChartSettingsMessage> settings = bob.Keep<ChartSettingsMessage>();
        List<PlayerProfile2> stats = bob.Keep<PlayerProfile2>();
        OnlineLobby lobby = OnlineLobby.Instance;
        SongEntry alpha = SongLibrary.AllSongs[0];

        lobby.SetReadyState(GameCommand.Setlist);
        // SetReadyState(Setlist) must move both the game and Bob into the setlist state.
        Assert.True(RunUntil(() => lobby.GetCurrentModule() is SetlistState && bob.CurrentState == GameCommand.Setlist));
        Module<SetlistState>().SelectSong(alpha);
        SetlistMenu setlist = UnityEngine.Object.FindObjectOfType<SetlistMenu>();
        Assert.True(RunUntil(() => added.Count == 1 && setlist.songs.Count == 1));
        // The setlist label reads song name, then the name of the player who picked it.
        Assert.Equal("Alpha - Ann", setlist.labels[0]);
        Module<SetlistState>().SetSongLocked(true);
        Assert.True(RunUntil(() => locks.Count == 1));
        Assert.True(locks[0].IsLocked);
        lobby.SetReadyState(GameCommand.Start);
        Assert.True(RunUntil(() => lobby.GetCurrentModule() is PlayerSelectionScreen && bob.CurrentState == GameCommand.PlayerSelection));
        // The locked setlist's first song becomes the track the game is about to play.
        Assert.Same(alpha, globals.trackMetaData);

        bob.Send(new PlayerSelectedMessage { Selection = 3 }, DeliveryMode.ReliableOrdered, 0);
        bob.Send(new PlayerStatusMessage(), DeliveryMode.ReliableOrdered, 0);
        // Ann's choice 2 must reach Bob as slot 0, and Bob's choice 3 must show on his panel in
        // the game.
        lobby.SetPlayerStatus(2);
        lobby.SendStart();
        PlayerSelectionMenu bobsPanel = UnityEngine.Object.FindObjectsOfType<PlayerSelectionMenu>().Single(menu => menu.PlayerIndex == 1);
        Assert.True(RunUntil(() => bobsPanel.isReady && selections.Count == 1 && statuses.Count == 1));
        Assert.Equal(3, bobsPanel.selection);
        Assert.Equal(new[] { 0, 2 }, new int[] { selections[0].PlayerSlot, selections[0].Selection });
        Assert.Equal(0, statuses[0].PlayerIndex);

        // Registered before Continue so that Ann's statuses sent during the song are captured.
        List<PlayerStatus> plays = bob.Keep<PlayerStatus>();
        lobby.SetReadyState(GameCommand.Continue);
        Assert.True(RunUntil(() => GameObject.Find("Game Manager") != null && bob.CurrentState == GameCommand.Gameplay && settings.Count == 1));
        GameManager game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        bob.Send(new PlayerStatusMessage(), DeliveryMode.ReliableOrdered, 0);
        // The song clock only moves after Bob's ready status, and Bob must see the song-start
        // status that the server sends with GameServer.SongStartIndex.
        Assert.True(RunUntil(() => statuses.Any(status => status.PlayerIndex == GameServer.SongStartIndex) && game.songTime > 0));
        // The sent end time is one second earlier than the game's own songEndTime.
        Assert.Equal(game.songEndTime - 1d, settings[0].SongEndTime, 3);

        bob.Send(new PlayerStatus { score = 100, combo = 2, notesHit = 2 }, DeliveryMode.ReliableOrdered, 0);
        bob.Send(new SoloSnapshot { percent = 40 }, DeliveryMode.ReliableOrdered, 0);
        UnityEngine.UI.Text solo = game.players[1].soloCounter.GetComponentInChildren<UnityEngine.UI.Text>();
        Assert.True(RunUntil(() => game.players[1].score == 100 && solo.text == "40%"));
        Assert.Equal(new[] { 2, 2 }, new[] { game.players[1].combo, game.players[1].notesHitCount });
        bob.Send(new RoundEndPacket(), DeliveryMode.ReliableOrdered, 0);
        // RoundEndPacket clears Bob's solo counter text.
        Assert.True(RunUntil(() => solo.text == ""));
        // Bob's final stats are what lets the game move on to the results.
        bob.Send(new PlayerProfile2 { PlayerStats = new PlayerStats { score = 100, notesHit = 2, totalNotes = 5 } }, DeliveryMode.ReliableOrdered, 0);

        Assert.True(RunUntil(() => lobby.GetCurrentModule() is ResultsState && GameObject.Find("Results") != null && bob.CurrentState == GameCommand.Results));
        // Ann's bot score of 325 must be stored locally, sent to Bob as her final stats and sent
        // as a PlayerStatus from slot 0.
        Assert.Equal(new[] { 325, 100 }, VersusScoring.PlayerStats.Take(2).Select(stat => stat.score));
        Assert.Equal(325, stats.Single().PlayerStats.score);
        Assert.Contains(plays, status => status.PlayerIndex == 0 && status.score == 325);
        Assert.Equal(0, stats.Single().PlayerSlot);
        Assert.Contains(GameCommand.EndSong, bob.commands);
        bob.Send(new PlayerStatusMessage(), DeliveryMode.ReliableOrdered, 0);
        PlayerStatsBox bobsBox = UnityEngine.Object.FindObjectsOfType<PlayerStatsBox>().Single(box => box.PlayerIndex == 1);
        // Bob's ready status after the song shows as "Ready" in his results box.
        Assert.True(RunUntil(() => bobsBox.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Ready"));
    }

    /// <summary>
    /// Notes at five tick positions, from 768 to 1536, with a chord at 1152 and a 192-tick sustain
    /// on the last note.
    /// </summary>
    private const string FiveNotes = "  768 = N 0 0\n  960 = N 1 0\n  1152 = N 2 0\n  1152 = N 3 0\n  1344 = N 7 0\n  1536 = N 4 192\n";

    [Fact]
    public void ASpectatorJoinsAndFollowsTheSongThePlayerHostsToTheResults()
    {
        Song("Alpha", FiveNotes);
        // A rescan ensures that SongLibrary.AllSongs[0] exists before Bob offers its checksum.
        SongScanner.Scan(songs);
        OnlineTestClient bob = SyncedPlayerAlone();
        GlobalVariables globals = Game("Ann", spectator: true);
        CHPlayer ann = globals.savedLocalPlayer;
        Assert.Equal("Ann", ann.playerProfile.playerName.CurrentValue);
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected && Name(0) == "Bob"));
        Assert.True(OnlineLobby.Instance.IsSpectator);
        Assert.Equal("Bob", globals.CHPlayerList[0].playerProfile.playerName.CurrentValue);

        bob.SendState(GameCommand.Setlist);
        Assert.True(RunUntil(() => bob.CurrentState == GameCommand.Setlist && OnlineLobby.Instance.GetCurrentModule() is SetlistState));
        bob.Send(new SongSelectionData { SongIndex = 0, EncoreSetting = 100 }, DeliveryMode.ReliableOrdered, 0);
        SetlistMenu setlist = UnityEngine.Object.FindObjectOfType<SetlistMenu>();
        Assert.True(RunUntil(() => setlist.songs.Count == 1));
        Assert.Equal("Alpha - Bob", setlist.labels[0]);
        bob.SendState(GameCommand.Start);
        Assert.True(RunUntil(() => OnlineLobby.Instance.GetCurrentModule() is PlayerSelectionScreen));
        bob.SendState(GameCommand.Continue);
        Assert.True(RunUntil(() => GameObject.Find("Game Manager") != null && OnlineLobby.Instance.GetCurrentModule() is PlayerGameplayState));
        GameManager game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        // Without chart settings and a start signal from the host, 300 ms of frames must not spawn
        // any players.
        RunUntil(() => false, 300);
        Assert.False(game.playersSpawned);

        bob.Send(new ChartSettingsMessage { SongEndTime = 5d }, DeliveryMode.ReliableOrdered, 0);
        bob.Send(new PlayerStatusMessage(), DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => game.playersSpawned && game.songTime > 0));
        // Bob's end time of 5 s becomes 6 s in the game, the same one-second difference the host
        // side sends.
        Assert.Equal(6d, game.songEndTime);
        // Only Bob's slot gets a player object; the spectator plays nothing.
        Assert.Equal(new[] { true, false }, game.players.Take(2).Select(player => player != null));
        bob.Send(new PlayerStatus { score = 150, combo = 3, notesHit = 3 }, DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => game.players[0].score == 150));

        bob.Send(new PlayerProfile2 { PlayerStats = new PlayerStats { score = 150, notesHit = 3, totalNotes = 5 } }, DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => OnlineLobby.Instance.GetCurrentModule() is ResultsState && GameObject.Find("Results") != null));
        Assert.Equal(150, VersusScoring.PlayerStats[0].score);

        // When the server stops, the game returns to the menu. Ann's saved player is put back in
        // slot 0 and the saved copy is cleared.
        server.Stop();
        Assert.True(RunUntil(() => CHNetManager.instance.IsDisconnected && GameObject.Find("Menu") != null));
        Assert.Same(ann, globals.CHPlayerList[0]);
        Assert.Null(globals.savedLocalPlayer);
        Assert.Contains("The server closed the connection.", CHNetChatBox.lines.Select(Plain));
    }

    [Fact]
    public void TheServerListFindsTheServersOnLoopbackSortsThemAndJoinsOneWithItsPassword()
    {
        server.name = "Bravo";
        server.password = "secret";
        GameServer alpha = new GameServer { name = "Alpha", gameMode = GameMode.Versus };
        others.Add(alpha);
        Assert.True(alpha.Start(0));
        Player("Bob", "secret");
        // Alpha is found only through custom_server_addresses in settings.ini, and Bravo through
        // serverListAddress.
        File.WriteAllText(Path.Combine(data, "settings.ini"), "[game]\ncustom_server_addresses = 127.0.0.1:" + alpha.Port + "\n");
        Settings.Load();
        GlobalVariables globals = Menu("Ann");
        CHPlayer ann = globals.CHPlayerList[0];
        globals.serverListAddress = "127.0.0.1:" + server.Port;
        Transform list = GameObject.Find("Menu").transform.Find("Server List");
        ServerListMenu menu = list.GetComponent<ServerListMenu>();
        menu.Show();
        // Waits until the loading marker is hidden and at least one second of game time has
        // passed.
        Assert.True(RunUntil(() => !list.Find("Loading").gameObject.activeSelf && Time.time > 1f));
        Assert.Equal("", menu.statusText.text);

        menu.SortName();
        Assert.Equal(new[] { "Alpha", "Bravo" }, Enumerable.Range(0, 2).Select(i => Column(list, i, 0)));
        // Bravo shows Bob as 1/4. Column 2's icon is on only for Bravo, the server with a
        // password.
        Assert.Equal(new[] { "0/4", "0/4", "Versus" }, new[] { Column(list, 0, 3), Column(list, 0, 4), Column(list, 0, 5) });
        Assert.Equal(new[] { "1/4", "0/4", "Quickplay" }, new[] { Column(list, 1, 3), Column(list, 1, 4), Column(list, 1, 5) });
        Assert.Equal(new[] { true, false, true, true }, new[] { Icon(list, 0, 1), Icon(list, 0, 2), Icon(list, 1, 1), Icon(list, 1, 2) });
        // With two servers, the third row stays hidden.
        Assert.False(list.Find("Row 2").gameObject.activeSelf);
        menu.SortPlayers();
        // A second sort by players reverses the order, putting Bravo with its one player first.
        menu.SortPlayers();
        Assert.Equal(new[] { "Bravo", "Alpha" }, Enumerable.Range(0, 2).Select(i => Column(list, i, 0)));
        Assert.Equal(new[] { false, true }, new[] { list.Find("Sort Name").gameObject.activeSelf, list.Find("Sort Players").gameObject.activeSelf });

        // Submitting the selected row, Bravo, closes the list and opens its details.
        menu.OnSubmitSelection();
        ServerDetails details = UnityEngine.Object.FindObjectOfType<ServerDetails>();
        Assert.False(list.gameObject.activeSelf);
        Assert.Equal("Bravo", details.server.serverDisplayName);
        details.password = "secret";
        details.Join();
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected && Name(0) == "Bob"));
        // Joining after Bob gives Ann index 1. Her player moves from slot 0 to slot 1.
        Assert.Equal(1, OnlineLobby.Instance.LocalPlayerIndex);
        Assert.Same(ann, globals.CHPlayerList[1]);
        Assert.Equal(1, ann.playerIndex);
        Assert.Equal(2, server.PlayerCount);
    }

    private static string Column(Transform list, int row, int column)
    {
        return list.Find("Row " + row).GetChild(column).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    private static bool Icon(Transform list, int row, int column)
    {
        return list.Find("Row " + row).GetChild(column).gameObject.activeSelf;
    }

    [Fact]
    public void EachRejectionIsShownAndTheGameIsBackOnTheMenu()
    {
        GlobalVariables globals = Game("Ann", spectator: true);
        // A spectator with no players on the server is refused. The game returns to the menu with
        // Ann still in slot 0.
        Assert.True(RunUntil(() => CHNetChatBox.lines.Count == 3 && GameObject.Find("Menu") != null));
        Assert.Equal("There are no players to watch.", Plain(CHNetChatBox.lines[1]));
        Assert.Equal("Ann", globals.CHPlayerList[0].playerProfile.playerName.CurrentValue);

        // Filling every player slot makes the next join fail as full.
        OnlineTestClient[] players = Enumerable.Range(0, GameServer.MaxPlayers).Select(i => Player("Player " + i)).ToArray();
        Assert.True(RunUntil(() => server.PlayerCount == GameServer.MaxPlayers));
        Connect();
        Assert.True(RunUntil(() => CHNetChatBox.lines.Count == 3 && CHNetManager.instance.IsDisconnected));
        Assert.Equal("The server is full.", Plain(CHNetChatBox.lines[1]));

        players[0].SendState(GameCommand.Setlist);
        players[1].Close();
        // Once one player leaves and the server's state has moved to the setlist, a join is
        // refused as not joinable now.
        Assert.True(RunUntil(() => server.State == GameCommand.Setlist && server.PlayerCount == 3));
        // The fade must finish first, so that Connect runs from a settled menu.
        Assert.True(RunUntil(() => !FadeBehaviour.Instance.isFading));
        Connect();
        Assert.True(RunUntil(() => CHNetChatBox.lines.Count == 3 && CHNetManager.instance.IsDisconnected));
        Assert.Equal("The server cannot be joined now.", Plain(CHNetChatBox.lines[1]));
        Assert.Equal(1, globals.playerCount);
    }

    [Fact]
    public void TheGameModeComesFromTheHostAndWhenTheHostLeavesTheGameBecomesHost()
    {
        OnlineTestClient bob = Player("Bob");
        Assert.True(RunUntil(() => server.PlayerCount == 1));
        GlobalVariables globals = Game("Ann");
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected && Name(0) == "Bob"));
        Assert.False(OnlineLobby.Instance.IsHost);
        OnlineMenu menu = UnityEngine.Object.FindObjectOfType<OnlineMenu>();
        Assert.True(menu.isOpen);

        bob.Send(new GameModeMessage { gameMode = GameMode.Versus }, DeliveryMode.ReliableOrdered, 0);
        // The host's game mode reaches the game's menu and globals.
        Assert.True(RunUntil(() => menu.shownGameMode == GameMode.Versus));
        Assert.Equal(GameMode.Versus, globals.gameMode);
        OnlineLobby.Instance.SetGameMode(GameMode.Quickplay);
        // A non-host setting the mode changes nothing, even after 300 ms of frames.
        RunUntil(() => false, 300);
        Assert.Equal(GameMode.Versus, globals.gameMode);

        bob.Close();
        // When Bob leaves, the game becomes host, and slot 0 is left empty with a null profile.
        Assert.True(RunUntil(() => OnlineLobby.Instance.IsHost && Name(0) == ""));
        Assert.Equal(new[] { "Left the lobby: Bob", "You are now the host." }, CHNetChatBox.lines.Skip(CHNetChatBox.lines.Count - 2).Select(Plain));
        Assert.Equal(1, globals.playerCount);
        Assert.Null(globals.CHPlayerList[0].playerProfile);
        // As host, the game's own mode change now reaches the menu.
        OnlineLobby.Instance.SetGameMode(GameMode.Quickplay);
        Assert.True(RunUntil(() => menu.shownGameMode == GameMode.Quickplay));
    }

    // The server list with two servers found: Bravo here, Alpha on a second server.
    private ServerListMenu ServerList()
    {
        server.name = "Bravo";
        GameServer alpha = new GameServer { name = "Alpha" };
        others.Add(alpha);
        Assert.True(alpha.Start(0));
        File.WriteAllText(Path.Combine(data, "settings.ini"), "[game]\ncustom_server_addresses = 127.0.0.1:" + alpha.Port + "\n");
        Settings.Load();
        Menu("Ann").serverListAddress = "127.0.0.1:" + server.Port;
        ServerListMenu menu = GameObject.Find("Menu").transform.Find("Server List").GetComponent<ServerListMenu>();
        menu.Show();
        Assert.True(RunUntil(() => !menu.transform.Find("Loading").gameObject.activeSelf && Time.time > 1f));
        return menu;
    }

    [Fact]
    public void TheServerListScrollsWithinItsServersWhileItsSelectionIsHidden()
    {
        ServerListMenu menu = ServerList();
        // The private refresh is invoked through reflection before two down presses. Selection
        // then stops at index 1, the last of the two servers.
        typeof(ServerListMenu).GetMethod("RefreshServerCountHidden", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(menu, null);
        for (int i = 0; i < 2; i++)
        {
            Rewired.ReInput.players.GetPlayer(0).SetButton(BaseMenu.DownAction, true);
            Engine.Frame(1f / 60f);
            Rewired.ReInput.players.GetPlayer(0).SetButton(BaseMenu.DownAction, false);
            Engine.Frame(1f / 60f);
        }
        menu.OnSubmitSelection();
        Assert.Equal(1, menu.selectedIndex);
    }

    [Fact]
    public void TheServerListSortsAgainOnTheSecondReturnAfterOpening()
    {
        ServerListMenu menu = ServerList();
        Transform first = menu.transform.Find("Row 0/Name");
        menu.SortName();
        // Sorting, reapplying and reopening keep Alpha in the first row.
        menu.OnSortReapply();
        Assert.Equal("Alpha", first.GetComponent<TMPro.TextMeshProUGUI>().text);
        menu.OnMenuOpened();
        Assert.Equal("Alpha", first.GetComponent<TMPro.TextMeshProUGUI>().text);
        // The first return after opening keeps the name sort. The second moves on to sorting by
        // joinability.
        menu.OnScreenReturn();
        Assert.True(menu.transform.Find("Sort Name").gameObject.activeSelf);
        menu.OnScreenReturn();
        Assert.False(menu.transform.Find("Sort Name").gameObject.activeSelf);
        Assert.True(menu.transform.Find("Sort Joinable").gameObject.activeSelf);
    }

    [Fact]
    public void ConnectAllToSubscribesBeforeTheSessionAndAFailedConnectLeavesTheManagerDisconnected()
    {
        Menu("Ann");
        CHNetManager manager = CHNetManager.instance;
        Assert.True(manager.IsClientIdle());
        Assert.True(manager.ConnectAllTo("127.0.0.1", (ushort)server.Port, true));
        Assert.True(manager.HasActiveClient);
        Assert.False(manager.IsClientIdle());
        Assert.True(RunUntil(() => manager.IsConnected));

        // A second ConnectAllTo while connected returns false and leaves the manager disconnected,
        // not connecting and idle again.
        Assert.False(manager.ConnectAllTo("127.0.0.1", (ushort)server.Port, true));
        Assert.True(manager.IsDisconnected);
        Assert.False(manager.IsConnecting);
        Assert.True(manager.IsClientIdle());
    }

    [Fact]
    public void ARefusedSpectatorGetsItsPlayerBackInItsOwnSlot()
    {
        GlobalVariables globals = Menu("Ann");
        CHPlayer ann = globals.CHPlayerList[0];
        CHPlayer empty = globals.CHPlayerList[1];
        // Ann is swapped into slot 1 by hand before a spectator join that the empty server
        // refuses.
        globals.CHPlayerList[0] = empty;
        globals.CHPlayerList[1] = ann;
        empty.playerIndex = 0;
        ann.playerIndex = 1;
        Connect(spectator: true);
        // After the refusal, Ann is back in slot 1 and the empty player is back in slot 0.
        Assert.True(RunUntil(() => CHNetManager.instance.IsDisconnected && GameObject.Find("Menu") != null && globals.savedLocalPlayer == null));
        Assert.Same(empty, globals.CHPlayerList[0]);
        Assert.Same(ann, globals.CHPlayerList[1]);
    }

    [Fact]
    public void TheSpectatorCountLabelShowsTheSpectatorsNotTheClientId()
    {
        Player("Bob");
        Assert.True(RunUntil(() => server.PlayerCount == 1));
        Game("Ann");
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        GameObject label = new GameObject("Spectators");
        TMPro.TextMeshProUGUI text = label.AddComponent<TMPro.TextMeshProUGUI>();
        label.AddComponent<SpectatorCount>();
        OnlineTestClient carl = new OnlineTestClient();
        clients.Add(carl);
        carl.JoinAsSpectator(server.Port, "Carl");
        Assert.True(RunUntil(() => OnlineLobby.Instance.SpectatorCount == 1));
        // Five frames let SpectatorCount refresh. The label must show the one spectator, not the
        // client id 2.
        Engine.Frames(5, 1f / 60f);
        Assert.Equal(2, OnlineLobby.Instance.ClientId);
        Assert.Equal("1", text.text);
    }

    [Fact]
    public void TheGameplayModuleWaitsForTheNextGameManagerAfterACommand()
    {
        Menu("Ann");
        PlayerGameplayState state = new PlayerGameplayState();
        // Parts.Set puts the private songStarted flag in place without playing a song, so Restart
        // is accepted.
        Parts.Set(state, "songStarted", true);
        Assert.True(state.HandleCommand(GameCommand.Restart));
        state.Tick();
        Assert.True(FadeBehaviour.Instance.isFading);

        // Other players' packets that arrive with no game manager are dropped.
        new OnlineLobby(new ConnectRequest());
        state.Attach();
        foreach (INetMessage message in new INetMessage[] { new SoloSnapshot { PlayerIndex = 1 }, new RoundEndPacket { PlayerIndex = 1 }, new PlayerStatus { PlayerIndex = 1 } })
        {
            LiteNetLib.Utils.NetDataWriter writer = new LiteNetLib.Utils.NetDataWriter();
            message.Serialize(writer);
            // SetPacket is given only the payload. The code is passed separately to Dispatch, and
            // the test passes if no packet throws.
            OnlineLobby.Instance.GetClientContext().SetPacket(writer.CopyData());
            state.Dispatch(message.Code);
        }
    }

    [Fact]
    public void TheResultsModuleTakesPlayerEventsBeforeItsBoxesAreFound()
    {
        Menu("Ann");
        ResultsState results = new ResultsState();
        // These events arrive before BuildResults creates the boxes and must still show once
        // Refresh has run.
        results.OnPlayerLeft(1);
        results.OnPlayerReady(new PlayerStatusMessage { PlayerIndex = 1 });
        OnlineScenes.BuildResults();
        results.Refresh();
        results.OnPlayerReady(new PlayerStatusMessage { PlayerIndex = 1 });
        results.OnPlayerLeft(2);
        // Slot 1 ends up Ready and slot 2 Left, with slots 0 and 3 blank. The later ready for slot
        // 1 wins over its earlier left.
        Assert.Equal(new[] { "", "Ready", "Left", "" }, UnityEngine.Object.FindObjectsOfType<PlayerStatsBox>().OrderBy(box => box.PlayerIndex).Select(box => box.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
    }

    [Fact]
    public void TheHostsSetlistReadyLeavesTheSetlistOpen()
    {
        Song("Alpha");
        Game("Ann");
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        OnlineTestClient bob = SyncedPlayer();
        List<SetlistMessage> updates = bob.Keep<SetlistMessage>();
        OnlineLobby.Instance.SetReadyState(GameCommand.Setlist);
        Assert.True(RunUntil(() => OnlineLobby.Instance.GetCurrentModule() is SetlistState && bob.CurrentState == GameCommand.Setlist));
        // Marking the setlist ready sends IsReady without locking it, so SelectSong still adds a
        // song afterwards.
        Module<SetlistState>().SetSongReady(true);
        Assert.True(RunUntil(() => updates.Count == 1));
        Assert.Equal(new[] { true, false }, new[] { updates[0].IsReady, updates[0].IsLocked });
        Module<SetlistState>().SelectSong(SongLibrary.AllSongs[0]);
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SetlistMenu>().songs.Count == 1));
    }

    // From the state the host just asked for to the results: Bob loads, the song starts, Bob sends his final stats.
    private void PlayToResults(OnlineTestClient bob)
    {
        Assert.True(RunUntil(() => GameObject.Find("Game Manager") != null && OnlineLobby.Instance.GetCurrentModule() is PlayerGameplayState && bob.CurrentState == GameCommand.Gameplay));
        GameManager game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        // Bob's ready status starts the song clock, and his final stats then move everyone on to
        // the results.
        bob.Send(new PlayerStatusMessage(), DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => game.songTime > 0));
        bob.Send(new PlayerProfile2 { PlayerStats = new PlayerStats { score = 10 } }, DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => OnlineLobby.Instance.GetCurrentModule() is ResultsState && GameObject.Find("Results") != null && bob.CurrentState == GameCommand.Results));
    }

    [Fact]
    public void OnTheResultsTheHostRestartsTheSongContinuesToTheNextAndQuitsToTheLobby()
    {
        Song("Alpha", FiveNotes);
        Song("Beta", FiveNotes + "  1728 = N 0 0\n");
        GlobalVariables globals = Game("Ann");
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        OnlineTestClient bob = SyncedPlayer();
        OnlineLobby lobby = OnlineLobby.Instance;
        lobby.SetReadyState(GameCommand.Setlist);
        Assert.True(RunUntil(() => lobby.GetCurrentModule() is SetlistState));
        SongEntry alpha = SongLibrary.AllSongs.Single(song => song.Name_StrippedTags == "Alpha");
        SongEntry beta = SongLibrary.AllSongs.Single(song => song.Name_StrippedTags == "Beta");
        Module<SetlistState>().SelectSong(alpha);
        Module<SetlistState>().SelectSong(beta);
        // Both picks must be in the song buffer before Start.
        Assert.True(RunUntil(() => SongLibrary.SongBuffer.Count == 2));
        lobby.SetReadyState(GameCommand.Start);
        Assert.True(RunUntil(() => lobby.GetCurrentModule() is PlayerSelectionScreen));
        lobby.SetReadyState(GameCommand.Continue);
        PlayToResults(bob);
        Assert.Same(alpha, globals.trackMetaData);

        // Start from the results replays the same song. The bot hits all five notes of Alpha.
        lobby.SetReadyState(GameCommand.Start);
        PlayToResults(bob);
        Assert.Same(alpha, globals.trackMetaData);
        Assert.Equal(5, VersusScoring.PlayerStats[0].notesHit);
        Assert.Contains(GameCommand.Start, bob.commands);

        // Continue moves on to Beta, whose extra note at 1728 raises the hit count to 6.
        lobby.SetReadyState(GameCommand.Continue);
        PlayToResults(bob);
        Assert.Same(beta, globals.trackMetaData);
        Assert.Equal(6, VersusScoring.PlayerStats[0].notesHit);

        // Quit returns everyone to the online menu, empties the song buffer and keeps the
        // connection open.
        lobby.SetReadyState(GameCommand.Quit);
        Assert.True(RunUntil(() => lobby.GetCurrentModule() is OnlineMenuState && GameObject.Find("Menu") != null && bob.CurrentState == GameCommand.OnlineMenu));
        Assert.Empty(SongLibrary.SongBuffer);
        Assert.True(CHNetManager.instance.IsConnected);
    }
}
