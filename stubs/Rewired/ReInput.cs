// Stand-in for Rewired.ReInput (the Rewired input library's entry point): players and controllers; each frame, before
// Update, the input sources update (InputSourceUpdateEvent) and the players' button states are read.
using System;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        static ReInput()
        {
            Engine.BeforeUpdate += () =>
            {
                InputSourceUpdateEvent?.Invoke();
                foreach (Player player in players.All)
                {
                    player.UpdateInput();
                }
            };
            Engine.AfterReset += () =>
            {
                InputSourceUpdateEvent = null;
                foreach (Player player in players.All)
                {
                    player.ClearInput();
                }
            };
        }

        // The stand-in's input system is set up from the start.
        public static bool isReady
        {
            get { return true; }
        }

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static PlayerHelper players { get; } = new PlayerHelper();

        // Raised each frame before the players read their controllers; custom controllers are fed here.
        public static event Action InputSourceUpdateEvent;

        // Raised before a controller is unplugged; no device is ever unplugged here.
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
    }
}
