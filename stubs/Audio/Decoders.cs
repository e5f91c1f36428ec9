// The audio stand-in's decoders (not BASS types): WAV, Ogg Vorbis (NVorbis), MP3 (NLayer) and Ogg Opus (Concentus).
using System;
using System.IO;
using System.Text;
using Concentus.Structs;
using NLayer;
using NVorbis;

internal class AudioFormat
{
    public int frequency;

    public int channels;

    public long frames;

    public bool opus;
}

// Reads a file's sample rate, channel count and length, as BASS does on opening it.
internal static class AudioDecoder
{
    // Null when the data is none of the four formats or is broken.
    public static AudioFormat Read(Stream stream)
    {
        byte[] head = new byte[64];
        stream.Position = 0;
        int count = stream.Read(head, 0, head.Length);
        stream.Position = 0;
        string text = Encoding.ASCII.GetString(head, 0, count);
        try
        {
            if (text.StartsWith("RIFF") && text.Substring(8).StartsWith("WAVE"))
            {
                return ReadWav(new BinaryReader(stream));
            }
            if (text.StartsWith("OggS") && text.Contains("OpusHead"))
            {
                return ReadOpus(stream);
            }
            if (text.StartsWith("OggS"))
            {
                using (VorbisReader vorbis = new VorbisReader(stream, false))
                {
                    return new AudioFormat { frequency = vorbis.SampleRate, channels = vorbis.Channels, frames = vorbis.TotalSamples };
                }
            }
            if (text.StartsWith("ID3") || (count > 1 && head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
            {
                MpegFile mp3 = new MpegFile(stream);
                return new AudioFormat { frequency = mp3.SampleRate, channels = mp3.Channels, frames = mp3.Length / (mp3.Channels * sizeof(float)) };
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    private static AudioFormat ReadWav(BinaryReader reader)
    {
        reader.BaseStream.Position = 12;
        int blockAlign = 0;
        AudioFormat format = new AudioFormat();
        while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
        {
            string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
            long size = reader.ReadUInt32();
            long next = reader.BaseStream.Position + size + (size & 1);
            if (id == "fmt ")
            {
                reader.ReadInt16();
                format.channels = reader.ReadInt16();
                format.frequency = reader.ReadInt32();
                reader.ReadInt32();
                blockAlign = reader.ReadInt16();
            }
            else if (id == "data" && blockAlign > 0)
            {
                format.frames = Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position) / blockAlign;
                return format;
            }
            reader.BaseStream.Position = next;
        }
        return null;
    }

    // Length = samples of every packet (Concentus reads each packet's frame layout), cut to the last page's
    // granule position where the encoder trimmed the end, less the pre-skip; Opus always decodes at 48 kHz.
    private static AudioFormat ReadOpus(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        MemoryStream packet = new MemoryStream();
        AudioFormat format = new AudioFormat { frequency = 48000, opus = true };
        int preSkip = 0;
        int packets = 0;
        long samples = 0;
        long granule = -1;
        while (stream.Position + 27 <= stream.Length && Encoding.ASCII.GetString(reader.ReadBytes(4)) == "OggS")
        {
            reader.ReadBytes(2);
            long pageGranule = reader.ReadInt64();
            reader.ReadBytes(12);
            byte[] segments = reader.ReadBytes(reader.ReadByte());
            foreach (byte segment in segments)
            {
                packet.Write(reader.ReadBytes(segment), 0, segment);
                if (segment == 255)
                {
                    continue;
                }
                byte[] data = packet.ToArray();
                packet.SetLength(0);
                if (packets == 0)
                {
                    format.channels = data[9];
                    preSkip = BitConverter.ToUInt16(data, 10);
                }
                else if (packets > 1 && data.Length > 0)
                {
                    samples += OpusPacketInfo.GetNumSamples(data, format.frequency);
                }
                packets++;
            }
            if (pageGranule >= 0)
            {
                granule = pageGranule;
            }
        }
        if (packets < 2)
        {
            return null;
        }
        format.frames = Math.Max(0, (granule >= 0 ? Math.Min(samples, granule) : samples) - preSkip);
        return format;
    }
}
