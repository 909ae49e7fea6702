/*
 * Sent to a client once its password matches. It carries the language, game and turn time limits
 * and player list from which the client builds its Game. Its arrival ends the client's queueing,
 * and objects received before it are handled only after it.
 */
using System;
using System.Collections.Generic;
using EvvaFen;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerWelcomeClient
    {
        private readonly string _language;
        private readonly int _gameTimeLimit;
        private readonly int _turnTimeLimit;
        /// <summary>
        /// The list includes the joining player, because the server adds that player before
        /// building the welcome.
        /// </summary>
        private readonly List<Player> _players;

        public string Language
        {
            get { return _language; }
        }

        public int GameTimeLimit
        {
            get { return _gameTimeLimit; }
        }

        public int TurnTimeLimit
        {
            get { return _turnTimeLimit; }
        }
        
        public List<Player> Players
        {
            get { return _players; }
        }

        public ServerWelcomeClient(String language, int gameTimelimit, int turnTimeLimit,  List<Player> players)
        {
            _language = language;
            _gameTimeLimit = gameTimelimit;
            _turnTimeLimit = turnTimeLimit;
            _players = players;
        }
    }

}
