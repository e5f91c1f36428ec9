// Stand-in for UnityEngine.Video.VideoPlayer: plays, pauses, seeks and loops a video on the engine clock; nothing is drawn.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        private static readonly List<VideoPlayer> players = new List<VideoPlayer>();

        private string videoUrl;

        private bool prepared;

        // The frame Prepare was called on, -1 while no preparation is pending.
        private int prepareFrame = -1;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public bool isLooping;

        /// <summary>
        /// Nothing in this stub reads playOnAwake; in Unity it starts playback when the component
        /// awakes.
        /// </summary>
        public bool playOnAwake = true;

        public double time;

        public double length { get; private set; }

        public bool isPlaying { get; private set; }

        static VideoPlayer()
        {
            Engine.BeforeUpdate += Step;
        }

        public string url
        {
            get { return videoUrl; }
            set
            {
                videoUrl = value;
                prepared = false;
                prepareFrame = -1;
                length = 0d;
                time = 0d;
            }
        }

        // The length is read from the file at once; the preparation completes on the next frame.
        public void Prepare()
        {
            length = ReadLength(videoUrl);
            prepareFrame = Time.frameCount;
            if (!players.Contains(this))
            {
                players.Add(this);
            }
        }

        public void Play()
        {
            if (!prepared && prepareFrame < 0)
            {
                Prepare();
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        private static void Step()
        {
            players.RemoveAll(p => p.destroyed);
            foreach (VideoPlayer player in players.ToArray())
            {
                player.Advance();
            }
        }

        private void Advance()
        {
            if (prepareFrame >= 0 && Time.frameCount > prepareFrame)
            {
                prepareFrame = -1;
                prepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (!prepared || !isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            // When ReadLength gives 0, time grows without end and loopPointReached never fires,
            // whereas Unity reaches the end of any clip it can play.
            if (length > 0d && time >= length)
            {
                if (isLooping)
                {
                    time %= length;
                }
                else
                {
                    time = length;
                    isPlaying = false;
                }
                loopPointReached?.Invoke(this);
            }
        }

        // The duration in an MP4/QuickTime movie header (moov/mvhd); 0 for a missing file or another format.
        private static double ReadLength(string path)
        {
            if (!File.Exists(path))
            {
                return 0d;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] box = new byte[32];
                long end = stream.Length;
                while (stream.Position + 8 <= end)
                {
                    long start = stream.Position;
                    stream.ReadAtLeast(box.AsSpan(0, 8), 8, false);
                    long size = BinaryPrimitives.ReadUInt32BigEndian(box);
                    string type = Encoding.ASCII.GetString(box, 4, 4);
                    if (size == 1)
                    {
                        stream.ReadAtLeast(box.AsSpan(0, 8), 8, false);
                        size = (long)BinaryPrimitives.ReadUInt64BigEndian(box);
                    }
                    else if (size == 0)
                    {
                        size = end - start;
                    }
                    if (type == "moov")
                    {
                        end = Math.Min(start + size, end);
                        continue;
                    }
                    if (type == "mvhd")
                    {
                        stream.ReadAtLeast(box.AsSpan(0, 32), 32, false);
                        bool version1 = box[0] == 1;
                        uint scale = BinaryPrimitives.ReadUInt32BigEndian(box.AsSpan(version1 ? 20 : 12));
                        ulong duration = version1 ? BinaryPrimitives.ReadUInt64BigEndian(box.AsSpan(24))
                            : BinaryPrimitives.ReadUInt32BigEndian(box.AsSpan(16));
                        return scale == 0 ? 0d : (double)duration / scale;
                    }
                    if (size < 8)
                    {
                        return 0d;
                    }
                    stream.Position = start + size;
                }
            }
            return 0d;
        }
    }
}
