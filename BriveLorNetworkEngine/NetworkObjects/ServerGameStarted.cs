/*
 * Carries the player list from the server Game's start event to every client, whose Game then
 * starts with that list.
 */
using EvvaFen;
using System;
using System.Collections.Generic;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerGameStarted
    {
        private List<Player> _players;

        public List<Player> Players
        {
            get { return _players; }
        }

        public ServerGameStarted(List<Player> players)
        {
            _players = players;
        }
    }
}
