/*
 * Lists the tiles given to one Player and goes to every client, not only that player. Each client
 * adds the tiles to that player in its Game, and a ServerTileCount follows.
 */
using EvvaFen;
using System;
using System.Collections.Generic;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerSendTiles
    {
        private Player _player;
        private List<Tile> _tiles;

        public Player Player
        {
            get { return _player; }
        }

        public List<Tile> Tiles
        {
            get { return _tiles; }
        }

        public ServerSendTiles(Player player, List<Tile> tiles)
        {
            _player = player;
            _tiles = tiles;
        }
    }
}
