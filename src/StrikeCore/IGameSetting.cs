/*
 * Contract shared by settings: a dirty check, a reset, and INI writing and reading.
 */
namespace StrikeCore
{
    public interface IGameSetting
    {
        bool IsDirty { get; }

        void Reset();
        void WriteIni(INIParser parser, string section);
        bool ReadIni(INIParser parser, string section);
    }
}
