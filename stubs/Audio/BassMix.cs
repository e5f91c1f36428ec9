// Stand-in for the BASSmix add-on: mixer streams that play decode channels together, each at its own rate.
using System;

public static class BassMix
{
    public static Version GetVersion()
    {
        return new Version(2, 4, 12, 0);
    }

    public static int CreateMixerStream(int frequency, int channels, SampleFlags flags)
    {
        MixerChannel mixer = new MixerChannel { frequency = frequency, channels = channels, flags = flags };
        mixer.attributes[ChannelAttribute.MixerThreads] = 1f;
        return AudioEngine.Add(mixer);
    }

    // Only a decode channel that is in no mixer yet can be added.
    public static bool MixerAddChannel(int mixer, int channel, SampleFlags flags)
    {
        MixerChannel target = AudioEngine.Find(mixer) as MixerChannel;
        AudioChannel source = AudioEngine.Find(channel);
        if (target == null || source == null || !source.IsDecode || source.mixer != null)
        {
            AudioEngine.error = target == null || source == null ? Errors.Handle : source.mixer != null ? Errors.Already : Errors.Decode;
            return false;
        }
        source.mixer = target;
        target.sources.Add(source);
        AudioEngine.error = Errors.OK;
        return true;
    }

    // Repositions a mixer's source; the mixer's own position counter goes on.
    public static bool SetPosition(int channel, long position, PositionMode mode)
    {
        AudioChannel source = AudioEngine.Find(channel);
        if (source == null || source.mixer == null)
        {
            AudioEngine.error = Errors.Handle;
            return false;
        }
        if (!source.SetPosition(position))
        {
            AudioEngine.error = Errors.Position;
            return false;
        }
        return true;
    }
}
