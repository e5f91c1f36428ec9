// Stand-ins for the BASS info structures (BASS_INFO, BASS_DEVICEINFO, BASS_CHANNELINFO) with the getters the game calls.
public struct BassInfo
{
    internal int latency;

    // Milliseconds before a started channel is heard; 0 unless the device was started with DeviceInitFlags.Latency.
    public int GetLatency()
    {
        return latency;
    }
}

public struct DeviceInfo
{
    internal string name;

    public string GetName()
    {
        return name;
    }
}

public struct ChannelInfo
{
    internal int frequency;

    public int GetFrequency()
    {
        return frequency;
    }
}
