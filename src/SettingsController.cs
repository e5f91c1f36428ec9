using System;
using StrikeCore;

public static class SettingsController
{
    // Song speed in percent.
    public static readonly IntGameSetting EncoreSetting = new IntGameSetting(SectionKey.Game, "song_speed", 100, 5, 1000);

    public static readonly BoolGameSetting particles = new BoolGameSetting(SectionKey.Game, "particles", true);

    public static readonly BoolGameSetting showFullPath = new BoolGameSetting(SectionKey.Game, "show_full_path", false);

    // The song list's first tab (an index into SongLibrary.TabNames).
    public static readonly IntGameSetting ʹʽʹʴʹʻʳʺʿˀʵ = new IntGameSetting(SectionKey.Game, "song_list_tab", 0, 0, 24);

    // Play a song folder's own video behind the highway.
    public static readonly BoolGameSetting musicVideoSongs = new BoolGameSetting(SectionKey.Game, "song_videos", true);

    // The looping background video for a song without one: -2 none, -1 random, else an index into GlobalVariables.videos.
    public static readonly IntGameSetting videoBackgroundPreset = new IntGameSetting(SectionKey.Game, "video_background_preset", -2, -2, 99);

    public static readonly IntGameSetting VolumeSetting = new IntGameSetting(SectionKey.Game, "master_volume", 100, 0, 100);

    // The menu preview's volume, reached by its fade-in.
    public static readonly IntGameSetting FadeInVolumeSetting = new IntGameSetting(SectionKey.Game, "preview_volume", 70, 0, 100);

    // The volume a player's stem drops to on a miss.
    public static readonly IntGameSetting PreviewVolumeSetting = new IntGameSetting(SectionKey.Game, "mute_volume", 15, 0, 100);

    public static readonly IntGameSetting[] StemVolumeSettings = Array.ConvertAll(BassAudioManager.StemFileNames, stem => new IntGameSetting(SectionKey.Game, "vol_" + stem, 100, 0, 100));

    public static readonly IntGameSetting SoundEffectVolume = new IntGameSetting(SectionKey.Game, "sfx_volume", 100, 0, 100);

    public static readonly IntGameSetting ExternalSoundVolume = new IntGameSetting(SectionKey.Game, "external_sound_volume", 100, 0, 100);

    // Stems mute on a miss.
    public static readonly BoolGameSetting IsFxEnabled = new BoolGameSetting(SectionKey.Game, "mute_on_miss", true);

    public static readonly BoolGameSetting PauseOnFocusLoss = new BoolGameSetting(SectionKey.Game, "pause_on_focus_loss", true);

    public static readonly BoolGameSetting ResumeOnFocus = new BoolGameSetting(SectionKey.Game, "resume_on_focus", true);

    // A BassAudioManager.OutputDevice.
    public static readonly IntGameSetting OutputDeviceSetting = new IntGameSetting(SectionKey.Game, "output_device", -1, -1, 8);

    // The output driver: 0 WASAPI, 1 DirectSound.
    public static readonly IntGameSetting LatencySetting = new IntGameSetting(SectionKey.Game, "audio_driver", 0, 0, 1);

    // 0 small, 1 medium, 2 large.
    public static readonly IntGameSetting BufferSizeSetting = new IntGameSetting(SectionKey.Game, "buffer_size", 1, 0, 2);

    // In milliseconds.
    public static readonly IntGameSetting AudioCalibration = new IntGameSetting(SectionKey.Game, "audio_calibration", 0, -1000, 1000);

    public static readonly IntGameSetting VideoCalibration = new IntGameSetting(SectionKey.Game, "video_calibration", 0, -1000, 1000);
}
