// Stand-in for the BASS_FX add-on: tempo streams (positions stay in the source's time) and pitch-shift parameters.
using System;

public static class BassFx
{
    public static Version GetVersion()
    {
        return new Version(2, 4, 12, 6);
    }

    // The Tempo attribute is the percent change of the playback rate.
    public static int TempoCreate(int source, SampleFlags flags)
    {
        AudioChannel channel = AudioEngine.Find(source);
        if (channel == null || !channel.IsDecode)
        {
            AudioEngine.error = channel == null ? Errors.Handle : Errors.Decode;
            return 0;
        }
        TempoChannel tempo = new TempoChannel { source = channel, frequency = channel.frequency, channels = channel.channels, flags = (flags & SampleFlags.Decode) | (channel.flags & SampleFlags.Float), freeSource = (flags & SampleFlags.FxFreeSource) != 0 };
        tempo.attributes[ChannelAttribute.Tempo] = 0f;
        tempo.attributes[ChannelAttribute.TempoPreventClick] = 0f;
        return AudioEngine.Add(tempo);
    }

    // 0 when the handle is no tempo stream.
    public static int TempoGetSource(int tempo)
    {
        TempoChannel channel = AudioEngine.Find(tempo) as TempoChannel;
        if (channel == null)
        {
            AudioEngine.error = Errors.Handle;
            return 0;
        }
        return channel.source.handle;
    }
}

// BASS_BFX_PITCHSHIFT.
public class PitchShiftParameters
{
    public float fPitchShift = 1f;

    public int lFFTsize = 2048;

    public int lOsamp = 8;

    public FXChannelFlags lChannel = FXChannelFlags.All;
}
