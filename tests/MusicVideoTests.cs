/*
 * Checks how MusicVideo keeps a VideoPlayer in step with song time. Each test writes a song folder
 * whose song.ini sets video_start_time, makes it the current song, and creates a Background object
 * carrying Image, VideoPlayer and MusicVideo. SetupVideo must run first, and one Engine frame
 * prepares the player; play, pause and seek calls follow. Each frame is 1/60 s, so 60 frames
 * advance the song by one second, and the asserted video times are traced from that.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MusicVideoTests
{
    private const float Step = 1f / 60f;

    // A minimal MP4 file: an ftyp box, then a movie header (moov/mvhd, version 0) with a 1000 Hz time scale.
    private static string WriteVideo(string path, int milliseconds)
    {
        // Box sizes add up to 132 bytes: ftyp takes 16 (0–15), and moov runs from 16 for 116
        // bytes, with mvhd inside it from 24 for 108 bytes.
        byte[] data = new byte[132];
        BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(0), 16);
        Encoding.ASCII.GetBytes("ftypisom").CopyTo(data, 4);
        BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(16), 116);
        Encoding.ASCII.GetBytes("moov").CopyTo(data, 20);
        BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(24), 108);
        Encoding.ASCII.GetBytes("mvhd").CopyTo(data, 28);
        // In a version 0 mvhd, the time scale is at offset 44 and the duration at 48, so 30000 at
        // 1000 Hz gives the 30 s length asserted later.
        BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(44), 1000);
        BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(48), milliseconds);
        File.WriteAllBytes(path, data);
        return path;
    }

    // A song folder (song.ini with the video start time) as the current song, and the gameplay scene's video object.
    private static MusicVideo Scene(int videoStartTime, bool withVideo)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // video_start_time is in milliseconds: 2000 puts the video at 2 s when the song is at 0,
        // and -500 delays the video by half a second.
        File.WriteAllText(Path.Combine(folder, "song.ini"), "[song]\nvideo_start_time = " + videoStartTime + "\n");
        Directory.CreateDirectory(Path.Combine(folder, "media"));
        if (withVideo)
        {
            WriteVideo(Path.Combine(folder, "media", "Video.mp4"), 30000);
        }
        SongEntry song = new SongEntry { folderPath = folder, iniPath = Path.Combine(folder, "song.ini") };
        TestWorld.Start(song).chartSettings.LoadFromIni(song);
        // Resetting the shared preset setting means this test does not use a background video
        // picked by an earlier test.
        SettingsController.videoBackgroundPreset.Reset();
        GameObject background = new GameObject("Background", typeof(Image), typeof(VideoPlayer), typeof(MusicVideo));
        return background.GetComponent<MusicVideo>();
    }

    [Fact]
    public void SongVideoStartsPausesAndSeeksWithTheSong()
    {
        MusicVideo video = Scene(2000, true);
        VideoPlayer player = video.GetComponent<VideoPlayer>();

        video.SetupVideo();
        Engine.Frame(Step);

        Assert.EndsWith(Path.Combine("media", "Video.mp4"), player.url);
        // The Image background is hidden while the song's own video is used.
        Assert.False(video.GetComponent<Image>().enabled);
        Assert.False(video.loopVideo);
        Assert.Equal(30d, player.length);
        video.PlayAtCurrentTime(true);
        Assert.Equal(2d, player.time);
        Engine.Frames(60, Step);
        Assert.Equal(3d, player.time, 3);
        video.Pause();
        Engine.Frames(30, Step);
        Assert.Equal(3d, player.time, 3);
        // The argument is song time, not a step: 10 + 2 s of start offset = 12.
        video.SeekWithSpeedDefault(10f);
        Assert.Equal(12d, player.time, 3);
        video.PlayAtCurrentTime(true);
        Engine.Frames(60, Step);
        Assert.True(player.isPlaying);
        Assert.Equal(13d, player.time, 3);
        // 27.5 + 2 = 29.5 s, and a further second passes the 30 s end, so the object is
        // deactivated.
        video.SeekWithSpeedDefault(27.5f);
        Engine.Frames(60, Step);
        Assert.False(video.gameObject.activeSelf);
    }

    [Fact]
    public void NegativeVideoStartTimeDelaysTheVideo()
    {
        MusicVideo video = Scene(-500, true);
        VideoPlayer player = video.GetComponent<VideoPlayer>();
        video.SetupVideo();
        Engine.Frame(Step);

        video.PlayAtCurrentTime(true);
        // 29 frames (≈ 0.48 s) are still inside the 0.5 s delay; after 60 frames in all the song
        // is at 1 s, so the video is at 0.5 s.
        Engine.Frames(29, Step);
        Assert.False(player.isPlaying);
        Engine.Frames(31, Step);
        Assert.True(player.isPlaying);
        Assert.Equal(0.5d, player.time, 2);
    }

    [Fact]
    public void ShortAndLongDelayPlaysStartTheVideoWhereTheSongPutsIt()
    {
        foreach ((int start, bool shortDelay) in new[] { (2000, true), (2000, false), (-500, true) })
        {
            MusicVideo video = Scene(start, true);
            VideoPlayer player = video.GetComponent<VideoPlayer>();
            video.SetupVideo();
            Engine.Frame(Step);
            if (shortDelay)
            {
                video.PlayWithShortDelay();
            }
            else
            {
                video.PlayWithLongDelay();
            }
            Engine.Frames(29, Step);
            // Only a positive start time has the video playing by 29 frames; after 60 frames the
            // video sits at 2 + 1 = 3 s, or 1 − 0.5 = 0.5 s.
            Assert.Equal(start > 0, player.isPlaying);
            Engine.Frames(31, Step);
            Assert.Equal(start > 0 ? 3d : 0.5d, player.time, 2);
        }
    }

    [Fact]
    public void PresetBackgroundLoopsWhenTheSongHasNoVideo()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        // Points the program data folder at a temp folder whose Videos subfolder holds the preset
        // files.
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
        string videos = Directory.CreateDirectory(Path.Combine(data, "Videos")).FullName;
        WriteVideo(Path.Combine(videos, "beach.mp4"), 4000);
        string preset = WriteVideo(Path.Combine(videos, "clouds.webm"), 2000);
        File.WriteAllText(Path.Combine(videos, "clouds.txt"), "");
        MusicVideo video = Scene(0, false);
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        VideoPlayer player = video.GetComponent<VideoPlayer>();
        // Preset value 1 selects clouds.webm, as the asserted url shows.
        SettingsController.videoBackgroundPreset.CurrentValue = 1;

        video.SetupVideo();
        Engine.Frame(Step);
        video.PlayAtCurrentTime(true);
        // 150 frames are 2.5 s, which wraps once through the 2 s clip to 0.5 s.
        Engine.Frames(150, Step);
        // The reset and delete run before the asserts, so a failed assert still leaves the shared
        // preset reset and the temp folder gone.
        SettingsController.videoBackgroundPreset.Reset();
        Directory.Delete(data, true);

        Assert.True(video.loopVideo);
        Assert.Equal(preset, player.url);
        Assert.True(player.isLooping);
        Assert.True(player.isPlaying);
        Assert.Equal(0.5d, player.time, 3);
        Assert.True(video.gameObject.activeSelf);
    }

    // The game's load waits while isLoading until videoReady, which comes with the player's prepareCompleted.
    [Fact]
    public void VideoIsReadyOnceThePlayerIsPrepared()
    {
        MusicVideo video = Scene(0, true);

        video.SetupVideo();
        // Right after SetupVideo, the video is still loading and not ready; readiness arrives only
        // with the frame that prepares the player.
        Assert.True(video.isLoading);
        Assert.False(video.videoReady);
        Engine.Frame(Step);

        Assert.True(video.videoReady);
    }
}
