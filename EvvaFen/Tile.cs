/*
 * A lettered tile with a point value that knows which cell it sits on. Setting Cell keeps both
 * sides in step: the old cell is cleared, the new cell is given this tile, and OnTileMoved is
 * raised.
 */
using System;

namespace EvvaFen
{
    public delegate void TileCellChanged(Tile tile, Cell newCell);

    [Serializable]
    public class Tile
    {
        #region Variables
        private string _letter;
        private int _value;
        private Cell _cell;
        #endregion

        #region Properties
        public string Letter
        {
            get { return _letter; }
        }

        public int Value
        {
            get { return _value; }
        }

        public Cell Cell
        {
            get { return _cell; }
            set
            {
                // Clears the previous cell first, so moving a tile through this setter leaves it
                // on only the new cell.
                if (_cell != null)
                {
                    _cell.Tile = null;
                }
                _cell = value;
                _cell.Tile = this;
                if (OnTileMoved != null)
                {
                    OnTileMoved(this, _cell);
                }
            }
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Raised after each Cell assignment, with this tile and its new cell.
        /// </summary>
        public TileCellChanged OnTileMoved; 
        #endregion

        #region Constructors
        public Tile(string letter, int value)
        {
            _letter = letter;
            _value = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Word.ToString joins these letters to form the text that is checked against the
        /// dictionary.
        /// </summary>
        public override string ToString()
        {
            return _letter;
        } 
        #endregion
    }
}
