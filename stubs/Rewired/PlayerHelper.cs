// Stand-in for Rewired's ReInput.players: the input players, created on first request by id.
using System.Collections.Generic;

namespace Rewired
{
    public sealed class PlayerHelper
    {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            if (!players.TryGetValue(playerId, out Player player))
            {
                player = new Player(playerId);
                players[playerId] = player;
            }
            return player;
        }

        internal IEnumerable<Player> All
        {
            get { return players.Values; }
        }
    }
}
