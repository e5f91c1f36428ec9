/*
 * Network message carrying a player's profile as an inner byte blob. A full profile packs
 * instrument, difficulty and modifiers, then name and controller type; an update packs only the
 * first three, and isUpdate tells which layout was used. ApplyUpdate and ReadProfile both parse
 * profileData through one shared reader.
 */
using LiteNetLib.Utils;
using StrikeCore;

public class ProfileMessage : INetMessage
{
    public int playerIndex;

    public bool isUpdate;

    public byte[] profileData = new byte[0];

    private readonly NetDataWriter profileWriter = new NetDataWriter();

    private readonly NetDataReader profileReader = new NetDataReader();

    public EventCode Code => EventCode.Profile;

    public void SetProfile(PlayerProfile profile)
    {
        WriteChoices(profile);
        profileWriter.Put(profile.playerName.CurrentValue);
        profileWriter.Put(profile.controllerType.CurrentValue);
        // CopyData yields a separate array, so reusing profileWriter later leaves this blob
        // unchanged.
        profileData = profileWriter.CopyData();
        isUpdate = false;
    }

    public void SetProfileUpdate(PlayerProfile profile)
    {
        WriteChoices(profile);
        profileData = profileWriter.CopyData();
        isUpdate = true;
    }

    public void ApplyUpdate(PlayerProfile profile)
    {
        ReadChoices(profile);
    }

    public void ReadProfile(PlayerProfile profile, bool allowRemote)
    {
        ReadChoices(profile);
        // Every profile read this way is marked remote, whatever its contents.
        profile.isRemotePlayer = true;
        // Name and controller are read only while bytes remain, so an update-format blob leaves
        // them unchanged.
        if (profileReader.AvailableBytes > 0)
        {
            profile.playerName.CurrentValue = profileReader.GetString();
        }
        // The controller type is taken only when allowRemote is true.
        if (allowRemote && profileReader.AvailableBytes > 0)
        {
            profile.controllerType.CurrentValue = profileReader.GetInt();
        }
    }

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(playerIndex);
        writer.Put(isUpdate);
        // The blob is length-prefixed so Deserialize knows where it ends.
        writer.PutBytesWithLength(profileData);
    }

    public void Deserialize(NetDataReader reader)
    {
        playerIndex = reader.GetInt();
        isUpdate = reader.GetBool();
        profileData = reader.GetBytesWithLength();
    }

    /// <summary>
    /// Inner layout is an sbyte instrument, an sbyte difficulty and a uint modifier mask, 6 bytes
    /// that ReadChoices must read in the same order.
    /// </summary>
    private void WriteChoices(PlayerProfile profile)
    {
        profileWriter.Reset();
        profileWriter.Put((sbyte)profile.instrument);
        profileWriter.Put((sbyte)profile.difficulty);
        profileWriter.Put((uint)profile.modifiers);
    }

    private void ReadChoices(PlayerProfile profile)
    {
        profileReader.SetSource(profileData);
        profile.instrument = (Instrument)profileReader.GetSByte();
        profile.difficulty = (Difficulty)profileReader.GetSByte();
        profile.modifiers = (Modifier)profileReader.GetUInt();
    }
}
