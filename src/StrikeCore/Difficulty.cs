/*
 * Chart difficulties as signed bytes, from Easy (0) up to Expert (3).
 */
namespace StrikeCore
{
    public enum Difficulty : sbyte
    {
        Easy = 0,
        Medium = 1,
        Hard = 2,
        Expert = 3
    }
}
