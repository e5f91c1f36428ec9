// Stand-in for the BASS audio library under the game's name: a silent output device, channels timed by the engine clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class AudioEngine
{
    private static readonly string[] DeviceNames = { "No sound", "Default" };

    internal static readonly Dictionary<int, AudioChannel> channelTable = new Dictionary<int, AudioChannel>();

    private static readonly Dictionary<int, AudioSample> sampleTable = new Dictionary<int, AudioSample>();

    private static readonly Dictionary<int, AudioChannel> effectOwners = new Dictionary<int, AudioChannel>();

    private static readonly Dictionary<int, string> plugins = new Dictionary<int, string>();

    private static readonly Dictionary<Configuration, int> config = new Dictionary<Configuration, int>();

    // Handles are never reused, so a stale one stays invalid.
    private static int lastHandle;

    private static int device = -1;

    private static DeviceInitFlags initFlags;

    internal static Errors error;

    static AudioEngine()
    {
        Engine.BeforeUpdate += Update;
        Engine.AfterReset += Reset;
    }

    private static void Reset()
    {
        channelTable.Clear();
        sampleTable.Clear();
        effectOwners.Clear();
        plugins.Clear();
        config.Clear();
        device = -1;
        error = Errors.OK;
    }

    private static bool Fail(Errors code)
    {
        error = code;
        return false;
    }

    private static bool Succeed()
    {
        error = Errors.OK;
        return true;
    }

    internal static int NewHandle()
    {
        return ++lastHandle;
    }

    internal static int Add(AudioChannel channel)
    {
        if (device < 0)
        {
            Fail(Errors.Init);
            return 0;
        }
        channel.handle = NewHandle();
        channelTable[channel.handle] = channel;
        Succeed();
        return channel.handle;
    }

    internal static AudioChannel Find(int handle)
    {
        channelTable.TryGetValue(handle, out AudioChannel channel);
        error = channel == null ? Errors.Handle : Errors.OK;
        return channel;
    }

    // One frame of the engine clock: slides move on, playing channels play, and finished slides fire their syncs.
    private static void Update()
    {
        double seconds = Time.unscaledDeltaTime;
        List<KeyValuePair<AudioChannel, Slide>> finished = new List<KeyValuePair<AudioChannel, Slide>>();
        foreach (AudioChannel channel in channelTable.Values.ToList())
        {
            foreach (Slide slide in channel.slides.ToList())
            {
                slide.elapsed += seconds;
                double done = slide.seconds > 0.0 ? Math.Min(1.0, slide.elapsed / slide.seconds) : 1.0;
                channel.attributes[slide.attribute] = (float)(slide.from + (slide.to - slide.from) * done);
                if (done >= 1.0)
                {
                    channel.slides.Remove(slide);
                    finished.Add(new KeyValuePair<AudioChannel, Slide>(channel, slide));
                }
            }
            if (channel.state == PlaybackState.Playing && !channel.IsDecode && channel.Advance(seconds) < seconds && !channel.Stalls)
            {
                channel.state = PlaybackState.Stopped;
            }
        }
        foreach (KeyValuePair<AudioChannel, Slide> end in finished)
        {
            foreach (KeyValuePair<int, Sync> sync in end.Key.syncs.Where(s => s.Value.type == SyncFlags.Slided).ToList())
            {
                sync.Value.proc(sync.Key, end.Key.handle, (int)end.Value.attribute, sync.Value.user);
            }
        }
    }

    public static Version GetVersion()
    {
        return new Version(2, 4, 17, 0);
    }

    public static Errors LastError()
    {
        return error;
    }

    public static bool Init(int device, int frequency, DeviceInitFlags flags, IntPtr window, IntPtr clsid)
    {
        if (AudioEngine.device >= 0)
        {
            return Fail(Errors.Already);
        }
        // frequency, window and clsid are not used in this stub, whereas BASS opens the device at
        // the given output rate.
        device = device == -1 ? 1 : device;
        if (device < 0 || device >= DeviceNames.Length)
        {
            return Fail(Errors.Device);
        }
        AudioEngine.device = device;
        initFlags = flags;
        return Succeed();
    }

    public static bool Free()
    {
        if (device < 0)
        {
            return Fail(Errors.Init);
        }
        channelTable.Clear();
        sampleTable.Clear();
        effectOwners.Clear();
        device = -1;
        return Succeed();
    }

    public static bool Configure(Configuration option, int value)
    {
        // Any option and value is stored without checks in this stub, whereas BASS rejects an
        // unknown option or an invalid value with an error.
        config[option] = value;
        return Succeed();
    }

    public static bool Configure(Configuration option, bool value)
    {
        return Configure(option, value ? 1 : 0);
    }

    public static int GetConfig(Configuration option)
    {
        // An option that was never set reads as 0 in this stub, whereas BASS returns the option's
        // default.
        config.TryGetValue(option, out int value);
        return value;
    }

    public static bool SetPlaybackBufferLength(int milliseconds)
    {
        return Configure(Configuration.PlaybackBufferLength, milliseconds);
    }

    public static bool SetUpdatePeriod(int milliseconds)
    {
        return Configure(Configuration.UpdatePeriod, milliseconds);
    }

    public static bool SetDeviceBufferLength(int milliseconds)
    {
        return Configure(Configuration.DeviceBufferLength, milliseconds);
    }

    // The plugins' formats are built in (bassopus: Concentus), so loading one only switches it on.
    public static int PluginLoad(string path)
    {
        string name = Path.GetFileNameWithoutExtension(path);
        if (name != "bassopus")
        {
            Fail(Errors.FileOpen);
            return 0;
        }
        int handle = NewHandle();
        plugins[handle] = name;
        Succeed();
        return handle;
    }

    public static bool PluginFree(int handle)
    {
        return plugins.Remove(handle) ? Succeed() : Fail(Errors.Handle);
    }

    public static bool GetInfo(ref BassInfo info)
    {
        if (device < 0)
        {
            return Fail(Errors.Init);
        }
        // Only latency is filled in this stub, and it is the configured device buffer length
        // rather than a delay measured as in BASS; the other fields keep whatever the caller
        // passed in.
        info.latency = (initFlags & DeviceInitFlags.Latency) != 0 && device > 0 ? GetConfig(Configuration.DeviceBufferLength) : 0;
        return Succeed();
    }

    public static bool GetDeviceInfo(int device, ref DeviceInfo info)
    {
        if (device < 0 || device >= DeviceNames.Length)
        {
            return Fail(Errors.Device);
        }
        // Only two devices exist in this stub and only the name is set, whereas BASS lists the
        // system's real devices and also fills the driver and flags.
        info.name = DeviceNames[device];
        return Succeed();
    }

    public static PlaybackState IsActive(int handle)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return PlaybackState.Stopped;
        }
        if (channel.IsDecode)
        {
            return channel.HasData ? PlaybackState.Playing : PlaybackState.Stopped;
        }
        return channel.state == PlaybackState.Playing && !channel.HasData ? PlaybackState.Stalled : channel.state;
    }

    // A restart plays a file or sample from its start; mixers and user streams only drop their (absent) buffers.
    public static bool ChannelPlay(int handle, bool restart)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return false;
        }
        if (channel.IsDecode)
        {
            return Fail(Errors.Decode);
        }
        if (restart && channel is FileChannel)
        {
            channel.position = 0.0;
        }
        channel.state = PlaybackState.Playing;
        return Succeed();
    }

    public static bool ChannelPause(int handle)
    {
        AudioChannel channel = Find(handle);
        if (channel == null || channel.IsDecode)
        {
            return channel != null && Fail(Errors.Decode);
        }
        if (channel.state != PlaybackState.Playing)
        {
            return Fail(Errors.NotPlaying);
        }
        channel.state = PlaybackState.Paused;
        return Succeed();
    }

    public static bool ChannelStop(int handle)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return false;
        }
        channel.state = PlaybackState.Stopped;
        return Succeed();
    }

    // Setting an attribute ends its slide. Tempo belongs to tempo streams only.
    public static bool ChannelSetAttribute(int handle, ChannelAttribute attribute, float value)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return false;
        }
        if ((attribute == ChannelAttribute.Tempo || attribute == ChannelAttribute.TempoPreventClick) && !(channel is TempoChannel))
        {
            return Fail(Errors.IllegalType);
        }
        channel.slides.RemoveAll(s => s.attribute == attribute);
        channel.attributes[attribute] = attribute == ChannelAttribute.Tempo ? Mathf.Clamp(value, -95f, 5000f) : value;
        return Succeed();
    }

    public static bool ChannelGetAttribute(int handle, ChannelAttribute attribute, out float value)
    {
        value = 0f;
        AudioChannel channel = Find(handle);
        return channel != null && (channel.attributes.TryGetValue(attribute, out value) ? Succeed() : Fail(Errors.IllegalType));
    }

    // Slides run linearly (the logarithmic curve is not kept).
    public static bool ChannelSlideAttribute(int handle, ChannelAttribute attribute, float value, int milliseconds, bool logarithmic)
    {
        AudioChannel channel = Find(handle);
        if (channel == null || !channel.attributes.TryGetValue(attribute, out float from))
        {
            return channel != null && Fail(Errors.IllegalType);
        }
        channel.slides.RemoveAll(s => s.attribute == attribute);
        channel.slides.Add(new Slide { attribute = attribute, from = from, to = value, seconds = milliseconds / 1000.0 });
        return Succeed();
    }

    public static long ChannelGetPosition(int handle, PositionMode mode)
    {
        AudioChannel channel = Find(handle);
        // The mode is ignored in this stub, whereas BASS answers in the unit the mode names.
        return channel == null ? -1 : channel.GetPosition();
    }

    public static bool ChannelSetPosition(int handle, long position, PositionMode mode)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return false;
        }
        return channel.SetPosition(position) ? Succeed() : Fail(error == Errors.OK ? Errors.Position : error);
    }

    public static long ChannelGetLength(int handle, PositionMode mode)
    {
        AudioChannel channel = Find(handle);
        if (channel != null && channel.Length < 0)
        {
            Fail(Errors.NotAvailable);
        }
        // The mode is ignored in this stub, and the result is always frames times bytes per frame.
        return channel == null || channel.Length < 0 ? -1 : channel.Length * channel.BytesPerFrame;
    }

    public static long ChannelSeconds2Bytes(int handle, double seconds)
    {
        AudioChannel channel = Find(handle);
        return channel == null ? -1 : (long)(seconds * channel.frequency) * channel.BytesPerFrame;
    }

    public static double ChannelBytes2Seconds(int handle, long bytes)
    {
        AudioChannel channel = Find(handle);
        return channel == null || bytes < 0 ? -1.0 : (double)(bytes / channel.BytesPerFrame) / channel.frequency;
    }

    public static ChannelInfo ChannelGetInfo(int handle)
    {
        AudioChannel channel = Find(handle);
        // Only frequency is set in this stub (0 for an unknown handle), whereas BASS also reports
        // the channel count, flags and type.
        return new ChannelInfo { frequency = channel == null ? 0 : channel.frequency };
    }

    public static int ChannelSetSync(int handle, SyncFlags type, long parameter, SyncProc proc, IntPtr user)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return 0;
        }
        int sync = NewHandle();
        // The parameter is dropped in this stub, unlike BASS, where it gives for example the
        // position that a position sync waits for.
        channel.syncs[sync] = new Sync { type = type, proc = proc, user = user };
        return sync;
    }

    public static bool ChannelRemoveSync(int handle, int sync)
    {
        AudioChannel channel = Find(handle);
        return channel != null && (channel.syncs.Remove(sync) ? Succeed() : Fail(Errors.Handle));
    }

    // Effects keep their parameters; nothing is processed, so they change no position.
    public static int ChannelSetFX(int handle, EffectType type, int priority)
    {
        AudioChannel channel = Find(handle);
        if (channel == null)
        {
            return 0;
        }
        // type and priority are not kept in this stub, whereas BASS applies the effect type at
        // that priority.
        int fx = NewHandle();
        channel.effects[fx] = null;
        effectOwners[fx] = channel;
        return fx;
    }

    public static bool ChannelRemoveFX(int handle, int fx)
    {
        AudioChannel channel = Find(handle);
        if (channel == null || !channel.effects.Remove(fx))
        {
            return channel != null && Fail(Errors.Handle);
        }
        effectOwners.Remove(fx);
        return Succeed();
    }

    public static bool FXSetParameters(int fx, PitchShiftParameters parameters)
    {
        if (!effectOwners.TryGetValue(fx, out AudioChannel channel))
        {
            return Fail(Errors.Handle);
        }
        channel.effects[fx] = new PitchShiftParameters { fPitchShift = parameters.fPitchShift, lFFTsize = parameters.lFFTsize, lOsamp = parameters.lOsamp, lChannel = parameters.lChannel };
        return Succeed();
    }

    public static int StreamCreate(int frequency, int channels, SampleFlags flags, StreamProc proc, IntPtr user)
    {
        return Add(new UserChannel { frequency = frequency, channels = channels, flags = flags, proc = proc, user = user });
    }

    // A stream over audio file data (BASS_StreamCreateFile from memory); .opus needs the bassopus plugin.
    public static int StreamCreateFile(Stream data, SampleFlags flags)
    {
        AudioFormat format = AudioDecoder.Read(data);
        if (format == null || (format.opus && !plugins.ContainsValue("bassopus")))
        {
            Fail(Errors.FileFormat);
            return 0;
        }
        return Add(new FileChannel { frequency = format.frequency, channels = format.channels, flags = flags, frames = format.frames });
    }

    // Frees a stream; a mixer's sources are unplugged, a tempo stream made with FxFreeSource frees its source.
    public static bool StreamFree(int handle)
    {
        AudioChannel channel = Find(handle);
        if (channel == null || channel is FileChannel file && file.sample != null)
        {
            return channel != null && Fail(Errors.Handle);
        }
        channelTable.Remove(handle);
        foreach (int fx in channel.effects.Keys)
        {
            effectOwners.Remove(fx);
        }
        channel.mixer?.sources.Remove(channel);
        if (channel is MixerChannel mixer)
        {
            mixer.sources.ForEach(s => s.mixer = null);
        }
        if (channel is TempoChannel tempo && tempo.freeSource)
        {
            StreamFree(tempo.source.handle);
        }
        return Succeed();
    }

    // Samples (BASS_SampleLoad) are WAV, Ogg Vorbis or MP3 files; plugin formats can't be samples.
    public static int SampleLoad(string path, int maxPlaybacks, SampleFlags flags)
    {
        if (device < 0)
        {
            Fail(Errors.Init);
            return 0;
        }
        AudioFormat format;
        try
        {
            using (FileStream stream = File.OpenRead(path))
            {
                format = AudioDecoder.Read(stream);
            }
        }
        catch (IOException)
        {
            Fail(Errors.FileOpen);
            return 0;
        }
        if (format == null || format.opus)
        {
            Fail(Errors.FileFormat);
            return 0;
        }
        AudioSample sample = new AudioSample { handle = NewHandle(), format = format, maxPlaybacks = Math.Max(1, maxPlaybacks), flags = flags };
        sampleTable[sample.handle] = sample;
        Succeed();
        return sample.handle;
    }

    // A playback channel: a stopped one is reused unless onlyNew; at the limit, OverrideLongestPlaying restarts
    // the one that has played longest, otherwise there is none.
    public static int SampleGetChannel(int sample, bool onlyNew)
    {
        if (!sampleTable.TryGetValue(sample, out AudioSample owner))
        {
            Fail(Errors.Handle);
            return 0;
        }
        FileChannel channel = onlyNew ? null : owner.playbacks.FirstOrDefault(c => c.state != PlaybackState.Playing);
        if (channel == null && owner.playbacks.Count < owner.maxPlaybacks)
        {
            channel = new FileChannel { frequency = owner.format.frequency, channels = owner.format.channels, flags = SampleFlags.Float, frames = owner.format.frames, sample = owner };
            Add(channel);
            owner.playbacks.Add(channel);
        }
        if (channel == null && (owner.flags & SampleFlags.OverrideLongestPlaying) != 0)
        {
            channel = owner.playbacks.OrderByDescending(c => c.position).First();
        }
        if (channel == null)
        {
            Fail(Errors.NoChannel);
            return 0;
        }
        channel.position = 0.0;
        channel.state = PlaybackState.Stopped;
        channel.slides.Clear();
        channel.attributes[ChannelAttribute.Volume] = 1f;
        Succeed();
        return channel.handle;
    }

    public static int[] SampleGetChannels(int sample)
    {
        return sampleTable.TryGetValue(sample, out AudioSample owner) ? owner.playbacks.Select(c => c.handle).ToArray() : new int[0];
    }

    // BASS_SampleFree: frees the sample and its playback channels.
    public static bool SampleFree(int sample)
    {
        if (!sampleTable.Remove(sample, out AudioSample owner))
        {
            return Fail(Errors.Handle);
        }
        owner.playbacks.ForEach(c => channelTable.Remove(c.handle));
        return Succeed();
    }
}
