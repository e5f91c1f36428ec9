/*
 * A boolean setting. ReadIni loads the value, or the default when the key is absent, and records
 * it as saved; for a missing key it also writes the default back. WriteIni saves the value and
 * records it. IsDirty is true when the value differs from the last one read or written. The
 * setting converts implicitly to bool.
 */
namespace StrikeCore
{
    public class BoolGameSetting : GameSetting
    {
        readonly bool defaultValue;
        bool value;
        bool lastSaved;

        public BoolGameSetting(SectionKey? section, string id, bool defaultValue) : base(section, id)
        {
            this.defaultValue = defaultValue;
            value = defaultValue;
            lastSaved = defaultValue;
        }

        public bool GetBoolValue => value;

        public override bool IsDirty => value != lastSaved;

        public static implicit operator bool(BoolGameSetting setting)
        {
            return setting.value;
        }

        public override void Reset()
        {
            // Reset leaves lastSaved alone, so IsDirty then shows whether the default differs from
            // the stored value.
            value = defaultValue;
        }

        public override void WriteIni(INIParser parser, string section)
        {
            parser.WriteValue(section, id, value);
            lastSaved = value;
        }

        public override bool ReadIni(INIParser parser, string section)
        {
            value = parser.ReadValue(section, id, defaultValue);
            lastSaved = value;
            // The check comes after the read, so an absent key has already yielded the default.
            if (!parser.IsKeyExists(section, id))
            {
                parser.WriteValue(section, id, defaultValue);
            }
            return true;
        }
    }
}
