/*
 * Runs a real GameServer on a local port against OnlineTestClient instances and checks join
 * acceptance, each rejection reason, song availability syncing and discovery answers. Each test
 * gets its own server, because xUnit constructs the class once per test, and Dispose closes every
 * client made through NewClient before stopping the server. RunUntil pumps the server and the
 * listed clients until the condition holds, and its result shows whether that happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StrikeCore;
using Xunit;

public class GameServerTests : IDisposable
{
    private readonly GameServer server = new GameServer();

    private readonly List<OnlineTestClient> clients = new List<OnlineTestClient>();

    public GameServerTests()
    {
        // Port 0 leaves the port choice to the server; the tests then connect through server.Port.
        Assert.True(server.Start(0));
    }

    public void Dispose()
    {
        clients.ForEach(client => client.Close());
        server.Stop();
    }

    [Fact]
    public void PlayersAreAcceptedWithTheirIdsOptionsAndFirstState()
    {
        OnlineTestClient host = NewClient();
        host.Join(server.Port, profile: new PlayerProfile { instrument = Instrument.Bass, difficulty = Difficulty.Hard });
        Assert.True(OnlineTestClient.RunUntil(server, () => host.CurrentState != null, host));
        OnlineTestClient guest = NewClient();
        guest.Join(server.Port, profile: new PlayerProfile { instrument = Instrument.Drums, modifiers = Modifier.Shuffle });
        // The wait also requires the host to have heard about the guest, so the profile checks
        // below do not race the second join.
        Assert.True(OnlineTestClient.RunUntil(server, () => guest.CurrentState != null && host.profiles.Count == 1, host, guest));

        Assert.Equal(new[] { EventCode.ClientId, EventCode.JoinAccepted, EventCode.ClientStarted }, host.received);
        // Client ids start at 1 while player indices start at 0, and the first player to join
        // becomes host index 0 for everyone.
        Assert.Equal(new[] { 1, 2 }, new[] { host.clientId, guest.clientId });
        Assert.Equal(new[] { 0, 1 }, new[] { host.options.playerIndex, guest.options.playerIndex });
        Assert.Equal(new[] { 0, 0 }, new[] { host.options.hostIndex, guest.options.hostIndex });
        Assert.True(guest.options.tickRate > 0);
        Assert.Equal(GameCommand.OnlineMenu, guest.CurrentState);

        PlayerProfile guestSeenByHost = new PlayerProfile();
        host.profiles[0].ReadProfile(guestSeenByHost, true);
        Assert.Equal(1, host.profiles[0].playerIndex);
        Assert.Equal(Instrument.Drums, guestSeenByHost.instrument);
        Assert.Equal(Modifier.Shuffle, guestSeenByHost.modifiers);
        PlayerProfile hostSeenByGuest = new PlayerProfile();
        guest.profiles.Single().ReadProfile(hostSeenByGuest, true);
        Assert.Equal(Difficulty.Hard, hostSeenByGuest.difficulty);
    }

    [Fact]
    public void ClientsAreRejectedForEachReason()
    {
        server.password = "secret";
        // A wrong password is reported before anything else. Only with the right password does the
        // version 3 join reach the version check, and a spectator join is refused while no players
        // are present.
        Assert.Equal(RejectReason.WrongPassword, Rejection(client => client.Join(server.Port, "guess")));
        Assert.Equal(RejectReason.WrongVersion, Rejection(client => client.Join(server.Port, "secret", version: 3)));
        Assert.Equal(RejectReason.NoPlayersToSpectate, Rejection(client => client.JoinAsSpectator(server.Port, "watcher", "secret")));

        OnlineTestClient[] players = Enumerable.Range(0, GameServer.MaxPlayers).Select(i => NewClient()).ToArray();
        foreach (OnlineTestClient player in players)
        {
            player.Join(server.Port, "secret");
        }
        Assert.True(OnlineTestClient.RunUntil(server, () => players.All(player => player.CurrentState != null), players));
        Assert.Equal(RejectReason.ServerFull, Rejection(client => client.Join(server.Port, "secret")));

        OnlineTestClient[] spectators = Enumerable.Range(0, GameServer.MaxSpectators).Select(i => NewClient()).ToArray();
        foreach (OnlineTestClient spectator in spectators)
        {
            spectator.JoinAsSpectator(server.Port, "watcher", "secret");
        }
        Assert.True(OnlineTestClient.RunUntil(server, () => spectators.All(spectator => spectator.CurrentState != null), spectators));
        Assert.Equal(RejectReason.LobbyFull, Rejection(client => client.JoinAsSpectator(server.Port, "watcher", "secret")));

        // Asks for PlayerCount to reach 3 after one of the MaxPlayers players leaves, so the test
        // expects MaxPlayers to be 4.
        OnlineTestClient host = players.Single(player => player.options.playerIndex == player.options.hostIndex);
        OnlineTestClient leaver = players.First(player => player != host);
        leaver.Close();
        // Once the host moves the lobby on to the setlist, new players are refused as not joinable
        // even though a slot is free.
        host.SendState(GameCommand.Setlist);
        OnlineTestClient[] stayers = players.Where(player => player != leaver).ToArray();
        Assert.True(OnlineTestClient.RunUntil(server, () => server.PlayerCount == 3 && stayers.All(player => player.CurrentState == GameCommand.Setlist), stayers));
        Assert.Equal(RejectReason.NotJoinable, Rejection(client => client.Join(server.Port, "secret")));
    }

    [Fact]
    public void SongSyncFlagsTheSongsEveryPlayerHas()
    {
        OnlineTestClient first = NewClient();
        first.songs = Enumerable.Range(1, 120).Select(Hash).ToArray();
        first.Join(server.Port);
        Assert.True(OnlineTestClient.RunUntil(server, () => first.availability.Count == 120, first));
        Assert.DoesNotContain(false, first.availability);

        OnlineTestClient second = NewClient();
        // The first client holds songs 1 to 120 and the second holds the even numbers 2 to 140.
        // Shared songs are the evens up to 120, so the first client sees every other song flagged,
        // and the second sees its first 60 flagged and its last 10 not.
        second.songs = Enumerable.Range(1, 70).Select(i => Hash(2 * i)).ToArray();
        second.Join(server.Port);
        Assert.True(OnlineTestClient.RunUntil(server, () => first.profiles.Count == 1 && first.availability.Count == 120 && second.availability.Count == 70, first, second));
        Assert.Equal(Enumerable.Range(1, 120).Select(i => i % 2 == 0), first.availability);
        Assert.Equal(Enumerable.Range(1, 70).Select(i => 2 * i <= 120), second.availability);
    }

    [Fact]
    public void DiscoveryAnswersTheAskerWithTheServersEntry()
    {
        server.name = "Loopback";
        server.password = "secret";
        server.gameMode = GameMode.Versus;
        OnlineTestClient player = NewClient();
        player.Join(server.Port, "secret");
        OnlineTestClient browser = NewClient();
        Assert.True(OnlineTestClient.RunUntil(server, () => player.CurrentState != null, player));

        browser.QueryServer(server.Port);
        Assert.True(OnlineTestClient.RunUntil(server, () => browser.entry != null, browser));
        Assert.Equal("Loopback", browser.entry.serverDisplayName);
        Assert.True(browser.entry.joinable);
        Assert.True(browser.entry.passwordProtected);
        Assert.Equal(new[] { 1, GameServer.MaxPlayers, 0, GameServer.MaxSpectators },
            new[] { browser.entry.playerCount, browser.entry.maxPlayers, browser.entry.spectatorCount, browser.entry.maxSpectators });
        Assert.Equal(GameMode.Versus, browser.entry.gameMode);
        // The relay key carries the server's endpoint, so it decodes back to the same port.
        Assert.Equal(server.Port, new ConnectRequest { RelayCode = browser.entry.relayKey }.EndPoint.Port);
    }

    private OnlineTestClient NewClient()
    {
        OnlineTestClient client = new OnlineTestClient();
        clients.Add(client);
        return client;
    }

    /// <summary>
    /// Returns null when the client was accepted instead of rejected, which would fail the equality
    /// checks that use it.
    /// </summary>
    private RejectReason? Rejection(Action<OnlineTestClient> join)
    {
        OnlineTestClient client = NewClient();
        join(client);
        OnlineTestClient.RunUntil(server, () => client.rejectReason != null || client.CurrentState != null, client);
        return client.rejectReason;
    }

    /// <summary>
    /// Makes a distinct 16-byte hash per number: the number's eight bytes followed by eight zero
    /// bytes.
    /// </summary>
    private static SongHash Hash(int number)
    {
        SongHash hash = new SongHash();
        hash.SetData(BitConverter.GetBytes((long)number).Concat(new byte[8]).ToArray());
        return hash;
    }
}
