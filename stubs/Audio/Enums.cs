// Stand-ins for the BASS, BASS_FX and BASSmix constants the game names, with the native values.
using System;

public enum PlaybackState
{
    Stopped = 0,
    Playing = 1,
    Stalled = 2,
    Paused = 3
}

public enum ChannelAttribute
{
    Volume = 2,
    Tempo = 0x10000,
    TempoPreventClick = 0x10016,
    MixerThreads = 0x13001
}

public enum PositionMode
{
    Bytes = 0
}

public enum Configuration
{
    PlaybackBufferLength = 0,
    UpdatePeriod = 1,
    GlobalSampleVolume = 4,
    GlobalStreamVolume = 5,
    FloatDSP = 9,
    DevicePeriod = 53,
    IncludeDefaultDevice = 36,
    AsyncFileBufferLength = 45,
    TruePlayPosition = 30,
    DeviceBufferLength = 27
}

[Flags]
public enum SampleFlags
{
    Default = 0,
    Float = 0x100,
    OverrideLongestPlaying = 0x20000,
    FxFreeSource = 0x10000,
    Decode = 0x200000
}

[Flags]
public enum DeviceInitFlags
{
    Latency = 0x100
}

public enum EffectType
{
    PitchShift = 0x10009
}

public enum SyncFlags
{
    Slided = 5
}

[Flags]
public enum FXChannelFlags
{
    All = -1
}

public enum Errors
{
    OK = 0,
    FileOpen = 2,
    Handle = 5,
    Position = 7,
    Init = 8,
    Already = 14,
    NoChannel = 18,
    IllegalType = 19,
    Device = 23,
    NotPlaying = 24,
    FileFormat = 41,
    Decode = 38,
    NotAvailable = 37,
    NotFile = 27
}
