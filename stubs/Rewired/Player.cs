// Stand-in for Rewired.Player: one input player with its controller maps and the button and axis state the host or a test
// sets; its custom controllers' axes hold their actions' buttons down while not 0.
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

        private readonly Dictionary<int, float> axes = new Dictionary<int, float>();

        private readonly Dictionary<int, float> controllerAxes = new Dictionary<int, float>();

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
            return held.Contains(actionId) || controllerAxes.ContainsKey(actionId);
        }

        // True on the frame the button turns on.
        public bool GetButtonDown(int actionId)
        {
            return pressedThisFrame.Contains(actionId);
        }

        // Set by the host or a test: an action's axis value.
        public void SetAxis(int actionId, float value)
        {
            axes[actionId] = value;
        }

        public float GetAxis(int actionId)
        {
            return controllerAxes.TryGetValue(actionId, out float value) || axes.TryGetValue(actionId, out value) ? value : 0f;
        }

        public bool GetAnyButtonDown()
        {
            return pressedThisFrame.Count > 0;
        }

        // Called once a frame before Update: which buttons turned on since the last frame.
        internal void UpdateInput()
        {
            controllerAxes.Clear();
            foreach (KeyValuePair<int, float> axis in controllers.custom.SelectMany(c => c.ActionValues()).Where(a => a.Value != 0f))
            {
                controllerAxes[axis.Key] = axis.Value;
            }
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(held.Concat(controllerAxes.Keys).Where(a => !heldLastFrame.Contains(a)));
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held.Concat(controllerAxes.Keys));
        }

        internal void ClearInput()
        {
            held.Clear();
            heldLastFrame.Clear();
            pressedThisFrame.Clear();
            axes.Clear();
            controllerAxes.Clear();
            controllers.custom.Clear();
        }

        public PlayerControllers controllers { get; } = new PlayerControllers();

        public sealed class PlayerControllers
        {
            public MapHelper maps { get; } = new MapHelper();

            internal readonly List<CustomController> custom = new List<CustomController>();

            public void AddController(CustomController controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.All)
                    {
                        other.controllers.custom.Remove(controller);
                    }
                }
                custom.Add(controller);
            }

            public bool RemoveController(CustomController controller)
            {
                return custom.Remove(controller);
            }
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
        Joystick
    }
}
