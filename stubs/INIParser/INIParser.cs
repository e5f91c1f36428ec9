// Stand-in for INIParser, the single-file Unity asset that reads and writes .ini files; ini-parser-netstandard does the parsing.
using System.Globalization;
using System.IO;
using System.Linq;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;

public class INIParser
{
    static readonly IniParserConfiguration configuration = new IniParserConfiguration
    {
        CaseInsensitive = true,
        AllowDuplicateKeys = true,
        OverrideDuplicateKeys = true,
        AllowDuplicateSections = true
    };

    string path;
    IniData data;
    bool modified;

    // Lines that are neither a section, a key nor a comment are skipped, as the asset does, instead of failing the file.
    public void Open(string path)
    {
        this.path = path;
        modified = false;
        string text = File.Exists(path) ? string.Join("\n", File.ReadLines(path).Where(IsIniLine)) : "";
        data = new IniDataParser(configuration).Parse(text);
    }

    public int ReadValue(string section, string key, int defaultValue)
    {
        return int.TryParse(Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
    }

    public bool ReadValue(string section, string key, bool defaultValue)
    {
        string text = Read(section, key);
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
        {
            return number != 0;
        }
        return bool.TryParse(text, out bool value) ? value : defaultValue;
    }

    public double ReadValue(string section, string key, double defaultValue)
    {
        return double.TryParse(Read(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
    }

    public string ReadValue(string section, string key, string defaultValue)
    {
        return Read(section, key) ?? defaultValue;
    }

    public void WriteValue(string section, string key, double value)
    {
        // A float promoted to double keeps its short form ("0.1", not "0.10000000149011612").
        Write(section, key, (float)value == value ? ((float)value).ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture));
    }

    public void WriteValue(string section, string key, bool value)
    {
        Write(section, key, value ? "1" : "0");
    }

    public void WriteValue(string section, string key, string value)
    {
        Write(section, key, value);
    }

    public bool IsKeyExists(string section, string key)
    {
        return data.Sections.ContainsSection(section) && data[section].ContainsKey(key);
    }

    public void Close()
    {
        if (modified)
        {
            File.WriteAllText(path, data.ToString());
        }
        data = null;
        modified = false;
    }

    static bool IsIniLine(string line)
    {
        string text = line.Trim();
        return text.IndexOf('=') > 0 || text.StartsWith(";") || text.StartsWith("[") && text.EndsWith("]");
    }

    string Read(string section, string key)
    {
        return IsKeyExists(section, key) ? data[section][key] : null;
    }

    void Write(string section, string key, string value)
    {
        data[section][key] = value;
        modified = true;
    }
}
