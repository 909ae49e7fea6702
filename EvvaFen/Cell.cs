/*
 * Models one board square: a fixed x,y position, an optional multiplier, the tile now on it, and
 * links to its four neighbors. The direction constants double as indexes into the neighbor list,
 * and ConnectNeighbors fills that list in the same left, right, up, down order, so GetNeighbor and
 * IsAfter only work after the board has linked its cells. A neighbor past the board edge is stored
 * as null. Equality is decided by coordinates alone.
 */
using System;
using System.Collections.Generic;

namespace EvvaFen
{
    [Serializable]
    public class Cell
    {
        #region Constants
        /// <summary>
        /// Each value is an index into _neighbors and must match the order of the Add calls in
        /// ConnectNeighbors.
        /// </summary>
        public const int LEFT = 0;
        public const int RIGHT = 1;
        public const int UP = 2;
        public const int DOWN = 3;
        #endregion

        #region Variables
        /// <summary>
        /// Holds four entries once linked, with null for any side beyond the board edge.
        /// </summary>
        private List<Cell> _neighbors;
        private Tile _tile;
        private Multiplier _multiplier;
        private int _x;
        private int _y;
        #endregion

        #region Properties

        public Multiplier Multiplier
        {
            get { return _multiplier; }
        }
        public int X
        {
            get { return _x; }
        }
        public int Y
        {
            get { return _y; }
        }
        public Tile Tile
        {
            get { return _tile; }
            // Plain setter; Tile's own Cell setter is what assigns this property in both
            // directions.
            set { _tile = value; }
        }
        #endregion

        #region Constructors
        public Cell(int x, int y)
        {
            _x = x;
            _y = y;
            _neighbors = new List<Cell>();
        }

        public Cell(int x, int y, Multiplier multiplier)
            : this(x, y)
        {
            _multiplier = multiplier;
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Adds in left, right, up, down order so the entries line up with the constants; for the
        /// cell at (0,0) the LEFT and UP entries are null.
        /// </summary>
        public void ConnectNeighbors(Board board)
        {
            _neighbors.Add(board.GetCellAt(_x - 1, _y));
            _neighbors.Add(board.GetCellAt(_x + 1, _y));
            _neighbors.Add(board.GetCellAt(_x, _y - 1));
            _neighbors.Add(board.GetCellAt(_x, _y + 1));
        }

        /// <summary>
        /// True when the given cell is this cell's right or lower neighbor, meaning it comes later
        /// in reading order; Word.BuildWord uses this to choose between appending and prepending.
        /// The == here compares references, not the coordinate-based Equals.
        /// </summary>
        public bool IsAfter(Cell cell)
        {
            if (_neighbors[RIGHT] == cell || _neighbors[DOWN] == cell)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects one of the four direction constants and returns null at an edge.
        /// </summary>
        public Cell GetNeighbor(int direction)
        {
            return _neighbors[direction];
        }

        /// <summary>
        /// Any value outside the four constants falls through to LEFT.
        /// </summary>
        public int GetOppositeDirection(int current)
        {
            switch (current)
            {
                case LEFT:
                    return RIGHT;
                case RIGHT:
                    return LEFT;
                case UP:
                    return DOWN;
                case DOWN:
                    return UP;
                default:
                    return LEFT;
            }
        }

        /// <summary>
        /// Two cells at the same coordinates count as equal even if they come from different boards
        /// or hold different tiles; List.Contains and IndexOf in Word and Game rely on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Cell)
            {
                Cell other = obj as Cell;
                if (X == other.X && Y == other.Y)
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } 
        #endregion
    }
}
