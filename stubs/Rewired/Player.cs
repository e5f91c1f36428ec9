// Stand-in for Rewired.Player: one input player with its controller maps and the buttons the host or a test holds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        public readonly int id;

        public bool isPlaying;

        // The frame each held button (by action id) went down on.
        private readonly Dictionary<int, int> buttons = new Dictionary<int, int>();

        public Player(int id)
        {
            this.id = id;
        }

        // Pressing or releasing a button between frames (host or test); the next frame sees the change.
        public void SetButton(int actionId, bool down)
        {
            if (!down)
            {
                buttons.Remove(actionId);
            }
            else if (!buttons.ContainsKey(actionId))
            {
                buttons[actionId] = Time.frameCount + 1;
            }
        }

        internal void ReleaseButtons()
        {
            buttons.Clear();
        }

        public bool GetButton(int actionId)
        {
            return buttons.ContainsKey(actionId);
        }

        public bool GetButtonDown(int actionId)
        {
            return buttons.TryGetValue(actionId, out int frame) && frame == Time.frameCount;
        }

        public bool GetAnyButtonDown()
        {
            return buttons.ContainsValue(Time.frameCount);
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
