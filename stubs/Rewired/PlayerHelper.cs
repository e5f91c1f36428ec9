// Stand-in for Rewired's ReInput.players: the input players, created on first request by id; a fresh engine releases their buttons.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class PlayerHelper
    {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        public PlayerHelper()
        {
            Engine.AfterReset += () =>
            {
                foreach (Player player in players.Values)
                {
                    player.ReleaseButtons();
                }
            };
        }

        public Player GetPlayer(int playerId)
        {
            if (!players.TryGetValue(playerId, out Player player))
            {
                player = new Player(playerId);
                players[playerId] = player;
            }
            return player;
        }
    }
}
