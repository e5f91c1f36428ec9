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
            Hash = SongSyncSender.CurrentSongHash,
            SongCount = SongLibrary.SongCount
        };
        OnlineLobby.Instance.Send(startInfo, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendNextSongChunk()
    {
        if (this.sentCount < SongLibrary.SongCount)
        {
            int count = (SongLibrary.SongCount - this.sentCount > 50) ? 50 : (SongLibrary.SongCount - this.sentCount);
            this.songChunk.Count = (byte)count;
            this.songChunk.Checksums = SongLibrary.GetChecksums(this.sentCount, count);
            this.sentCount += count;
            SongChunk value = this.songChunk;
            OnlineLobby.Instance.Send(value, DeliveryMode.ReliableOrdered, 1);
        }
        if (this.sentCount == SongLibrary.SongCount)
        {
            this.isSyncing = false;
        }
    }

    public void Tick()
    {
        if (!this.isSyncing)
        {
            return;
        }
        this.SendNextSongChunk();
    }

    public void Load()
    {
        this.sentCount = 0;
        this.BeginSync();
    }

    public void BeginSync()
    {
        this.isSyncing = true;
        CHNetChatBox.AddMessage("beginsongsync", "8EDC4F", true);
    }

    public void RefreshOnlineAvailability()
    {
        this.context.Read<SongBrowseState>(this.browseState);
        int read = 0;
        this.browseState.ResetReader();
        for (int i = this.availabilityIndex; i < SongLibrary.SongCount; i++)
        {
            SongLibrary.SongsByChecksum[i].isAvailableOnline = this.browseState.ReadNextFlag();
            read++;
            if (read == this.browseState.Count)
            {
                break;
            }
        }
        this.availabilityIndex += read;
        SongListProgress = this.availabilityIndex;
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
        this.availabilityIndex = 0;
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
