/*
 * Holds one parsed INI section, with its name and string key/value pairs.
 */
using System.Collections.Generic;

public class IniSection
{
    private string _sectionName;

    public string SectionName { set => _sectionName = value; }

    public Dictionary<string, string> Keys { get; set; }
}
