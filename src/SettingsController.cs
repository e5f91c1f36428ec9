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
}
