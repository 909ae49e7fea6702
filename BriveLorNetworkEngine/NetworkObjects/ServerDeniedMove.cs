/*
 * Broadcast when the server's Game denies a Move, carrying the reason and the move; clients replay
 * the move on their own Game and do not read the reason.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerDeniedMove
    {
        private readonly string _reason;
        private readonly Move _move; 
        
        public string Reason
        {
            get { return _reason; }
        }

        public Move Move
        {
            get { return _move; }
        }

        public ServerDeniedMove(string reason, Move move)
        {
            _reason = reason;
            _move = move;
        }
    }
}
