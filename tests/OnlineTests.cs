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
    private readonly GameServer server = new GameServer();

    private readonly List<OnlineTestClient> clients = new List<OnlineTestClient>();

    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    private readonly string songs;

    public OnlineTests()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
        songs = Directory.CreateDirectory(Path.Combine(data, "Songs")).FullName;
        Assert.True(server.Start(0));
    }

    public void Dispose()
    {
        CHNetManager.instance?.Disconnect();
        clients.ForEach(client => client.Close());
        server.Stop();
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

    // The game with its library and one local bot player on the online screens, joining the server through the online menu.
    private GlobalVariables Game(string name, string password = "", bool spectator = false)
    {
        SongScanner.Scan(songs);
        PlayerProfile profile = GameplayTests.Bot;
        profile.playerName.CurrentValue = name;
        GlobalVariables globals = Boot.Start(null, profile);
        OnlineScenes.Register();
        SceneManager.LoadScene("Main Menu");
        Engine.Frame(1f / 60f);
        UnityEngine.Object.FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = "127.0.0.1:" + server.Port, Password = password, Spectator = spectator });
        return globals;
    }

    private OnlineTestClient Player(string name, string password = "")
    {
        OnlineTestClient client = new OnlineTestClient();
        clients.Add(client);
        PlayerProfile profile = new PlayerProfile();
        profile.playerName.CurrentValue = name;
        client.Join(server.Port, password, profile);
        return client;
    }

    // Frames of the game, the server and the test clients until done (at most 10 s of real time).
    private bool RunUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 10000)
        {
            server.Poll();
            clients.ForEach(client => client.Tick());
            Engine.Frame(1f / 60f);
            Thread.Sleep(1);
        }
        return done();
    }

    // A chat line without its colour tags.
    private static string Plain(string line)
    {
        return System.Text.RegularExpressions.Regex.Replace(line, "<[^>]*>", "");
    }

    private static string Name(int slot)
    {
        return UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>().Single(menu => menu.playerIndex == slot).nameText.text;
    }

    [Fact]
    public void PlayersJoinTheLobbyExchangeProfilesAndChatAndAWrongPasswordIsRefused()
    {
        server.password = "secret";
        GlobalVariables globals = Game("Ann", "guess");
        RunUntil(() => CHNetChatBox.lines.Count == 3);
        Assert.Equal(new[] { "Joining as a player.", "Wrong password.", "Welcome to online play." }, CHNetChatBox.lines.Select(Plain));
        Assert.True(CHNetManager.instance.IsDisconnected);

        UnityEngine.Object.FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = "127.0.0.1:" + server.Port, Password = "secret" });
        Assert.True(RunUntil(() => CHNetManager.instance.IsConnected));
        OnlineTestClient bob = Player("Bob", "secret");
        Assert.True(RunUntil(() => Name(1) == "Bob" && bob.profiles.Count == 1));
        Assert.Equal(new[] { 0, 1 }, new[] { OnlineLobby.Instance.LocalPlayerIndex, bob.options.playerIndex });
        Assert.True(OnlineLobby.Instance.IsHost);
        Assert.Equal(2, globals.playerCount);
        Assert.Equal("Bob", globals.CHPlayerList[1].playerProfile.playerName.CurrentValue);
        Assert.True(globals.CHPlayerList[1].IsRemote);
        PlayerProfile ann = new PlayerProfile();
        bob.profiles[0].ReadProfile(ann, true);
        Assert.Equal("Ann", ann.playerName.CurrentValue);

        OnlineLobby.Instance.SendChatMessage("hello");
        bob.Send(new ChatMessage { text = "hi Ann" }, DeliveryMode.ReliableOrdered, 0);
        Assert.True(RunUntil(() => bob.chats.Count == 2 && CHNetChatBox.lines.Any(line => line.Contains("hi Ann"))));
        Assert.Equal(new[] { "0: hello", "1: hi Ann" }, bob.chats.Select(chat => chat.playerIndex + ": " + chat.text).OrderBy(line => line));
        Assert.Contains("Bob: hi Ann", CHNetChatBox.lines.Select(Plain));
    }
}
