/*
 * Signals whose turn begins and how long it may last. Clients pass both values to their Game's
 * OnPlayerMoveStart handler without changing game state.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerSendMoveStart
    {
        private readonly Player _player;
        private readonly int _roundTimeLimit;

        public Player Player
        {
            get { return _player; }
        }

        public int RoundTimeLimit
        {
            get { return _roundTimeLimit; }
        }

        public ServerSendMoveStart(Player player, int roundTimeLimit)
        {
            _player = player;
            _roundTimeLimit = roundTimeLimit;
        }
    }
}
