/*
 * Renders a click track of three summed sine tones per beat mark into one interleaved stereo float
 * buffer, then streams it to the audio engine through a callback. SetNotes must run before Play,
 * because the callback copies from samples at a shared position counter. Once too few samples
 * remain, the callback feeds silence.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ToneGenerator
{
    private static float[] samples;
    private static float[] silence;

    public static void SetNotes(List<BeatMark> notes) => samples = RenderNotes(notes);

    public static void Play()
    {
        // A running stream is freed first, so only one stream handle is held.
        if (stream != 0) Stop();
        position = 0;
        stream = AudioEngine.StreamCreate(sampleRate, channels, SampleFlags.Float, streamProc, (nint)0);
        AudioEngine.ChannelSetAttribute(stream, ChannelAttribute.Volume, 1f);
        AudioEngine.ChannelPlay(stream, false);
        BassAudioManager.instance.SetMainVolume(-1);
    }

    public static void Stop() { AudioEngine.ChannelStop(stream); AudioEngine.StreamFree(stream); stream = 0; }

    public static double GetPosition()
    {
        if (stream != 0)
        {
            long bytes = AudioEngine.ChannelGetPosition(stream, PositionMode.Bytes);
            return AudioEngine.ChannelBytes2Seconds(stream, bytes);
        }
        return 0d;
    }

    public static int ClearSamples(float[] buffer, int start, int count)
    {
        for (int frame = start; frame < start + count; frame++)
        {
            for (int channel = 0; channel < channels; channel++) buffer[frame * channels + channel] = 0f;
        }
        return count;
    }

    public static int MixTone(float[] buffer, int start, int count, float frequency)
    {
        int offset = 0;
        // 0.1 * 0.125 * 44100 = 551.25 frames, so the fade covers the tone's last eighth and
        // lowers volume by about 0.15/551 per frame toward zero.
        double fadeLength = toneLength * 0.125 * sampleRate;
        double fadeStart = start + (count - fadeLength);
        float volume = 0.15f;
        double fadeStep = volume / fadeLength;
        for (int frame = start; frame < start + count; frame++)
        {
            if (frame >= fadeStart) volume -= (float)fadeStep;
            for (int channel = 0; channel < channels; channel++)
                buffer[frame * channels + channel] += (float)System.Math.Sin(2.0 * System.Math.PI * offset * frequency / sampleRate) * volume;
            offset++;
        }
        return count;
    }

    public static float[] RenderNotes(List<BeatMark> notes)
    {
        // The buffer spans the last note's time plus one second; an empty list throws at the
        // last-note index.
        float[] buffer = new float[Mathf.CeilToInt((float)((notes[notes.Count - 1].time + 1.0) * sampleRate)) * channels];
        double lastEnd = 0;
        int cursor = 0;
        int toneFrames = Mathf.CeilToInt((float)(toneLength * sampleRate));
        foreach (BeatMark note in notes)
        {
            // Frames between the previous tone's end and this note, e.g. a note at 0.5 after a
            // tone ending at 0.1 gives 0.4 * 44100 = 17640.
            int gap = Mathf.RoundToInt((float)((note.time - lastEnd) * sampleRate));
            cursor += ClearSamples(buffer, cursor, gap);
            MixTone(buffer, cursor, toneFrames, 110f);
            MixTone(buffer, cursor, toneFrames, 698.46f);
            // Only this third call advances the cursor, so all three tones share the same start
            // frame.
            cursor += MixTone(buffer, cursor, toneFrames, 880f);
            lastEnd = note.time + toneLength;
        }
        return buffer;
    }

    [AOT.MonoPInvokeCallback(typeof(StreamProc))]
    private static int StreamCallback(int handle, nint buffer, int length, nint user)
    {
        // length is in bytes; each float sample takes four.
        int count = length / 4;
        int frames = count / channels;
        if (position + count > samples.Length)
        {
            if (silence == null || silence.Length < count)
            {
                silence = new float[count];
                ClearSamples(silence, 0, frames);
            }
            System.Runtime.InteropServices.Marshal.Copy(silence, 0, buffer, count);
        }
        else System.Runtime.InteropServices.Marshal.Copy(samples, position, buffer, count);
        position += count;
        // Returning the full length keeps the stream running after the notes end.
        return length;
    }

    private static double toneLength = 0.1;
    private static int sampleRate = 44100;
    private static int channels = 2;
    private static int stream = 0;
    private static int position = 0;
    /// <summary>
    /// The delegate is held in a static field so it stays referenced while native code calls it.
    /// </summary>
    private static StreamProc streamProc = new StreamProc(StreamCallback);
}
