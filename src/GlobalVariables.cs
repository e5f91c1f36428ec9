using System.Collections.Generic;
using UnityEngine;

public class GlobalVariables : MonoBehaviour
{
    public static GlobalVariables instance;

    public SongEntry trackMetaData;

    public List<CHPlayer> CHPlayerList = new List<CHPlayer>();

    public int playerCount;

    public bool isPracticeEnabled;

    public ChartSettings chartSettings = new ChartSettings();

    // Other names the game's files use for the current song.
    public SongEntry CurrentSong => trackMetaData;

    public SongEntry songSettings => trackMetaData;

    public SongEntry songChecksumData => trackMetaData;

    public SongEntry selectedSong => trackMetaData;

    // The instrument the song list's score tabs show: the first local player's.
    public StrikeCore.Instrument ʺʻʶʲʿˀʿʳʸʳʾ()
    {
        CHPlayer player = CHPlayerList.Find(p => p.isPlaying && !p.IsRemote);
        return player != null ? player.playerProfile.instrument : StrikeCore.Instrument.Guitar;
    }

    private void Awake()
    {
        instance = this;
    }

    public static Texture2D LoadTexture(byte[] data, bool markNonReadable)
    {
        Texture2D texture = new Texture2D(2, 2);
        ImageConversion.LoadImage(texture, data, markNonReadable);
        return texture;
    }

    // The song.ini settings under MusicVideo's name (timeOffset is their video_start_time).
    public ChartSettings checkpontmanager => chartSettings;

    // The files a song's video may be, as FileUtility.GetFiles takes them.
    public string videoFilePattern = "*.mp4|*.m4v|*.mov|*.webm|*.avi|*.ogv";

    // The preset background videos (file paths), picked by SettingsController.videoBackgroundPreset.
    public string[] videos = new string[0];

    // The skin's custom note sprites by name; null while none are loaded.
    public Dictionary<string, Sprite> notesSprite;
}
