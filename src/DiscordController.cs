/*
 * Keeps one rich-presence client for this scene object. Awake creates and initializes the client
 * and sets the static Instance. The UpdatePresence overloads fill the shared presence object and
 * send it. OnDestroy disposes the client. Sending is skipped whenever the client reports it is not
 * initialized.
 */
using DiscordRPC;
using UnityEngine;

public class DiscordController : MonoBehaviour
{
    public const string ApplicationId = "0";

    public static DiscordController Instance;

    public RichPresence presence = new RichPresence();

    private DiscordRpcClient client;

    private void Awake()
    {
        Instance = this;
        client = new DiscordRpcClient(ApplicationId);
        client.Initialize();
    }

    public void UpdatePresence(bool practice, bool multiplayer, SongEntry song, CHPlayer player)
    {
        // Details becomes "artist - song", built from the tag-stripped names.
        presence.Details = song.Artist_StrippedTags + " - " + song.Name_StrippedTags;
        // Practice is checked before multiplayer, so a practice run in a multiplayer session still
        // reads as practicing.
        presence.State = (practice ? "Practicing " : multiplayer ? "Playing with others, " : "Playing ") + player.playerProfile.instrument + " " + player.playerProfile.difficulty;
        Send();
    }

    public void UpdatePresence()
    {
        presence.Details = CHNetManager.instance.IsConnected ? "Online" : "In the menus";
        // Clearing State drops the instrument and difficulty line left over from a song.
        presence.State = null;
        Send();
    }

    private void Send()
    {
        if (client.IsInitialized)
        {
            client.SetPresence(presence);
        }
    }

    private void OnDestroy()
    {
        client.Dispose();
    }
}
