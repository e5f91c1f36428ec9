/*
 * Scene-level singleton holding shared game and session state: players, chart settings, mode and
 * online flags, and the lists of background and video files. Awake publishes the instance and
 * scans the Backgrounds and Videos data folders. The static helpers load image bytes into textures
 * and sprites.
 */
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

    public CHPlayer menuPlayer;

    public StrikeCore.GameMode gameMode;

    public int playMode;

    public ScoreDisableReason scoreDisableReason;

    public bool spdBypassAutosync;

    public int songSpeed;

    public bool hasPausedSongAtEnd;

    public bool songLoadFailed;

    public bool songEnded;

    public bool restartRequested;

    public bool isReturningToMenu;

    public bool isMenuActive = true;

    public bool fpsCapped = true;

    public bool randomize;

    public string[] backgroundPaths = new string[0];

    public static int progress;

    public int setlistIndex;

    public string PlayerId = "";

    public string serverListAddress = "127.0.0.1";

    public bool isOnline;

    public bool onlineGameActive;

    public bool allowLocalInput = true;

    public CHPlayer savedLocalPlayer;

    public PlayerProfile profileTemplate = new PlayerProfile();

    public bool isSetlistActive;

    public int savedSongSpeed = 100;

    public bool returnWithoutPractice;

    public bool ʶʼʳʻʲʶʺʻʺʼʽ;

    public void SetMenuState(bool inMenu)
    {
        isMenuActive = inMenu;
    }

    /// <summary>
    /// Clears the score-disable reason and the end-of-song flags; spdBypassAutosync is cleared only
    /// when players are not kept.
    /// </summary>
    public void ResetSession(bool keepPlayers)
    {
        scoreDisableReason = ScoreDisableReason.None;
        hasPausedSongAtEnd = songEnded = false;
        if (!keepPlayers)
        {
            spdBypassAutosync = false;
        }
    }

    public void ApplyFPSCap(bool capped)
    {
        fpsCapped = capped;
    }

    public bool HasBotPlayers()
    {
        return CHPlayerList.Any(p => p.isPlaying && p.IsBot());
    }

    /// <summary>
    /// Takes the first playing, non-remote player in list order and falls back to Guitar when no
    /// such player exists.
    /// </summary>
    public StrikeCore.Instrument GetLocalInstrument()
    {
        CHPlayer player = CHPlayerList.Find(p => p.isPlaying && !p.IsRemote);
        return player != null ? player.playerProfile.instrument : StrikeCore.Instrument.Guitar;
    }

    private void Awake()
    {
        instance = this;
        backgroundPaths = DataFiles("Backgrounds", "*.png|*.jpg|*.jpeg");
        // videoFilePattern is declared further down, but field initializers run at construction,
        // so it already has a value here.
        videos = DataFiles("Videos", videoFilePattern);
    }

    /// <summary>
    /// Returns the folder's matching files sorted ordinally, or an empty array when the folder does
    /// not exist.
    /// </summary>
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
        // The sprite covers the whole texture, with its pivot at the center.
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static Texture2D LoadTexture(byte[] data, bool markNonReadable)
    {
        // LoadImage replaces the 2x2 contents and resizes the texture to the image's size. With
        // markNonReadable true, the CPU-side pixel copy is released after upload.
        Texture2D texture = new Texture2D(2, 2);
        ImageConversion.LoadImage(texture, data, markNonReadable);
        return texture;
    }

    public string videoFilePattern = "*.mp4|*.m4v|*.mov|*.webm|*.avi|*.ogv";

    public string[] videos = new string[0];

    public Dictionary<string, Sprite> notesSprite;
}
