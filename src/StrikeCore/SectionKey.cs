namespace StrikeCore
{
    // The INI section is the member's name in lower case.
    public enum SectionKey
    {
        Game
    }
}
