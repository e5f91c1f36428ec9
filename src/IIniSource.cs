/*
 * Source that tries to load INI sections by name and reports the resource name and file path it
 * uses.
 */
using System.Collections.Generic;

public interface IIniSource
{
    bool TryLoad(out IDictionary<string, IniSection> mapDefinitions);

    string ResourceName { get; }

    string FilePath { get; }
}
