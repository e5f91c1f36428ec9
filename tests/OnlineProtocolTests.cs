/*
 * Round-trips the online messages through LiteNetLib's NetDataWriter and NetDataReader. Write puts
 * the event code byte first and then the message's own payload. The main test reads the code back
 * and rebuilds the message from a fresh instance. It then requires that every byte is consumed,
 * compares public members recursively and re-serializes to compare the raw bytes. The other tests
 * cover PlayerStatus's private last-sent copy, SongBrowseState refusing impossible flag counts,
 * and how ProfileMessage applies a profile depending on whether settings may be copied.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using LiteNetLib.Utils;
using StrikeCore;
using Xunit;

public class OnlineProtocolTests
{
    [Fact]
    public void EveryMessageSurvivesAWriteAndARead()
    {
        // Ten flags in an irregular pattern make any change in order or count show up after
        // reading.
        bool[] flags = { true, false, false, true, true, false, true, true, false, true };
        SongBrowseState availability = new SongBrowseState();
        // Flags are added in array order, and the order is checked again at the end.
        Array.ForEach(flags, availability.AddFlag);
        ProfileMessage profile = new ProfileMessage { playerIndex = 3 };
        // SetProfile must run before the message is written, so that its profile data is part of
        // the payload.
        profile.SetProfile(new PlayerProfile { instrument = Instrument.GHLGuitar, difficulty = Difficulty.Medium, modifiers = Modifier.NoExt });
        // Every message type appears once with non-default values, including negatives in
        // SongEndTime, VideoStartTime and Scores. A field that the read leaves at its default
        // therefore differs from the original.
        INetMessage[] messages =
        {
            new StateMessage { state = GameCommand.PlayerSelection },
            new ConnectionOptions { playerIndex = 2, hostIndex = 1, gameMode = GameMode.Versus, tickRate = 60 },
            profile,
            new GameModeMessage { gameMode = GameMode.Versus },
            new PeerDisconnectedMessage { playerIndex = 3 },
            new ClientIdMessage { ClientId = 42 },
            new ChatMessage { playerIndex = 1, text = "hello" },
            new ChartSettingsMessage { HopoFrequency = 170, SongEndTime = -0.25, HasEighthnoteHopo = true, MultiplierNote = 116, Delay = 300, VideoStartTime = -1200, EndEvents = false },
            new ScoresMessage { Scores = new short[] { 12, -3, 400 } },
            new PlayerStatusMessage { PlayerIndex = 2 },
            new PlayerStatus { PlayerIndex = 1, score = 12345, combo = 67, notesHit = 89, starPower = 0.75f, starPowerActive = true },
            new HostChangedMessage { hostIndex = 2 },
            new PingMessage(),
            new ReadyMessage(),
            new SongStartInfo { Hash = Hash(7), SongCount = 321 },
            new SongChunk { Count = 2, Checksums = new[] { Hash(1), Hash(2) } },
            availability,
            new SetlistMessage { IsLocked = true },
            new PlayerIndexMessage { PlayerIndex = 3, Checksum = Hash(9), EncoreSetting = 125 },
            new SongSelectionData { SongIndex = 77, EncoreSetting = 90 },
            new PlayerSelectedMessage { PlayerSlot = 2, Selection = 4 },
            new SoloSnapshot { PlayerIndex = 1, percent = 87, soloActive = true, soloPoints = 45, soloSize = 52, soloEndTime = 61.5f },
            new RoundEndPacket { PlayerIndex = 3 },
            new PlayerProfile2 { PlayerSlot = 2, PlayerStats = new PlayerStats { score = 9000, soloScore = 300, combo = 120, notesHit = 400, totalNotes = 410, overstrums = 3, activations = 2, timeInSP = 15, stars = 5, chartBaseScore = 8000, totalStarPowers = 4, versusWinner = true } },
            new ServerEntry { serverDisplayName = "Loopback", joinable = true, passwordProtected = true, playerCount = 2, maxPlayers = 4, spectatorCount = 1, maxSpectators = 4, gameMode = GameMode.Versus, relayKey = "127.0.0.1:9050" },
            new ServerQuery { clientId = "player" },
            new HandshakePacket { Mode = 4, ClientId = "player", Token = "token", SessionId = "session" }
        };
        foreach (INetMessage message in messages)
        {
            byte[] written = Write(message);
            NetDataReader reader = new NetDataReader(written);
            // The first byte must be the message's own code, as Write placed it.
            Assert.Equal(message.Code, (EventCode)reader.GetByte());
            // Activator.CreateInstance needs a public parameterless constructor on every message
            // type.
            INetMessage read = (INetMessage)Activator.CreateInstance(message.GetType());
            read.Deserialize(reader);
            // No bytes may be left over, so Deserialize reads exactly what Serialize wrote.
            Assert.Equal(0, reader.AvailableBytes);
            AssertSameFields(message, read, message.GetType().Name);
            // Writing the read copy must give the same bytes. This also catches state that lives
            // outside the public members compared above.
            Assert.Equal(written, Write(read));
        }
        // ResetReader rewinds the original object, and its flags must come back in the order
        // AddFlag stored them.
        availability.ResetReader();
        Assert.Equal(flags, Array.ConvertAll(flags, flag => availability.ReadNextFlag()));
    }

    [Fact]
    public void AStatusKeepsOnlyItsLastSentCopyAndAFlagCountPastThePacketIsRefused()
    {
        // Two writes with different scores let the test see which copy is kept in the private sent
        // field.
        PlayerStatus status = new PlayerStatus { score = 1 };
        Write(status);
        status.score = 2;
        Write(status);
        FieldInfo sent = typeof(PlayerStatus).GetField("sent", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(2, ((PlayerStatus)sent.GetValue(status)).score);
        // The kept copy's own sent field is null, so only one previous copy is held and copies do
        // not chain.
        Assert.Null(sent.GetValue(sent.GetValue(status)));

        // A negative count and one far larger than the packet, with no flag bytes following, must
        // both throw InvalidOperationException instead of reading.
        foreach (int count in new[] { -9, int.MaxValue })
        {
            NetDataWriter writer = new NetDataWriter();
            writer.Put(count);
            Assert.Throws<InvalidOperationException>(() => new SongBrowseState().Deserialize(new NetDataReader(writer.CopyData())));
        }
    }

    [Fact]
    public void AProfileCarriesTheChartChoicesAndTheOwnSettingsOnlyWhereAllowed()
    {
        PlayerProfile sender = new PlayerProfile { instrument = Instrument.Drums, difficulty = Difficulty.Easy, modifiers = Modifier.Shuffle };
        sender.controllerType.CurrentValue = (int)ControllerType.Drums;
        ProfileMessage message = new ProfileMessage();
        message.SetProfile(sender);
        PlayerProfile allowed = new PlayerProfile();
        // With the second argument true, the controller type is copied too and the profile is
        // marked as a remote player.
        message.ReadProfile(allowed, true);
        PlayerProfile notAllowed = new PlayerProfile();
        message.ReadProfile(notAllowed, false);
        Assert.Equal((Instrument.Drums, Difficulty.Easy, Modifier.Shuffle, (int)ControllerType.Drums, true), (allowed.instrument, allowed.difficulty, allowed.modifiers, allowed.controllerType.CurrentValue, allowed.isRemotePlayer));
        // With the second argument false, the instrument still comes across but the controller
        // type stays at Guitar, the value a fresh profile holds.
        Assert.Equal((Instrument.Drums, (int)ControllerType.Guitar), (notAllowed.instrument, notAllowed.controllerType.CurrentValue));

        sender.difficulty = Difficulty.Expert;
        // SetProfileUpdate marks the message as an update, and ApplyUpdate carries the changed
        // difficulty onto the profile read earlier.
        message.SetProfileUpdate(sender);
        Assert.True(message.isUpdate);
        message.ApplyUpdate(allowed);
        Assert.Equal(Difficulty.Expert, allowed.difficulty);
    }

    /// <summary>
    /// The byte layout is the same one the client and the server use: the code byte, then the
    /// message's payload.
    /// </summary>
    private static byte[] Write(INetMessage message)
    {
        NetDataWriter writer = new NetDataWriter();
        writer.Put((byte)message.Code);
        message.Serialize(writer);
        return writer.CopyData();
    }

    // Public fields and properties, compared down through arrays and nested objects.
    private static void AssertSameFields(object expected, object actual, string path)
    {
        // Strings, value types and nulls are compared with Equals. A null expected against a
        // non-null actual fails here, and path names the member, for example
        // "PlayerProfile2.PlayerStats.score".
        if (expected == null || expected is string || expected.GetType().IsValueType)
        {
            Assert.True(Equals(expected, actual), path + ": " + expected + " read back as " + actual);
            return;
        }
        // Arrays and lists must have equal counts and are compared element by element, with the
        // index added to the path.
        if (expected is IList list)
        {
            IList other = (IList)actual;
            Assert.Equal(list.Count, other.Count);
            for (int i = 0; i < list.Count; i++)
            {
                AssertSameFields(list[i], other[i], path + "[" + i + "]");
            }
            return;
        }
        foreach (FieldInfo field in expected.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            AssertSameFields(field.GetValue(expected), field.GetValue(actual), path + "." + field.Name);
        }
        foreach (PropertyInfo property in expected.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Indexer properties are skipped because GetValue would need index arguments.
            if (property.GetIndexParameters().Length == 0)
            {
                AssertSameFields(property.GetValue(expected), property.GetValue(actual), path + "." + property.Name);
            }
        }
    }

    /// <summary>
    /// Two longs computed from the number make 16 bytes that differ for each number, so the
    /// checksums in a message can be told apart.
    /// </summary>
    private static SongHash Hash(int number)
    {
        SongHash hash = new SongHash();
        hash.SetData(BitConverter.GetBytes((long)number * 7919).Concat(BitConverter.GetBytes((long)number)).ToArray());
        return hash;
    }
}
