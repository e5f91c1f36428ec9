/// <summary>
/// Holds an audio stream handle and a stem index; Dispose frees the stream and then zeroes the
/// handle.
/// </summary>
public abstract class ArchivePage
{
    public int Handle;

    public int StemIndex;

    public abstract void Release();

    public abstract void CreateStream();

    public virtual void Dispose()
    {
        AudioEngine.StreamFree(Handle);
        Handle = 0;
    }
}
