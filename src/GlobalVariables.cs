using System.Collections.Generic;
using UnityEngine;

public class GlobalVariables : MonoBehaviour
{
    public static GlobalVariables instance;

    public SongEntry trackMetaData;

    public List<CHPlayer> CHPlayerList = new List<CHPlayer>();

    public int playerCount;

    public bool isPracticeEnabled;

    // Other names the game's files use for the current song.
    public SongEntry CurrentSong => trackMetaData;

    public SongEntry songSettings => trackMetaData;

    public SongEntry songChecksumData => trackMetaData;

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
}
