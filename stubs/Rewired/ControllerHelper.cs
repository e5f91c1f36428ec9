// Stand-in for Rewired's ReInput.controllers: the system keyboard and the custom controllers.
using System.Collections.Generic;

namespace Rewired
{
    public sealed class ControllerHelper
    {
        public Keyboard Keyboard { get; } = new Keyboard();

        // Set by the host (the Rewired Input Manager's data): for each kind of custom controller, the action each of its
        // axes feeds.
        public readonly Dictionary<int, Dictionary<string, int>> customControllerMaps = new Dictionary<int, Dictionary<string, int>>();

        public CustomController CreateCustomController(int customControllerId)
        {
            customControllerMaps.TryGetValue(customControllerId, out Dictionary<string, int> map);
            return new CustomController(map ?? new Dictionary<string, int>());
        }
    }

    public sealed class Keyboard
    {
        public bool enabled = true;
    }
}
