using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GlobalVariables : MonoBehaviour
{
    public static GlobalVariables instance;

    public SongEntry trackMetaData;

    public List<CHPlayer> CHPlayerList = new List<CHPlayer>();

    public int playerCount;

    public bool isPracticeEnabled;

    public ChartSettings chartSettings = new ChartSettings();

    // The player whose controller drives the menus (and pauses a song).
    public CHPlayer menuPlayer;

    public StrikeCore.GameMode gameMode;

    // 2: two players face each other (the versus needle shows).
    public int playMode;

    public ScoreDisableReason scoreDisableReason;

    // The song speed comes from songSpeed rather than the setting.
    public bool spdBypassAutosync;

    public int songSpeed;

    public bool hasPausedSongAtEnd;

    public bool songLoadFailed;

    public bool songEnded;

    public bool restartRequested;

    public bool isReturningToMenu;

    public bool isMenuActive = true;

    public bool fpsCapped = true;

    // SpriteFont shows random digits.
    public bool randomize;

    // The song list's background images (file paths), picked by SettingsController.BackgroundIndex.
    public string[] backgroundPaths = new string[0];

    // The song's progress in percent.
    public static int progress;

    public int setlistIndex;

    public string PlayerId = "";

    // The server list asks this server (at ServerBrowser.DefaultPort when no port is given).
    public string serverListAddress = "127.0.0.1";

    public bool isOnline;

    public bool onlineGameActive;

    public bool allowLocalInput = true;

    // A spectator's own player, kept while it watches.
    public CHPlayer savedLocalPlayer;

    public PlayerProfile profileTemplate = new PlayerProfile();

    // PauseMenu's names: a setlist is played; the speed setting to restore after the song; practice was chosen from
    // the song list; a quickplay is going on.
    public bool ʼʶʺʿʲˁʳʵʲʵʶ;

    public int ʹʷʾʿʴˁʼʲʼʸʴ = 100;

    public bool ˁʺʻʸʹˀʽʵʴʶʳ;

    public bool ʶʼʳʻʲʶʺʻʺʼʽ;

    public void SetMenuState(bool inMenu)
    {
        isMenuActive = inMenu;
    }

    // Clears what one song set: why its score is off and whether it ended.
    public void ResetSession(bool keepPlayers)
    {
        scoreDisableReason = ScoreDisableReason.None;
        hasPausedSongAtEnd = songEnded = false;
        if (!keepPlayers)
        {
            spdBypassAutosync = false;
        }
    }

    // The menus run at a capped frame rate, a song at the player's.
    public void ApplyFPSCap(bool capped)
    {
        fpsCapped = capped;
    }

    public bool HasBotPlayers()
    {
        return CHPlayerList.Any(p => p.isPlaying && p.IsBot());
    }

    // Other names the game's files use for the song's settings, the player count, the current song and a setlist's
    // position.
    public ChartSettings songSession => chartSettings;

    public ChartSettings networkState => chartSettings;

    public ChartSettings ʸʲʹʴʲʷʴʳʹʶʿ => chartSettings;

    public int ʻʴʽʲʼʷˀˁʸʴʽ => playerCount;

    public StrikeCore.GameMode ʶʹʵʺʽʹʽʼʹʳˁ => gameMode;

    public SongEntry currentSong
    {
        get { return trackMetaData; }
        set { trackMetaData = value; }
    }

    public SongEntry ʺʹʽʺʴʴʿʽʸʳˁ
    {
        get { return trackMetaData; }
        set { trackMetaData = value; }
    }

    public int ʵʸʸʶʼʼʶʺʷʾʷ
    {
        get { return setlistIndex; }
        set { setlistIndex = value; }
    }

    public bool ʹʴʼʸʷˀʻʹʹʵˀ
    {
        get { return isReturningToMenu; }
        set { isReturningToMenu = value; }
    }

    public void LockFrameRate(bool capped) => ApplyFPSCap(capped);

    // PauseMenu's name for SetMenuState (on quitting to the main menu, before the quit is reported).
    public void ʽʵʴʲʺʵʽʿʾʼʻ(bool inMenu) => SetMenuState(inMenu);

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
        backgroundPaths = DataFiles("Backgrounds", "*.png|*.jpg|*.jpeg");
        videos = DataFiles("Videos", videoFilePattern);
    }

    private static string[] DataFiles(string folder, string pattern)
    {
        string path = Path.Combine(Application.persistentDataPath, folder);
        return Directory.Exists(path) ? FileUtility.GetFiles(path, pattern, SearchOption.TopDirectoryOnly).OrderBy(file => file, System.StringComparer.Ordinal).ToArray() : new string[0];
    }

    public static Texture2D LoadTexture(string path)
    {
        return LoadTexture(File.ReadAllBytes(path), true);
    }

    public static Sprite SpriteFromTexture(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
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

    // TexturePreview's names for the two background lists: the pictures and the videos.
    public string[] ʹʻʲʸʳʷʳʲʽʹʿ => backgroundPaths;

    public string[] ʷʹʽʼʷʶʲʲʼʻʻ => videos;

    // The skin's custom note sprites by name; null while none are loaded.
    public Dictionary<string, Sprite> notesSprite;
}
