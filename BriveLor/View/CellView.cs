/*
 * A square of the board or of the rack: a label of 40 by 40 pixels placed by its Cell's X and Y in
 * the panel it is added to. A board square with a multiplier shows its factor and kind.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Properties;
    using EvvaFen;

    /// <summary>The view of one cell of the board or of the tile rack</summary>
    public class CellView : Label {
        /// <summary>The width and height of a cell in pixels</summary>
        public const int CellSize = 40;

        private Cell _cell;
        private bool _isBoard;

        /// <summary>A cell of the tile rack</summary>
        public CellView(Cell cell)
            : this(cell, false) {
        }

        /// <summary>A cell of the board when isBoard is set, else of the tile rack</summary>
        public CellView(Cell cell, bool isBoard) {
            _cell = cell;
            _isBoard = isBoard;
            this.Location = new Point(cell.X * CellSize, cell.Y * CellSize);
            this.Size = new Size(CellSize, CellSize);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.Font = new Font(FontFamily.GenericSansSerif, 6.5F);
            this.BackColor = Color.Beige;
            Multiplier multiplier = cell.Multiplier;
            if (isBoard && multiplier != null) {
                bool isWord = multiplier is WordMultiplier;
                this.Text = multiplier.Factor + "x" + Environment.NewLine + (isWord ? Strings.TileWord : Strings.TileLetter);
                if (isWord)
                    this.BackColor = multiplier.Factor > 2 ? Color.IndianRed : Color.LightPink;
                else
                    this.BackColor = multiplier.Factor > 2 ? Color.CornflowerBlue : Color.LightBlue;
            }
        }

        /// <summary>The cell shown</summary>
        public Cell Cell {
            get { return _cell; }
        }

        /// <summary>Whether the cell is on the board rather than in the tile rack</summary>
        public bool IsBoard {
            get { return _isBoard; }
        }
    }
}
