/*
 * Carries the server Game's TileCount, sent after each welcome and after each tile hand-out;
 * clients raise OnTileCountChanged with it.
 */
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerTileCount
    {
        private readonly int _tileCount;

        public int TileCount
        {
            get { return _tileCount; }
        }

        public ServerTileCount(int tileCount)
        {
            _tileCount = tileCount;
        }
    }
}
