// Stand-in for Rewired.Player: one input player with its controller maps.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed class Player
    {
        public readonly int id;

        public bool isPlaying;

        public Player(int id)
        {
            this.id = id;
        }

        public PlayerControllers controllers { get; } = new PlayerControllers();

        public sealed class PlayerControllers
        {
            public MapHelper maps { get; } = new MapHelper();
        }

        public sealed class MapHelper
        {
            public readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>();

            public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
            {
                return buttonMaps.FirstOrDefault(m => m.controllerType == controllerType && m.actionId == actionId && (m.enabled || !skipDisabledMaps));
            }
        }
    }

    // A button of a controller bound to an action.
    public sealed class ActionElementMap
    {
        public ControllerType controllerType;

        public int actionId;

        public bool enabled = true;
    }

    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }
}
