/*
 * Carries an accepted Move to every client, which applies it to its own Game through MakeMove.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerSendMove
    {
        readonly Move _playerMove;

        public Move PlayerMove
        {
            get { return _playerMove; }
        }

        public ServerSendMove(Move playerMove)
        {
            _playerMove = playerMove;
        }
    }
}
