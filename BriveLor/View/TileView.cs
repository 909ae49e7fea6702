/*
 * A tile drawn on the form above the board and rack panels, over the cell view it sits on. A
 * draggable tile follows the mouse and, on release, raises its own DragDrop with the screen point of
 * the release in the event's X and Y.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using EvvaFen;

    /// <summary>The view of one letter tile</summary>
    public class TileView : Label {
        private Tile _tile;
        private CellView _cellView;
        private bool _draggable;
        private bool _dragging;
        private Point _grabPoint;

        /// <summary>A tile shown on the given cell view</summary>
        public TileView(Tile tile, CellView cellView) {
            _tile = tile;
            _cellView = cellView;
            this.Size = new Size(CellView.CellSize - 2, CellView.CellSize - 2);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
            this.BackColor = Color.Khaki;
            this.Text = tile.Letter;
        }

        /// <summary>The tile shown</summary>
        public Tile Tile {
            get { return _tile; }
        }

        /// <summary>
        /// The cell view the tile sits on; setting it empties the old cell, links the tile and the
        /// new cell through Tile.Cell, so a tile back in the rack names no board cell, and moves the
        /// tile onto it.
        /// </summary>
        public CellView CellView {
            get { return _cellView; }
            set {
                _cellView.Cell.Tile = null;
                _cellView = value;
                _tile.Cell = _cellView.Cell;
                SnapToCellView();
            }
        }

        /// <summary>Whether the player can drag the tile</summary>
        public bool Draggable {
            get { return _draggable; }
            set { _draggable = value; }
        }

        /// <summary>Moves the tile onto its cell view</summary>
        public void SnapToCellView() {
            if (this.InvokeRequired) {
                this.Invoke((MethodInvoker)SnapToCellView);
                return;
            }
            if (this.Parent != null)
                this.Location = this.Parent.PointToClient(_cellView.PointToScreen(new Point(1, 1)));
        }

        /// <summary>Places the tile on its cell view once it is on the form</summary>
        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            SnapToCellView();
        }

        /// <summary>Draws the letter and, in the lower right corner, its value</summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            using (Font font = new Font(FontFamily.GenericSansSerif, 6.5F)) {
                e.Graphics.DrawString(_tile.Value.ToString(), font, Brushes.Black, this.Width - 14, this.Height - 14);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            if (_draggable && e.Button == MouseButtons.Left) {
                _dragging = true;
                _grabPoint = e.Location;
                this.BringToFront();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (_dragging) {
                Point point = this.Parent.PointToClient(this.PointToScreen(e.Location));
                this.Location = new Point(point.X - _grabPoint.X, point.Y - _grabPoint.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (_dragging) {
                _dragging = false;
                Point screen = this.PointToScreen(e.Location);
                OnDragDrop(new DragEventArgs(null, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move));
            }
        }
    }
}
