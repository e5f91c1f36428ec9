using System.IO.MemoryMappedFiles;

public class MappedPage : ArchivePage
{
    public MemoryMappedViewStream View;

    public static MappedPage Create(MemoryMappedFile file, long position, long length, bool readOnly)
    {
        MappedPage page = new MappedPage();
        page.View = file.CreateViewStream(position, length, readOnly ? MemoryMappedFileAccess.Read : MemoryMappedFileAccess.ReadWrite);
        return page;
    }

    public override void Release()
    {
        if (View != null)
        {
            View.Dispose();
            View = null;
        }
    }
}
