using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests : IDisposable
{
    /// <summary>
    /// Sixty frames make one second, so Play(600) advances the engine clock by 10 s.
    /// </summary>
    private const float Frame = 1f / 60f;

    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    // The sound folder lives in the data folder.
    public AudioTests()
    {
        // Each test gets its own data folder, so sound, song and settings files from one test
        // never reach another.
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
    }

    public void Dispose()
    {
        // The settings are static and shared by every test, so each one changed here is reset to
        // keep the next test's defaults.
        IGameSetting[] settings = { SettingsController.SongSpeedSetting, SettingsController.VolumeSetting, SettingsController.BufferSizeSetting, SettingsController.OutputDeviceSetting };
        foreach (IGameSetting setting in settings.Concat(SettingsController.StemVolumeSettings))
        {
            setting.Reset();
        }
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(data, true);
    }

    // A silent 16-bit mono WAV file at 8 kHz.
    internal static byte[] Wav(double seconds)
    {
        // There are 2 bytes per 16-bit sample at 8000 samples a second. For example, 0.25 s gives
        // 2000 samples and 4000 data bytes.
        int bytes = (int)(seconds * 8000) * 2;
        MemoryStream wav = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(wav);
        writer.Write(Encoding.ASCII.GetBytes("RIFF"));
        // The RIFF size counts everything after its own 8-byte header: 36 header bytes plus the
        // data.
        writer.Write(36 + bytes);
        writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(8000);
        // This is the byte rate: 8000 samples times 2 bytes. The block align of 2 follows on the
        // next line.
        writer.Write(16000);
        writer.Write((short)2);
        writer.Write((short)16);
        writer.Write(Encoding.ASCII.GetBytes("data"));
        writer.Write(bytes);
        writer.Write(new byte[bytes]);
        return wav.ToArray();
    }

    // A song folder with the given stems (name, seconds) and a chart.
    private string SongFolder(params (string stem, double seconds)[] stems)
    {
        // A random folder name lets one test create several song folders without collisions.
        string folder = Directory.CreateDirectory(Path.Combine(data, "songs", Path.GetRandomFileName())).FullName;
        File.WriteAllText(Path.Combine(folder, "notes.chart"), ChartTests.Song);
        foreach ((string stem, double seconds) in stems)
        {
            File.WriteAllBytes(Path.Combine(folder, stem + ".wav"), Wav(seconds));
        }
        return folder;
    }

    private static BassAudioManager StartAudio(SongEntry song = null)
    {
        TestWorld.Start(song);
        return new GameObject("Audio").AddComponent<BassAudioManager>();
    }

    private static void Play(int frames, AudioTimeSync clock = null)
    {
        for (int i = 0; i < frames; i++)
        {
            // The engine frame runs before the clock update, so the clock reads the audio position
            // of the frame just played.
            Engine.Frame(Frame);
            clock?.Update();
        }
    }

    private static T Private<T>(object target, string field)
    {
        // GetField gives null for an unknown name, so a renamed field fails here with a
        // NullReferenceException.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static float Volume(int handle)
    {
        AudioEngine.ChannelGetAttribute(handle, ChannelAttribute.Volume, out float volume);
        return volume;
    }

    internal static float StemVolume(BassAudioManager audio, int stem)
    {
        return Volume(Private<ArchivePage[]>(audio, "streams")[stem].Handle);
    }

    [Fact]
    public void AwakeStartsTheAudioEngineWithTheSettings()
    {
        SettingsController.BufferSizeSetting.CurrentValue = 2;
        SettingsController.VolumeSetting.CurrentValue = 80;

        BassAudioManager audio = StartAudio();
        // A second manager must not replace the first; only one instance may survive.
        new GameObject("Second").AddComponent<BassAudioManager>();
        Play(1);

        Assert.Same(audio, BassAudioManager.instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BassAudioManager>());
        Assert.True(audio.isInitialized);
        Assert.Equal(250, AudioEngine.GetConfig(Configuration.PlaybackBufferLength));
        Assert.Equal(25, AudioEngine.GetConfig(Configuration.UpdatePeriod));
        Assert.Equal(50, AudioEngine.GetConfig(Configuration.DeviceBufferLength));
        Assert.Equal(25, AudioEngine.GetConfig(Configuration.DevicePeriod));
        // A volume setting of 80 scales the stream volume to 8000 of 10000. The sample volume
        // stays at full.
        Assert.Equal(8000, AudioEngine.GetConfig(Configuration.GlobalStreamVolume));
        Assert.Equal(10000, AudioEngine.GetConfig(Configuration.GlobalSampleVolume));
        Assert.Equal(50, audio.GetLatency());
        Assert.Equal("Default", audio.GetDeviceName(1));

        SettingsController.OutputDeviceSetting.CurrentValue = (int)BassAudioManager.OutputDevice.Device3;
        audio.ReloadBass();
        Assert.False(audio.isInitialized);
    }

    [Fact]
    public void LoadSongPutsOneStemPerInstrumentIntoTheMixerAndPlaysAtTheSongSpeed()
    {
        // The longest stem, 180 s, sets the song length. The rhythm stem counts as bass, and each
        // drums_N file is a separate drums stem.
        string folder = SongFolder(("guitar", 180), ("rhythm", 120), ("drums_1", 60), ("drums_2", 60), ("crowd", 30));
        SongEntry song = new SongEntry { folderPath = folder };
        BassAudioManager audio = StartAudio(song);

        audio.LoadSong(song, false);

        Assert.True(audio.isSongLoaded);
        Assert.Equal(180.0, audio.maxStreamLength);
        Assert.Equal(180.0, audio.songLength);
        Assert.True(audio.HasMultipleStreams);
        Assert.Equal(1, audio.CountActiveStreams(Chart.Instrument2.Guitar));
        Assert.Equal(1, audio.CountActiveStreams(Chart.Instrument2.Bass));
        Assert.Equal(0, audio.CountActiveStreams(Chart.Instrument2.Rhythm));
        Assert.Equal(2, audio.CountActiveStreams(Chart.Instrument2.Drums));
        Assert.Equal(1, audio.CountActiveStreams(Chart.Instrument2.Crowd));
        audio.ResumeSong();
        Play(600);
        Assert.Equal(10.0, audio.GetPosition(), 6);

        // At 150% speed, 10 s of frames moves the song 15 s. The stem lengths are still reported
        // unscaled.
        SettingsController.SongSpeedSetting.CurrentValue = 150;
        // An instrument passed here is left out of the mixer, so the crowd stem is not loaded.
        audio.LoadSong(song, true, Chart.Instrument2.Crowd);
        Assert.Equal(0, audio.CountActiveStreams(Chart.Instrument2.Crowd));
        audio.ResumeSong();
        Play(600);
        Assert.Equal(15.0, audio.GetPosition(), 6);
        Assert.Equal(180.0, audio.maxStreamLength);
    }

    [Fact]
    public void PackedSongStemsLoadFromTheirPagesAgainAndAgain()
    {
        // The pages hold two stems, ten empty pages and one 8 s stem. Empty pages give no stream,
        // and 12 s is the longest stem.
        string path = TextureArchiveTests.Pack(ImageFlags.NONE, TextureArchiveTests.Deflate(Encoding.UTF8.GetBytes(ChartTests.Song)), new byte[0][], new[] { Wav(10), Wav(12) }.Concat(Enumerable.Repeat(new byte[0], 10)).Append(Wav(8)).ToArray());
        SongEntry song = SongEntry.FromPackedFile(path);
        BassAudioManager audio = StartAudio(song);

        // Loading twice checks that the packed pages can be read again after Unload.
        for (int i = 0; i < 2; i++)
        {
            audio.LoadSong(song, false);
            Assert.Equal(12.0, audio.maxStreamLength);
            Assert.Equal(1, audio.CountActiveStreams(Chart.Instrument2.Guitar));
            Assert.Equal(1, audio.CountActiveStreams(Chart.Instrument2.Bass));
            Assert.Equal(0, audio.CountActiveStreams(Chart.Instrument2.Drums) + audio.CountActiveStreams(Chart.Instrument2.Keys));
            audio.Unload();
        }
        song.songEnc.Dispose();
        File.Delete(path);
    }

    [Fact]
    public void PlayPauseSeekAndUnload()
    {
        SongEntry song = new SongEntry { folderPath = SongFolder(("song", 60)) };
        BassAudioManager audio = StartAudio(song);
        audio.LoadSong(song, false);
        // A single "song" stem sits in slot 12 of the streams array.
        int stem = Private<ArchivePage[]>(audio, "streams")[12].Handle;

        audio.PlaySong();
        Play(60);
        Assert.True(audio.isPlaying);
        Assert.Equal(1.0, audio.GetPosition(), 6);
        audio.PauseSong();
        Play(60);
        Assert.False(audio.isPlaying);
        Assert.Equal(1.0, audio.GetPosition(), 6);

        audio.SeekTo(30f);
        Assert.Equal(30.0, audio.GetPosition(), 6);
        // A seek moves the stem channel too, not only the reported position.
        Assert.Equal(30.0, AudioEngine.ChannelBytes2Seconds(stem, AudioEngine.ChannelGetPosition(stem, PositionMode.Bytes)), 6);
        audio.ResumeSong();
        Play(30);
        Assert.Equal(30.5, audio.GetPosition(), 6);

        // Seeking to 59.5 s and playing 1 s stops at the 60 s end instead of running past it.
        audio.SeekTo(59.5f);
        audio.ResumeSong();
        Play(60);
        Assert.Equal(60.0, audio.GetPosition(), 6);

        audio.Unload();
        Assert.False(audio.isSongLoaded);
        Assert.Equal(0.0, audio.GetPosition());
        // The engine returns -1 for a freed handle, so this proves Unload freed both the stem and
        // the mixer.
        Assert.Equal(-1, AudioEngine.ChannelGetLength(stem, PositionMode.Bytes));
        Assert.Equal(-1, AudioEngine.ChannelGetPosition(Private<int>(audio, "mixerHandle"), PositionMode.Bytes));
    }

    [Fact]
    public void AMissMutesThePlayersStemAndAHitRestoresIt()
    {
        SettingsController.StemVolumeSettings[1].CurrentValue = 50;
        SongEntry song = new SongEntry { folderPath = SongFolder(("guitar", 10), ("bass", 10), ("drums_1", 10), ("drums_2", 10), ("drums_3", 10), ("drums_4", 10)) };
        BassAudioManager audio = StartAudio(song);
        audio.LoadSong(song, false);
        audio.ResumeSong();
        Assert.Equal(0.5f, StemVolume(audio, 1));

        audio.SetInstrumentVolume(Chart.Instrument2.Guitar, false);
        // A miss drops the stem to 0.15, and a hit brings back full volume.
        Assert.Equal(0.15f, StemVolume(audio, 0));
        audio.SetInstrumentVolume(Chart.Instrument2.Guitar, true);
        Assert.Equal(1f, StemVolume(audio, 0));

        audio.SetInstrumentVolume(Chart.Instrument2.Bass, false, 0.8f);
        // A miss volume of 0.8 sits above the user's 0.5 stem volume, so the stem stays at 0.5.
        Assert.Equal(0.5f, StemVolume(audio, 1));

        audio.SetInstrumentVolume(Chart.Instrument2.Drums, false, 0.15f);
        audio.SetStreamVolume(BassAudioManager.GetFxIdForPart(4, false, false, false, true), true);
        // Drums use stem slots 7 to 10. The Fx id for part 4 restores only the second of them.
        Assert.Equal(new[] { 0.15f, 1f, 0.15f, 0.15f }, Enumerable.Range(7, 4).Select(i => StemVolume(audio, i)));
    }

    [Fact]
    public void MenuPreviewFadesInFromThePreviewStartAndFadesOut()
    {
        string folder = SongFolder(("song", 60), ("crowd", 60));
        // The preview start is given in milliseconds, so playback begins at 30 s.
        File.WriteAllText(Path.Combine(folder, "song.ini"), "[song]\npreview_start_time = 30000\n");
        SongEntry song = SongEntry.FromFolder(folder);
        BassAudioManager audio = StartAudio(song);
        Slider slider = new GameObject("Progress").AddComponent<Slider>();
        MenuMusicProgress progress = new GameObject("Music Progress").AddComponent<MenuMusicProgress>();
        progress.GetType().GetField("progressSlider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(progress, slider);

        audio.PlayPreview(song);
        int mixer = Private<int>(audio, "mixerHandle");
        Assert.True(audio.isPreviewMode);
        Assert.Equal(0, audio.CountActiveStreams(Chart.Instrument2.Crowd));
        Play(60);
        Assert.Equal(31.0, audio.GetPosition(), 6);
        // The slider shows position over length: 31 s of a 60 s song.
        Assert.Equal(31f / 60f, slider.value, 4);
        // The preview fades in to 0.7 over 2 s, so it reaches 0.35 after 1 s.
        Assert.Equal(0.35f, Volume(mixer), 3);
        Play(60);
        Assert.Equal(0.7f, Volume(mixer));

        audio.FadeOutSong();
        Play(30);
        // The fade-out takes 1 s. Playback stops only when the volume reaches 0.
        Assert.Equal(0.35f, Volume(mixer), 3);
        Assert.True(audio.isPlaying);
        Play(30);
        Assert.Equal(0f, Volume(mixer));
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void SoundEffectsPlayFromTheSoundFolderAndFreestyleDrumsPickALayerByVelocity()
    {
        string sounds = Path.Combine(data, "Sounds");
        string snares = Directory.CreateDirectory(Path.Combine(sounds, "FreestyleDrums", "Snare")).FullName;
        File.WriteAllBytes(Path.Combine(sounds, "sp_awarded.wav"), Wav(0.25));
        File.WriteAllBytes(Path.Combine(snares, "Snare 1 1.wav"), Wav(0.1));
        File.WriteAllBytes(Path.Combine(snares, "Snare 2 1.wav"), Wav(0.2));
        File.WriteAllBytes(Path.Combine(snares, "Snare 2 2.wav"), Wav(0.2));
        SettingsController.VolumeSetting.CurrentValue = 80;
        BassAudioManager audio = StartAudio();
        audio.ReloadBass();

        int awarded = GameAudioManager.GetSoundEffect(SoundID.StarPowerAwarded).sampleHandle;
        audio.PlaySound(SoundID.StarPowerAwarded);
        int channel = Assert.Single(AudioEngine.SampleGetChannels(awarded));
        Assert.Equal(PlaybackState.Playing, AudioEngine.IsActive(channel));
        // A volume setting of 80 gives sound effects a channel volume of 0.4.
        Assert.Equal(0.4f, Volume(channel), 5);
        // 20 frames is about 0.33 s, which is longer than the 0.25 s sample.
        Play(20);
        Assert.Equal(PlaybackState.Stopped, AudioEngine.IsActive(channel));
        for (int i = 0; i < 5; i++)
        {
            audio.PlaySound(SoundID.StarPowerAwarded);
        }
        // Five plays leave only four channels playing, so one sample plays at most four times at
        // once.
        Assert.Equal(4, AudioEngine.SampleGetChannels(awarded).Count(c => AudioEngine.IsActive(c) == PlaybackState.Playing));

        // The first number in a file name is the velocity layer. Velocities 10 and 62 both fall in
        // layer 1.
        int soft = GameAudioManager.GetSoundEffect(SoundID.FreestyleSnare, 10).sampleHandle;
        Assert.NotEqual(0, soft);
        Assert.Equal(soft, GameAudioManager.GetSoundEffect(SoundID.FreestyleSnare, 62).sampleHandle);
        // Layer 2 has two files, and 20 draws at velocity 127 are expected to pick both.
        HashSet<int> hard = Enumerable.Range(0, 20).Select(i => GameAudioManager.GetSoundEffect(SoundID.FreestyleSnare, 127).sampleHandle).ToHashSet();
        Assert.Equal(2, hard.Count);
        Assert.DoesNotContain(soft, hard);
        audio.PlaySoundWithOffset(SoundID.FreestyleSnare, 10);
        Assert.Equal(PlaybackState.Playing, AudioEngine.IsActive(Assert.Single(AudioEngine.SampleGetChannels(soft))));
    }

    [Fact]
    public void TheSongClockFollowsTheAudioAndCorrectsItsDriftAtAnySpeed()
    {
        SongEntry song = new SongEntry { folderPath = SongFolder(("song", 60)) };
        BassAudioManager audio = StartAudio(song);
        foreach (int speed in new[] { 100, 150 })
        {
            SettingsController.SongSpeedSetting.CurrentValue = speed;
            audio.LoadSong(song, true);
            // OutputTime is CorrectedTime plus the 0.05 s calibration offset. The corrected time
            // runs in song seconds divided by the speed.
            AudioTimeSync clock = new AudioTimeSync { SampleRate = speed / 100f, ElapsedTime = 0.0, CalibrationOffset = 0.05 };
            audio.ResumeSong();
            Play(60, clock);
            Assert.Equal(speed / 100.0, audio.GetPosition(), 6);
            Assert.Equal(1.0, clock.CorrectedTime, 3);
            Assert.Equal(1.05, clock.OutputTime, 3);

            // The clock is set 0.1 s behind the audio. It must close most of that gap within 30
            // frames and all of it within 70.
            clock.ElapsedTime = clock.CorrectedTime - 0.1;
            Play(30, clock);
            Assert.InRange(audio.GetPosition() / (speed / 100.0) - clock.CorrectedTime, 0.03, 0.07);
            Play(40, clock);
            Assert.Equal(audio.GetPosition() / (speed / 100.0), clock.CorrectedTime, 2);
        }
    }

    [Fact]
    public void TheMetronomeRendersItsBeatsAndReportsWhatItPlayed()
    {
        StartAudio();
        List<BeatMark> beats = new[] { 0.5, 1.0 }.Select(t => new BeatMark { BeatTime = t }).ToList();

        float[] track = ToneGenerator.RenderNotes(beats);
        // Two seconds of stereo at 44100 Hz gives 2 × 44100 × 2 = 176400 floats. The first 44100
        // floats are the silent 0.5 s before the first beat.
        Assert.Equal(2 * 44100 * 2, track.Length);
        Assert.All(track.Take(44100), sample => Assert.Equal(0f, sample));
        // The click at 0.5 s spans 8820 floats, or 0.1 s. Silence then lasts to float 88200, which
        // is the 1.0 s beat.
        Assert.Contains(track.Skip(44100).Take(8820), sample => sample != 0f);
        Assert.All(track.Skip(52920).Take(35280), sample => Assert.Equal(0f, sample));

        ToneGenerator.SetNotes(beats);
        ToneGenerator.Play();
        Play(60);
        Assert.Equal(1.0, ToneGenerator.GetPosition(), 6);
        ToneGenerator.Stop();
        Assert.Equal(0.0, ToneGenerator.GetPosition());
    }

    [Fact]
    public void AStemTheUserSilencedStaysSilentOnAHit()
    {
        SettingsController.StemVolumeSettings[1].CurrentValue = 0;
        SongEntry song = new SongEntry { folderPath = SongFolder(("guitar", 10), ("bass", 10)) };
        BassAudioManager audio = StartAudio(song);
        audio.LoadSong(song, false);

        audio.SetInstrumentVolume(Chart.Instrument2.Bass, true);

        Assert.Equal(0f, StemVolume(audio, 1));
    }

    [Fact]
    public void AFadeInThatEndsAfterAFadeOutBeganKeepsThePreviewPlaying()
    {
        SongEntry song = new SongEntry { folderPath = SongFolder(("song", 60)) };
        BassAudioManager audio = StartAudio(song);
        audio.PlayPreview(song);
        Play(120);

        audio.FadeOutSong();
        Play(30);
        audio.StartPreview();
        Play(150);

        Assert.True(audio.isPlaying);
        Assert.Equal(0.7f, Volume(Private<int>(audio, "mixerHandle")));
    }

    [Fact]
    public void PitchShiftsComeBackWhenPracticeReturnsToNormalSpeed()
    {
        SongEntry song = new SongEntry { folderPath = SongFolder(("guitar", 10), ("bass", 10)) };
        BassAudioManager audio = StartAudio(song);
        GlobalVariables.instance.isPracticeEnabled = true;
        audio.LoadSong(song, true);
        audio.ResumeSong();
        Play(60);
        audio.EnablePitchShift(Chart.Instrument2.Bass);
        int[] effects = Private<int[]>(audio, "pitchFxHandles");
        Assert.NotEqual(0, effects[1]);
        int bass = Private<ArchivePage[]>(audio, "streams")[1].Handle;
        // With the pitch shift on, the bass stem is expected to sit 2048 / 8000 s past the 1 s
        // song position.
        Assert.Equal(1 + 2048 / 8000.0, AudioEngine.ChannelBytes2Seconds(bass, AudioEngine.ChannelGetPosition(bass, PositionMode.Bytes)), 3);

        // A tempo change removes the pitch effects, and a return to 0 must add them again.
        audio.SetTempo(20f);
        Assert.Equal(0, effects[1]);
        audio.SetTempo(0f);

        Assert.NotEqual(0, effects[1]);
    }

    [Fact]
    public void At99PercentSpeedTheStemsStillPlay()
    {
        SettingsController.SongSpeedSetting.CurrentValue = 99;
        SongEntry song = new SongEntry { folderPath = SongFolder(("song", 60)) };
        BassAudioManager audio = StartAudio(song);

        audio.LoadSong(song, true);
        audio.ResumeSong();
        Play(600);

        // 10 s of frames at 99% speed gives 9.9 s.
        Assert.Equal(9.9, audio.GetPosition(), 6);
    }

    [Fact]
    public void AnEmptyFreestyleFolderLeavesItsDrumSilent()
    {
        BassAudioManager audio = StartAudio();

        audio.ReloadBass();
        audio.PlaySound(SoundID.FreestyleKick, 100);

        Assert.Equal(0, GameAudioManager.GetSoundEffect(SoundID.FreestyleKick, 100).sampleHandle);
    }

    [Fact]
    public void MetronomeTonesHaveTheirPitch()
    {
        // 4410 stereo frames make 0.1 s at 44100 Hz.
        float[] buffer = new float[4410 * 2];

        ToneGenerator.MixTone(buffer, 0, 4410, 110f);

        // Only the left channel is read, at every second float. A 110 Hz tone makes 11 cycles in
        // 0.1 s, or about 22 sign changes.
        int crossings = Enumerable.Range(2, 4408).Count(i => Math.Sign(buffer[2 * i]) != Math.Sign(buffer[2 * i - 2]));
        Assert.InRange(crossings, 21, 22);
    }

    [Fact]
    public void TheSongClockCorrectsItsDriftAgainAfterARewindFromTheEnd()
    {
        SongEntry song = new SongEntry { folderPath = SongFolder(("song", 5)) };
        BassAudioManager audio = StartAudio(song);
        audio.LoadSong(song, false);
        AudioTimeSync clock = new AudioTimeSync { SampleRate = 1f, ElapsedTime = 0.0 };
        audio.ResumeSong();
        // 255 frames take the clock 4.25 s into the 5 s song.
        Play(255, clock);

        audio.SeekTo(1f);
        audio.ResumeSong();
        clock.ElapsedTime = 0.9;
        Play(90, clock);

        Assert.Equal(audio.GetPosition(), clock.CorrectedTime, 2);
    }
}
