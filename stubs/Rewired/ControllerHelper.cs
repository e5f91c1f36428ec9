// Stand-in for Rewired's ReInput.controllers: the system keyboard.
namespace Rewired
{
    public sealed class ControllerHelper
    {
        public Keyboard Keyboard { get; } = new Keyboard();
    }

    public sealed class Keyboard
    {
        public bool enabled = true;
    }
}
