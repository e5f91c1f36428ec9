/*
 * Reads INI text into a dictionary that maps each section name to an IniSection holding that
 * section's keys as plain strings. The public TryLoad prefers the file at FilePath and falls back
 * to a Unity TextAsset named by ResourceName. The string overload feeds the resource text through
 * a MemoryStream, so both routes end in the stream overload, which does the parsing.
 */
using System.Collections.Generic;
using System.IO;
using IniParser;
using IniParser.Model;
using UnityEngine;

public class IniFile : IIniSource {

    private string _srcFilePath;

    private string _resName;

    /// <summary>
    /// Disposing the StreamReader also closes the stream passed in. Dictionary.Add throws if the
    /// parsed data holds a repeated section name or key.
    /// </summary>
    private bool TryLoad(Stream mapDefSrcStream, out IDictionary<string, IniSection> mapDefinitions) {
        using (var skinSrcStream = new StreamReader(mapDefSrcStream)) {
            // parse ini data
            var parser = new FileIniDataParser();
            var skinDat = parser.ReadData(skinSrcStream);
            var noErrors = true;

            var defs = new Dictionary<string, IniSection>();
            foreach (var section in skinDat.Sections) {
                var skinElemDefKeys = section.Keys;

                // unpack KeyData class objects to string,string pairs
                var skinElemModMap = new Dictionary<string, string>();
                foreach (var elemKey in skinElemDefKeys)
                    skinElemModMap.Add(elemKey.KeyName, elemKey.Value);

                defs.Add(section.SectionName, new IniSection {
                    SectionName = section.SectionName,
                    Keys = skinElemModMap
                });
            }

            mapDefinitions = defs;

            return noErrors;
        }
    }

    public bool TryLoad(out IDictionary<string, IniSection> mapDefinitions) {
        // read from the file if it exists
        if (File.Exists(FilePath)) {
            using (var streamToUse = File.OpenRead(FilePath)) {
                return TryLoad(streamToUse, out mapDefinitions);
            }
        }

        // if it does not, load from resource file
        var defTextMapAsset = Resources.Load<TextAsset>(ResourceName);
        return TryLoad(defTextMapAsset.text, out mapDefinitions);
    }

    public string ResourceName => _resName;

    public string FilePath => _srcFilePath;

    /// <summary>
    /// The first argument becomes FilePath and the second becomes ResourceName.
    /// </summary>
    public IniFile(string newResPath, string newResName) {
        _resName = newResName;
        _srcFilePath = newResPath;
    }

    private bool TryLoad(string rawDefinition, out IDictionary<string, IniSection> mapDefinitions) {
        using (var ms = new MemoryStream()) {
            using (var sw = new StreamWriter(ms)) {
                sw.Write(rawDefinition);
                // Flush moves the writer's buffered text into the MemoryStream, and the rewind
                // makes the parser start reading at the beginning rather than at the end.
                sw.Flush();
                ms.Position = 0;

                return TryLoad(ms, out mapDefinitions);
            }
        }
    }
}
