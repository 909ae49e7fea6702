/*
 * Carries the tiles a player hands back; Game.SwapTiles returns them to the bag only when it can
 * draw as many replacements, and otherwise gives this same list back.
 */
using System;
using System.Collections.Generic;

namespace EvvaFen
{
    [Serializable]
    public class SwapMove : Move
    {
        #region Variables
        private List<Tile> _tiles; 
        #endregion

        #region Properties
        public List<Tile> Tiles
        {
            get { return _tiles; }
        } 
        #endregion

        #region Constructors
        public SwapMove(Player player, List<Tile> tiles)
            : base(player)
        {
            _tiles = tiles;
        } 
        #endregion
    }
}
