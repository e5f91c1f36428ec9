/*
 * A string setting saved to an INI file that tracks whether it has changed since it was last read
 * or written. lastSaved holds that value and IsDirty compares against it, so Reset marks the
 * setting dirty only when the default differs from the saved value.
 */
using System.Text.RegularExpressions;
using StrikeCore;

public class StringGameSetting : GameSetting
{
    /// <summary>
    /// Matches anything between angle brackets, so "&lt;b&gt;Hi&lt;/b&gt;" becomes "Hi".
    /// </summary>
    private static readonly Regex Tags = new Regex("<[^>]*>");

    private readonly string defaultValue;

    private string lastSaved;

    public StringGameSetting(SectionKey? section, string id, string defaultValue) : base(section, id)
    {
        this.defaultValue = CurrentValue = lastSaved = defaultValue;
    }

    public string CurrentValue { get; set; }

    public string CurrentValueNoTags => Tags.Replace(CurrentValue, "");

    public static explicit operator string(StringGameSetting setting)
    {
        return setting.CurrentValue;
    }

    public override bool IsDirty => CurrentValue != lastSaved;

    public override void Reset()
    {
        CurrentValue = defaultValue;
    }

    public override void WriteIni(INIParser parser, string section)
    {
        parser.WriteValue(section, id, CurrentValue);
        lastSaved = CurrentValue;
    }

    public override bool ReadIni(INIParser parser, string section)
    {
        CurrentValue = lastSaved = parser.ReadValue(section, id, defaultValue);
        return true;
    }
}
