// The audio stand-in's channels (not BASS types): decoded streams, mixers, tempo and user streams, sample playbacks.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// Positions count frames of the channel's own format and move only as time is played.
internal class AudioChannel
{
    public int handle;

    public int frequency;

    public int channels;

    public SampleFlags flags;

    public PlaybackState state;

    // Frames played (mixers and user streams count their output; files their read position).
    public double position;

    public MixerChannel mixer;

    public readonly Dictionary<ChannelAttribute, float> attributes = new Dictionary<ChannelAttribute, float> { { ChannelAttribute.Volume, 1f } };

    public readonly List<Slide> slides = new List<Slide>();

    public readonly Dictionary<int, Sync> syncs = new Dictionary<int, Sync>();

    public readonly Dictionary<int, object> effects = new Dictionary<int, object>();

    public bool IsDecode
    {
        get { return (flags & SampleFlags.Decode) != 0; }
    }

    public int BytesPerFrame
    {
        get { return channels * ((flags & SampleFlags.Float) != 0 ? 4 : 2); }
    }

    // In frames; -1 for endless channels.
    public virtual long Length
    {
        get { return -1; }
    }

    public virtual bool HasData
    {
        get { return Length < 0 || position < Length; }
    }

    // A channel that ran dry stops, except mixers and tempo streams, which stall until data comes again.
    public virtual bool Stalls
    {
        get { return false; }
    }

    public virtual long GetPosition()
    {
        return (long)position * BytesPerFrame;
    }

    public virtual bool SetPosition(long bytes)
    {
        if (bytes < 0 || (Length >= 0 && bytes / BytesPerFrame > Length))
        {
            return false;
        }
        position = bytes / BytesPerFrame;
        return true;
    }

    // Plays this many seconds of the channel's time; returns the seconds that had data.
    public virtual double Advance(double seconds)
    {
        double frames = Length < 0 ? seconds * frequency : Math.Min(seconds * frequency, Length - position);
        position += Math.Max(frames, 0.0);
        return Math.Max(frames, 0.0) / frequency;
    }
}

// A decoded file or memory stream, or one playback of a sample.
internal class FileChannel : AudioChannel
{
    public long frames;

    public AudioSample sample;

    public override long Length
    {
        get { return frames; }
    }
}

internal class MixerChannel : AudioChannel
{
    public readonly List<AudioChannel> sources = new List<AudioChannel>();

    public override bool HasData
    {
        get { return sources.Exists(s => s.HasData); }
    }

    public override bool Stalls
    {
        get { return true; }
    }

    // Each source plays at its own rate for the same time; the mixer counts the time any source had data.
    public override double Advance(double seconds)
    {
        double played = 0.0;
        foreach (AudioChannel source in sources)
        {
            played = Math.Max(played, source.Advance(seconds));
        }
        position += played * frequency;
        return played;
    }
}

// Plays its source faster or slower by the Tempo attribute (percent change); positions are the source's.
internal class TempoChannel : AudioChannel
{
    public AudioChannel source;

    public bool freeSource;

    private double Rate
    {
        get { return 1.0 + attributes[ChannelAttribute.Tempo] / 100.0; }
    }

    public override bool HasData
    {
        get { return source.HasData; }
    }

    public override bool Stalls
    {
        get { return source.Stalls; }
    }

    public override long Length
    {
        get { return source.Length; }
    }

    public override long GetPosition()
    {
        return source.GetPosition();
    }

    public override bool SetPosition(long bytes)
    {
        return source.SetPosition(bytes);
    }

    public override double Advance(double seconds)
    {
        return source.Advance(seconds * Rate) / Rate;
    }
}

// Pulls its data from a StreamProc as it plays.
internal class UserChannel : AudioChannel
{
    public StreamProc proc;

    public IntPtr user;

    public bool ended;

    private double due;

    public override bool HasData
    {
        get { return !ended; }
    }

    public override bool SetPosition(long bytes)
    {
        AudioEngine.error = Errors.NotFile;
        return false;
    }

    public override double Advance(double seconds)
    {
        due += seconds * frequency;
        int frames = (int)due;
        due -= frames;
        if (ended || frames == 0)
        {
            return ended ? 0.0 : seconds;
        }
        int length = frames * BytesPerFrame;
        IntPtr buffer = Marshal.AllocHGlobal(length);
        int written;
        try
        {
            written = proc(handle, buffer, length, user);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        if (written == -1 || (written & unchecked((int)0x80000000)) != 0)
        {
            ended = true;
            written = written == -1 ? 0 : written & 0x7FFFFFFF;
        }
        position += written / BytesPerFrame;
        return ended ? (double)(written / BytesPerFrame) / frequency : seconds;
    }
}

internal class AudioSample
{
    public int handle;

    public AudioFormat format;

    public int maxPlaybacks;

    public SampleFlags flags;

    public readonly List<FileChannel> playbacks = new List<FileChannel>();
}

internal class Slide
{
    public ChannelAttribute attribute;

    public float from;

    public float to;

    public double seconds;

    public double elapsed;
}

internal class Sync
{
    public SyncFlags type;

    public SyncProc proc;

    public IntPtr user;
}
