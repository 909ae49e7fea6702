/*
 * Serializable wrapper carrying one Move from client to server, where it is applied only for the
 * sender's own player.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ClientSendMove
    {
        readonly Move _playerMove;

        public Move PlayerMove
        {
            get { return _playerMove; }
        }

        public ClientSendMove(Move playerMove)
        {
            _playerMove = playerMove;
        }
    }
}
