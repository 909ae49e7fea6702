/*
 * Builds the game grid from a board definition in the assembly's embedded boards.xml resource,
 * giving a cell a letter or word multiplier wherever the definition lists one. Construction runs
 * in a fixed order: LoadBoardDefinition reads the height, width and multiplier positions, then
 * passes them to CreateCells, which fills _cells row by row. Only after every cell exists can
 * ConnectNeighbors run, because each Cell finds its neighbors by calling back into GetCellAt on
 * this board. Cells are indexed rows first, as [y][x]. GetCellAt returns null outside the grid,
 * and that null is what marks an edge in each cell's neighbor list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace EvvaFen
{
    [Serializable]
    public class Board
    {
        #region Variables
        /// <summary>
        /// Outer list holds the rows (y) and each inner list holds the columns (x); CreateCells
        /// builds it and nothing replaces it afterwards.
        /// </summary>
        private List<List<Cell>> _cells;
        #endregion

        #region Properties
        public List<List<Cell>> Cells
        {
            get { return _cells; }
        }
        #endregion

        #region Constructors
        public Board()
        {
            // This constructor loads only the definition named "standard".
            LoadBoardDefinition("standard");
            // Must come after loading, since neighbor lookups need the full grid in place.
            ConnectNeighbors();
        }
        #endregion

        #region Methods
        private void LoadBoardDefinition(string boardName)
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EvvaFen.Properties.boards.xml");
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            int boardWidth = 0;
            int boardHeight = 0;
            // Empty placeholder, replaced once the matching board element gives the real
            // dimensions.
            Multiplier[,] multipliers = new Multiplier[0, 0];
            var doneReading = false;
            while (!doneReading)
            {
                reader.Read();
                if (reader.Name == "board" && reader.GetAttribute("name") == boardName)
                {
                    boardHeight = Convert.ToInt32(reader.GetAttribute("height"));
                    boardWidth = Convert.ToInt32(reader.GetAttribute("width"));
                    // Sized [height, width], so entries are addressed [y, x] like the cells.
                    multipliers = new Multiplier[boardHeight, boardWidth];
                    reader.MoveToContent();
                    // The subtree reader covers the matching board element and its descendants, so
                    // multiplier elements from other boards are not read.
                    var subTree = reader.ReadSubtree();
                    while (subTree.Read())
                    {
                        if (reader.Name == "multiplier")
                        {
                            int x = Convert.ToInt32(subTree.GetAttribute("x"));
                            int y = Convert.ToInt32(subTree.GetAttribute("y"));
                            int factor = Convert.ToInt32(subTree.GetAttribute("factor"));
                            Multiplier multiplier;
                            // Any type value other than "word", including a missing attribute,
                            // yields a letter multiplier.
                            if (subTree.GetAttribute("type") == "word")
                            {
                                multiplier = new WordMultiplier(factor);
                            }
                            else
                            {
                                multiplier = new LetterMultiplier(factor);
                            }
                            // Positions not listed in the definition stay null and become plain
                            // cells.
                            multipliers[y, x] = multiplier;
                        }
                    }
                    doneReading = true;
                }
            }

            // The reader is closed before the cells are built, since everything needed is now held
            // in the multipliers array.
            reader.Close();
            CreateCells(boardHeight, boardWidth, multipliers);
        }

        /// <summary>
        /// Copies the multiplier array into Cell objects with the same [y, x] layout; a null entry
        /// uses the two-argument constructor, so that cell's Multiplier stays null.
        /// </summary>
        private void CreateCells(int boardHeight, int boardWidth, Multiplier[,] multipliers)
        {
            _cells = new List<List<Cell>>();
            for (int y = 0; y < boardHeight; y++)
            {
                List<Cell> newRow = new List<Cell>();
                for (int x = 0; x < boardWidth; x++)
                {
                    Cell newCell;
                    if (multipliers[y, x] != null)
                    {
                        newCell = new Cell(x, y, multipliers[y, x]);
                    }
                    else
                    {
                        newCell = new Cell(x, y);
                    }
                    newRow.Add(newCell);
                }
                _cells.Add(newRow);
            }
        }

        /// <summary>
        /// Each cell asks this board for its four neighbors by coordinates, so this runs once,
        /// after CreateCells.
        /// </summary>
        private void ConnectNeighbors()
        {
            foreach (List<Cell> row in _cells)
            {
                foreach (Cell cell in row)
                {
                    cell.ConnectNeighbors(this);
                }
            }
        }

        /// <summary>
        /// Coordinates off the grid make the list indexer throw, and the exception is swallowed so
        /// the call returns null; on a board 15 wide, GetCellAt(-1, 0) and GetCellAt(15, 0) both
        /// give null.
        /// </summary>
        public Cell GetCellAt(int x, int y)
        {
            Cell result = null;
            try
            {
                result = _cells[y][x];
            }
            catch (Exception)
            {
            }
            return result;
        } 
        #endregion
    }
}
