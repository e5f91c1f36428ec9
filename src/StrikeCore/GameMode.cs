/*
 * Game modes as bytes; TEAM_VERSUS shares Versus's value of 1.
 */
namespace StrikeCore
{
    public enum GameMode : byte
    {
        Quickplay = 0,
        Versus = 1,
        DrumTrainer = 2,
        TEAM_VERSUS = Versus
    }
}
