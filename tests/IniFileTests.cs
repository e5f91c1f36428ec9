/*
 * Checks that IniFile parses a file into sections of trimmed key/value pairs in file order, and
 * that when the given path is missing it reads a named text resource from a Resources folder
 * beside the test binaries instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class IniFileTests
{
    [Fact]
    public void IniFileReadsTheFileIntoSections()
    {
        string path = System.IO.Path.GetTempFileName();
        // Spaces around '=' and the blank line between sections must not change the parsed keys or
        // values.
        File.WriteAllText(path, "[notes]\ncolor = green\nsize=2\n\n[frets]\nstyle = round\n");

        Assert.True(new IniFile(path, "unused").TryLoad(out IDictionary<string, IniSection> sections));

        // Assert.Equal compares the sequences in order, so the sections must come back in the
        // order they appear in the file.
        Assert.Equal(new[] { "notes", "frets" }, sections.Keys);
        Assert.Equal("green", sections["notes"].Keys["color"]);
        Assert.Equal("2", sections["notes"].Keys["size"]);
        Assert.Equal("round", sections["frets"].Keys["style"]);
        File.Delete(path);
    }

    [Fact]
    public void IniFileFallsBackToTheResourceWhenTheFileIsMissing()
    {
        string resources = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        Directory.CreateDirectory(resources);
        // The name later passed to IniFile has no .txt extension, while the file written here
        // does.
        File.WriteAllText(System.IO.Path.Combine(resources, "defaultskin.txt"), "[highway]\nlength = 10\n");

        Assert.True(new IniFile("/nonexistent/skin.ini", "defaultskin").TryLoad(out IDictionary<string, IniSection> sections));

        Assert.Equal("10", sections["highway"].Keys["length"]);
    }
}
