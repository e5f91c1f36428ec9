/*
 * Static registry of game-wide settings, each a typed setting object under the Game section with a
 * key, a default and, for integers, two bounds. Static fields initialize in textual order when the
 * class is initialized, so StemVolumeSettings is built from BassAudioManager.StemFileNames at that
 * moment. The fields are readonly references; values change through the setting objects, not by
 * reassigning fields.
 */
using System;
using StrikeCore;

public static class SettingsController
{
    /// <summary>
    /// Integer settings here take the default first and then the lower and upper bounds, e.g. 100
    /// within 5..1000.
    /// </summary>
    public static readonly IntGameSetting SongSpeedSetting = new IntGameSetting(SectionKey.Game, "song_speed", 100, 5, 1000);

    public static readonly BoolGameSetting particles = new BoolGameSetting(SectionKey.Game, "particles", true);

    public static readonly BoolGameSetting cameraShake = new BoolGameSetting(SectionKey.Game, "camera_shake", true);

    public static readonly BoolGameSetting showFullPath = new BoolGameSetting(SectionKey.Game, "show_full_path", false);

    public static readonly IntGameSetting songListTab = new IntGameSetting(SectionKey.Game, "song_list_tab", 0, 0, 24);

    public static readonly BoolGameSetting musicVideoSongs = new BoolGameSetting(SectionKey.Game, "song_videos", true);

    /// <summary>
    /// The default is the lowest allowed value, as with BackgroundIndex.
    /// </summary>
    public static readonly IntGameSetting videoBackgroundPreset = new IntGameSetting(SectionKey.Game, "video_background_preset", -2, -2, 99);

    /// <summary>
    /// The master, preview and mute volumes, and each stem volume below, share the 0..100 range.
    /// </summary>
    public static readonly IntGameSetting VolumeSetting = new IntGameSetting(SectionKey.Game, "master_volume", 100, 0, 100);

    public static readonly IntGameSetting PreviewVolumeSetting = new IntGameSetting(SectionKey.Game, "preview_volume", 70, 0, 100);

    public static readonly IntGameSetting MuteVolumeSetting = new IntGameSetting(SectionKey.Game, "mute_volume", 15, 0, 100);

    /// <summary>
    /// Builds one setting per stem name, keyed "vol_" plus that name, so index i of this array
    /// pairs with StemFileNames[i]. Adding a stem name adds a setting only on the next start, when
    /// the class is initialized again.
    /// </summary>
    public static readonly IntGameSetting[] StemVolumeSettings = Array.ConvertAll(BassAudioManager.StemFileNames, stem => new IntGameSetting(SectionKey.Game, "vol_" + stem, 100, 0, 100));

    public static readonly IntGameSetting SoundEffectVolume = new IntGameSetting(SectionKey.Game, "sfx_volume", 100, 0, 100);

    public static readonly IntGameSetting ExternalSoundVolume = new IntGameSetting(SectionKey.Game, "external_sound_volume", 100, 0, 100);

    public static readonly BoolGameSetting MuteOnMiss = new BoolGameSetting(SectionKey.Game, "mute_on_miss", true);

    public static readonly BoolGameSetting PauseOnFocusLoss = new BoolGameSetting(SectionKey.Game, "pause_on_focus_loss", true);

    public static readonly BoolGameSetting ResumeOnFocus = new BoolGameSetting(SectionKey.Game, "resume_on_focus", true);

    /// <summary>
    /// Allows -1 below the other device values, as the default.
    /// </summary>
    public static readonly IntGameSetting OutputDeviceSetting = new IntGameSetting(SectionKey.Game, "output_device", -1, -1, 8);

    public static readonly IntGameSetting AudioDriverSetting = new IntGameSetting(SectionKey.Game, "audio_driver", 0, 0, 1);

    public static readonly IntGameSetting BufferSizeSetting = new IntGameSetting(SectionKey.Game, "buffer_size", 1, 0, 2);

    /// <summary>
    /// Both calibrations share the same symmetric range of -1000 to 1000, with 0 as the default.
    /// </summary>
    public static readonly IntGameSetting AudioCalibration = new IntGameSetting(SectionKey.Game, "audio_calibration", 0, -1000, 1000);

    public static readonly IntGameSetting VideoCalibration = new IntGameSetting(SectionKey.Game, "video_calibration", 0, -1000, 1000);

    /// <summary>
    /// The default of 2000 sits within 0..10000.
    /// </summary>
    public static readonly IntGameSetting PracticeLeadIn = new IntGameSetting(SectionKey.Game, "practice_lead_in", 2000, 0, 10000);

    public static readonly BoolGameSetting ApplyPracticeModifiers = new BoolGameSetting(SectionKey.Game, "practice_modifiers", false);

    /// <summary>
    /// The range is centred on the default of 0, from -5 to 5.
    /// </summary>
    public static readonly IntGameSetting HighwayPosition = new IntGameSetting(SectionKey.Game, "highway_position", 0, -5, 5);

    /// <summary>
    /// Unlike the other fields, this setting takes no section, key or default here.
    /// </summary>
    public static readonly HudLayoutSetting HudLayout = new HudLayoutSetting();

    public static readonly BoolGameSetting SongBackgrounds = new BoolGameSetting(SectionKey.Game, "song_backgrounds", true);

    public static readonly IntGameSetting BackgroundIndex = new IntGameSetting(SectionKey.Game, "background_index", -2, -2, 99);

    public static readonly IntGameSetting MenuBackground = new IntGameSetting(SectionKey.Game, "menu_background", 0, 0, 14);

    public static readonly BoolGameSetting WhammyPitchShift = new BoolGameSetting(SectionKey.Game, "whammy_pitch_shift", true);

    public static readonly BoolGameSetting ShowHudForBots = new BoolGameSetting(SectionKey.Game, "show_hud_for_bots", true);

    public static readonly BoolGameSetting OnlyShowLocalPlayer = new BoolGameSetting(SectionKey.Game, "only_show_local_player", false);

    public static readonly BoolGameSetting OnlineLocalFirst = new BoolGameSetting(SectionKey.Game, "online_local_first", true);

    public static readonly BoolGameSetting allowRemoteProfiles = new BoolGameSetting(SectionKey.Game, "allow_remote_profiles", true);

    /// <summary>
    /// Starts as an empty array, so no custom addresses exist until some are set.
    /// </summary>
    public static readonly ArrayGameSetting<string> customServerAddresses = new ArrayGameSetting<string>(SectionKey.Game, "custom_server_addresses", new string[0]);

    public static readonly BoolGameSetting inGameMenu = new BoolGameSetting(SectionKey.Game, "in_game_menu", false);

    public static readonly BoolGameSetting countdownMeasures = new BoolGameSetting(SectionKey.Game, "countdown_measures", false);

    /// <summary>
    /// Note scale and sustain width share a 50..200 range with a default of 100.
    /// </summary>
    public static readonly IntGameSetting noteScale = new IntGameSetting(SectionKey.Game, "note_scale", 100, 50, 200);

    public static readonly IntGameSetting sustainSettingsValue = new IntGameSetting(SectionKey.Game, "sustain_width", 100, 50, 200);

    public static readonly BoolGameSetting noteFlames = new BoolGameSetting(SectionKey.Game, "note_flames", true);

    public static readonly BoolGameSetting VisibleJudgementWindow = new BoolGameSetting(SectionKey.Game, "visible_hit_window", false);

    /// <summary>
    /// Stores the profile name as text, defaulting to "default".
    /// </summary>
    public static readonly StringGameSetting colorProfile = new StringGameSetting(SectionKey.Game, "color_profile", "default");

    public static readonly BoolGameSetting comboSpColor = new BoolGameSetting(SectionKey.Game, "combo_sp_color", true);
}
