/*
 * Announces that a Player left; every client that has a Game removes that player from it.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerRemovedClient
    {
        private Player _player;

        public Player Player
        {
            get { return _player; }
        }

        public ServerRemovedClient(Player player)
        {
            _player = player;
        }
    }
}
