/*
 * A run of board cells read as one played word, together with its score. Game seeds a word with
 * one cell and then calls BuildWord in both directions along a line; cells found before the seed
 * are prepended and cells after it appended, so _cells stays in reading order. ToString reads the
 * letters from the cells' tiles for the dictionary check, and CalculateScore sums tile values,
 * applying only the multipliers this word owns. Two words are equal when they cover the same
 * cells, in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvvaFen
{
    [Serializable]
    public class Word
    {
        #region Variables
        private List<Cell> _cells;
        
        private int _wordScore; 
        #endregion

        #region Properties
        public int Score
        {
            get { return _wordScore; }
        }

        public List<Cell> Cells
        {
            get { return _cells; }
        } 
        #endregion

        #region Constructors
        public Word()
        {
            _cells = new List<Cell>();
        }
        #endregion

        #region Methods
        public void Append(Cell cell)
        {
            _cells.Add(cell);
        }

        public void Prepend(Cell cell)
        {
            _cells.Insert(0, cell);
        }
        /// <summary>
        /// A letter multiplier scales only its own tile, while the factors of word multipliers are
        /// summed and the total applied once at the end if it exceeds 1. Example: tiles worth 1, 3
        /// and 2 with a letter ×2 on the 3 and one word ×2 give (1 + 6 + 2) × 2 = 18; two word ×2
        /// squares sum to ×4. Every cell must hold a tile.
        /// </summary>
        public void CalculateScore()
        {
            int wordMultiplier = 0;
            int wordValue = 0;
            int letterMultiplier;
            Multiplier currentMultiplier;
            foreach (Cell cell in _cells)
            {
                letterMultiplier = 1;
                currentMultiplier = cell.Multiplier;
                // Owner is compared with Word.Equals, so the bonus applies to any word covering
                // the same cells as the one that claimed it.
                if (currentMultiplier != null && currentMultiplier.Owner != null && currentMultiplier.Owner.Equals(this))
                {
                    if (cell.Multiplier is LetterMultiplier)
                    {
                        letterMultiplier = cell.Multiplier.Factor;
                    }
                    if (cell.Multiplier is WordMultiplier)
                    {
                        wordMultiplier += cell.Multiplier.Factor;
                    }
                }
                wordValue += cell.Tile.Value * letterMultiplier;
            }
            if (wordMultiplier > 1)
            {
                wordValue *= wordMultiplier;
            }
            _wordScore = wordValue;
        }

        /// <summary>
        /// Recurses one cell at a time in the given direction until it reaches an edge (a null
        /// neighbor) or an empty cell, so the depth is at most the length of a board line.
        /// </summary>
        public void BuildWord(Cell current, int direction)
        {
            Cell cell = current.GetNeighbor(direction);
            if (cell != null && cell.Tile != null)
            {
                // Right and down neighbors come later in reading order and are appended; left and
                // up neighbors are prepended.
                if (current.IsAfter(cell))
                {
                    Append(cell);
                    current = cell;
                }
                else
                {
                    Prepend(cell);
                    current = cell;
                }
                BuildWord(current, direction);
            }
        }

        public override string ToString()
        {
            string word = "";
            foreach (Cell cell in _cells)
            {
                word += cell.Tile.Letter;
            }
            // Lowercased because the dictionary match is case-sensitive.
            return word.ToLower();
        }

        public int Length()
        {
            return _cells.Count;
        }

        public bool Contains(Cell cell)
        {
            return _cells.Contains(cell);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equal when both words have the same length and every cell of this word appears in the
        /// other by coordinates; (3,7),(4,7) equals (4,7),(3,7).
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is Word))
            {
                return false;
            }
            Word word = other as Word;
            if (this.Length() != word.Length())
            {
                return false;
            }
            foreach (Cell cell in _cells)
            {
                if (!word.Contains(cell))
                {
                    return false;
                }
            }
            return true;
        } 
        #endregion
    }
}
