// Stand-in for Rewired.Player: one input player with its controller maps and the button state the host or a test sets.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed class Player
    {
        public readonly int id;

        public bool isPlaying;

        private readonly HashSet<int> held = new HashSet<int>();

        private readonly HashSet<int> heldLastFrame = new HashSet<int>();

        private readonly HashSet<int> pressedThisFrame = new HashSet<int>();

        public Player(int id)
        {
            this.id = id;
        }

        // Set by the host or a test: the state of an action's button from the next frame on.
        public void SetButton(int actionId, bool pressed)
        {
            if (pressed)
            {
                held.Add(actionId);
            }
            else
            {
                held.Remove(actionId);
            }
        }

        public bool GetButton(int actionId)
        {
            return held.Contains(actionId);
        }

        // True on the frame the button turns on.
        public bool GetButtonDown(int actionId)
        {
            return pressedThisFrame.Contains(actionId);
        }

        public bool GetAnyButtonDown()
        {
            return pressedThisFrame.Count > 0;
        }

        // Called once a frame before Update: which buttons turned on since the last frame.
        internal void UpdateInput()
        {
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(held.Where(a => !heldLastFrame.Contains(a)));
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal void ClearInput()
        {
            held.Clear();
            heldLastFrame.Clear();
            pressedThisFrame.Clear();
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
