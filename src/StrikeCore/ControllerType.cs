/*
 * Controller kinds; FIVE is another name for GHL (3).
 */
namespace StrikeCore
{
    public enum ControllerType
    {
        Guitar = 0,
        Drums = 1,
        ProDrums = 2,
        GHL = 3,

        FIVE = GHL
    }
}
