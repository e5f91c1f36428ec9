/*
 * Streams the local song library's checksums to the lobby and records which songs are reported as
 * available online. SendSongStart announces the current hash and song count. Load or BeginSync
 * then turns on syncing, and each Tick sends the next chunk of up to 50 checksums until all are
 * sent. RefreshOnlineAvailability reads availability flags in batches, continuing where the last
 * batch stopped, and recounts the available songs into static fields.
 */
using System;

public class SongSyncSender
{
    public SongSyncSender(ClientContext context)
    {
        this.context = context;
    }

    public void SendSongStart()
    {
        SongStartInfo startInfo = new SongStartInfo
        {
            Hash = CurrentSongHash,
            SongCount = SongLibrary.SongCount
        };
        OnlineLobby.Instance.Send(startInfo, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendNextSongChunk()
    {
        if (sentCount < SongLibrary.SongCount)
        {
            // Chunks are capped at 50: with 120 songs, three ticks send 50, 50 and then 20, and
            // sentCount reaches 120.
            int count = (SongLibrary.SongCount - sentCount > 50) ? 50 : (SongLibrary.SongCount - sentCount);
            songChunk.Count = (byte)count;
            songChunk.Checksums = SongLibrary.GetChecksums(sentCount, count);
            sentCount += count;
            OnlineLobby.Instance.Send(songChunk, DeliveryMode.ReliableOrdered, 1);
        }
        // This is checked after sending, so syncing stops on the tick that sends the last chunk;
        // with zero songs it stops on the first tick.
        if (sentCount == SongLibrary.SongCount)
        {
            isSyncing = false;
        }
    }

    public void Tick()
    {
        if (!isSyncing)
        {
            return;
        }
        SendNextSongChunk();
    }

    public void Load()
    {
        // Load restarts from the first checksum, while BeginSync alone continues from sentCount.
        sentCount = 0;
        BeginSync();
    }

    public void BeginSync()
    {
        isSyncing = true;
        CHNetChatBox.AddMessage("beginsongsync", "8EDC4F", true);
    }

    public void RefreshOnlineAvailability()
    {
        context.Read(browseState);
        int read = 0;
        browseState.ResetReader();
        // Flags are consumed in order from availabilityIndex and stop after browseState.Count of
        // them or at the end of the library; for example, index 100 with Count 40 updates songs
        // 100 to 139.
        for (int i = availabilityIndex; i < SongLibrary.SongCount; i++)
        {
            SongLibrary.SongsByChecksum[i].isAvailableOnline = browseState.ReadNextFlag();
            read++;
            if (read == browseState.Count)
            {
                break;
            }
        }
        availabilityIndex += read;
        SongListProgress = availabilityIndex;
        // The online count is recomputed over the whole library, not just this batch.
        OnlineSongCount = 0;
        foreach (SongEntry songEntry in SongLibrary.SongsByChecksum)
        {
            if (songEntry.isAvailableOnline)
            {
                OnlineSongCount++;
            }
        }
    }

    public void ResetSongList()
    {
        availabilityIndex = 0;
        // Clears every song's online flag so the next batches rebuild availability from the start.
        SongLibrary.SetAllAvailableOnline(false);
    }

    public static SongHash CurrentSongHash;

    private int sentCount;

    private int availabilityIndex;

    private bool isSyncing;

    public static int OnlineSongCount;

    public static int SongListProgress;

    private ClientContext context;

    private SongBrowseState browseState = new SongBrowseState();

    private SongChunk songChunk = new SongChunk();
}
