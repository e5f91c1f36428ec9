/*
 * Provides an archive page backed by a memory-mapped view. FromFile maps a whole file read-only
 * and owns that mapping. Create wraps a slice of a mapping the caller holds. CreateStream passes
 * the view to the audio engine as a float decode stream. Release disposes the view; Dispose frees
 * the stream and, only for pages that own their mapping, the view and the mapping too.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

public class MappedPage : ArchivePage
{
    public MemoryMappedViewStream View;

    private MemoryMappedFile ownFile;

    public static MappedPage Create(MemoryMappedFile file, long position, long length, bool readOnly)
    {
        MappedPage page = new MappedPage();
        // A zero-length slice gets no view, so CreateStream will set the handle to 0.
        page.View = length > 0 ? file.CreateViewStream(position, length, readOnly ? MemoryMappedFileAccess.Read : MemoryMappedFileAccess.ReadWrite) : null;
        return page;
    }

    public static MappedPage FromFile(string path)
    {
        try
        {
            // A capacity of 0 maps the file at its current size; an empty file makes this throw an
            // ArgumentException.
            MemoryMappedFile file = MemoryMappedFile.CreateFromFile(path, FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
            MappedPage page = Create(file, 0, new FileInfo(path).Length, true);
            page.ownFile = file;
            return page;
        }
        catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
        {
            // IO, argument and access errors return null instead of throwing.
            return null;
        }
    }

    public override void CreateStream()
    {
        Handle = View != null ? AudioEngine.StreamCreateFile(View, SampleFlags.Decode | SampleFlags.Float) : 0;
    }

    public override void Dispose()
    {
        // The stream is freed before the view it reads from is disposed.
        base.Dispose();
        // Views from Create over a caller's mapping are left alone here; only Release disposes
        // them.
        if (ownFile != null)
        {
            Release();
            ownFile.Dispose();
            ownFile = null;
        }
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
