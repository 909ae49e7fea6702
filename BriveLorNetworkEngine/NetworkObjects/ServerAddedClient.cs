/*
 * Announces a joined Player to every client; each client adds it to its Game or keeps it as its
 * own.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerAddedClient
    {
        readonly Player _player;

        public Player Player
        {
            get { return _player; }
        }

        public ServerAddedClient(Player player)
        {
            _player = player;
        }
    }
}
