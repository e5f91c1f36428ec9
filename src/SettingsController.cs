using StrikeCore;

public static class SettingsController
{
    // Song speed in percent.
    public static readonly IntGameSetting EncoreSetting = new IntGameSetting(SectionKey.Game, "song_speed", 100, 5, 1000);

    public static readonly BoolGameSetting particles = new BoolGameSetting(SectionKey.Game, "particles", true);
}
