public abstract class ArchivePage
{
    // The page's decode stream once CreateStream made it; 0 when there is none.
    public int Handle;

    // The stem slot (BassAudioManager.StemFileNames) the page's audio plays in.
    public int StemIndex;

    public abstract void Release();

    public abstract void CreateStream();

    // Frees the page's stream; the page data stays for the next load.
    public virtual void Dispose()
    {
        AudioEngine.StreamFree(Handle);
        Handle = 0;
    }
}
