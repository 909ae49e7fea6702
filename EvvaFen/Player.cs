/*
 * Tracks a player's name, running score and tile rack, with identity decided by name alone. Equals
 * compares Name, so Game's list operations (IndexOf, Remove and the match in AddTilesToPlayer)
 * treat two objects with the same name as one player.
 */
using System;
using System.Collections.Generic;

namespace EvvaFen
{
    [Serializable]
    public class Player
    {
        #region Variables
        private string _name;
        private int _score;
        private List<Tile> _tiles; 
        #endregion

        #region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Score
        {
            get { return _score; }
        }

        public List<Tile> Tiles
        {
            get { return _tiles; }
        } 
        #endregion

        #region Constructors
        public Player(string name)
        {
            _name = name;
            _score = 0;
            _tiles = new List<Tile>();
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Appends the tiles in the order given; the list passed in is read, not kept.
        /// </summary>
        public void AddTiles(List<Tile> tiles)
        {
            foreach (Tile tile in tiles)
            {
                _tiles.Add(tile);
            }
        }

        /// <summary>
        /// Adds without bounds; Game calls this once for each word in an accepted move.
        /// </summary>
        public void AddToScore(int score)
        {
            _score += score;
        }

        /// <summary>
        /// Players with equal names are equal whatever their scores or tiles, so renaming a player
        /// changes what it equals.
        /// </summary>
        public override bool Equals(object other)
        {
            bool isEqual = false;
            if (other is Player)
            {
                var anotherPlayer = other as Player;
                isEqual = Name == anotherPlayer.Name;
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } 
        #endregion
    }
}
