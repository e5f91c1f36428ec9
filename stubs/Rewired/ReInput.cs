// Stand-in for Rewired.ReInput (the Rewired input library's entry point): players and controllers.
namespace Rewired
{
    public static class ReInput
    {
        // The stand-in's input system is set up from the start.
        public static bool isReady
        {
            get { return true; }
        }

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static PlayerHelper players { get; } = new PlayerHelper();
    }
}
