public static class PlayerExtensions
{
    public static bool IsBot(this CHPlayer player)
    {
        return (bool)player.playerProfile.isBot;
    }
}
