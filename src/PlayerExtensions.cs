/// <summary>
/// Extension method reporting whether a CHPlayer's profile is marked as a bot.
/// </summary>
public static class PlayerExtensions
{
    public static bool IsBot(this CHPlayer player)
    {
        return player.playerProfile.isBot;
    }
}
