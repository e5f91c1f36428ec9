public abstract class ArchivePage
{
    public abstract void Release();
}
