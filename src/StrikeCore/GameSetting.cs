/*
 * Base class for settings. It stores the INI key id and, when a section is given, registers itself
 * with Settings from the constructor. Subclasses supply dirty tracking, reset, and INI reading and
 * writing.
 */
namespace StrikeCore
{
    public abstract class GameSetting : IGameSetting
    {
        protected readonly string id;

        protected GameSetting(SectionKey? section, string id)
        {
            this.id = id;
            // Registration runs before the subclass constructor body, so the setting is registered
            // before its value fields are set; a null section skips registration.
            if (section.HasValue)
            {
                Settings.RegisterSetting(section.Value, this);
            }
        }

        public abstract bool IsDirty { get; }

        public abstract void Reset();
        public abstract void WriteIni(INIParser parser, string section);
        public abstract bool ReadIni(INIParser parser, string section);
    }
}
