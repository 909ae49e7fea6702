/*
 * A word play: the tiles placed this turn, each expected to have its Cell set to where it was put,
 * plus the words they form. Game.MakeMove overwrites Words with the words it finds from the tiles,
 * replacing anything the caller set.
 */
using System;
using System.Collections.Generic;

namespace EvvaFen
{
    [Serializable]
    public class WordMove : Move
    {
        #region Variables
        private List<Tile> _tiles;
        private List<Word> _words; 
        #endregion

        #region Properties
        public List<Tile> Tiles
        {
            get { return _tiles; }
        }

        public List<Word> Words
        {
            get { return _words; }
            set { _words = value; }
        } 
        #endregion

        #region Constructors
        public WordMove(Player player)
            : base(player)
        {
            _tiles = new List<Tile>();
            _words = new List<Word>();
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Tiles keep the order added; after acceptance Game refills as many tiles as this list
        /// holds, bag permitting.
        /// </summary>
        public void AddTile(Tile tile)
        {
            _tiles.Add(tile);
        } 
        #endregion
    }
}
