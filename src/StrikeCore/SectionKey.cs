/*
 * Settings section names; each is lowercased into an INI section, so Game becomes game.
 */
namespace StrikeCore
{
    public enum SectionKey
    {
        Game
    }
}
