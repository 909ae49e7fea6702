/*
 * Implements the game screen as a Windows Forms window driven by a presenter. The public
 * constructors build the controls, show the form and pass the form to a new MainPresenter. The
 * presenter sends state in through write-only properties and methods, and most of these marshal
 * onto the UI thread with Invoke. Clicks, menu choices and the Enter key go back out as
 * parameterless events. Board cells are kept in a list so GetCellView can find them by
 * coordinates. Tile views sit on the form itself, above both panels, and TileViewDrop decides
 * where a dropped rack tile lands.
 */
namespace BriveLor.View {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Presenter;
    using BriveLor.Properties;
    using EvvaFen;
    using BriveLorNetworkEngine;


    /// <summary>The main game window</summary>
    public class MainView : Form, IMainView {
        /// <summary>
        /// Runs the designer layout first so every control exists before LoadResources overwrites
        /// its text, then shows the form; both public constructors chain here before creating the
        /// presenter.
        /// </summary>
        private MainView() {
            InitializeComponent();
            LoadResources();
            Show();
        }

        /// <summary>
        /// Client window: the new MainPresenter receives this view and the transceiver, and the
        /// view keeps no reference to it.
        /// </summary>
        public MainView(ClientTransceiver client)
            : this() {
            new MainPresenter(this, client);
        }

        /// <summary>
        /// Hosting window: the same as the client constructor, but the server is also passed to the
        /// presenter.
        /// </summary>
        public MainView(Server server, ClientTransceiver client)
            : this() {
            new MainPresenter(this, server, client);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private MenuStrip menu;
        private ToolStripMenuItem menuGame;
        private ToolStripMenuItem menuGameDisconnect;
        private ToolStripMenuItem menuGameWordList;
        private ToolStripSeparator menuGameSeparator;
        private ToolStripMenuItem menuGameQuit;
        private ToolStripMenuItem menuHelp;
        private ToolStripMenuItem menuHelpRules;
        private ToolStripMenuItem menuHelpAbout;
        private Panel boardPanel;
        private Panel playerTilesPanel;
        private RichTextBox chatWindow;
        private RichTextBox sendChatField;
        private Button sendChatButton;
        private Button submitButton;
        private Button swapButton;
        private Button passButton;
        private Label playerListLabel;
        private Label chatLabel;
        private Label tilesLeftLabel;
        private Label gameTimeLabel;
        private Label turnTimeLabel;
        private Label tilesLeftField;
        private Label gameTimeLeftField;
        private Label turnTimeLeftField;
        private Button startGameButton;
        private ListView playerListField;

        /// <summary>Clean up any resources being used</summary>
        /// <param name="disposing">Whether managed resources should be disposed</param>
        protected override void Dispose(bool disposing) {
            // InitializeComponent never assigns components, so it stays null here and only the
            // base call releases the form's controls.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Creates and lays out the controls of the form</summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            this.menu = new MenuStrip();
            this.menuGame = new ToolStripMenuItem();
            this.menuGameDisconnect = new ToolStripMenuItem();
            this.menuGameWordList = new ToolStripMenuItem();
            this.menuGameQuit = new ToolStripMenuItem();
            this.menuHelp = new ToolStripMenuItem();
            this.menuHelpRules = new ToolStripMenuItem();
            this.menuHelpAbout = new ToolStripMenuItem();
            this.menuGameSeparator = new ToolStripSeparator();
            this.boardPanel = new Panel();
            this.playerTilesPanel = new Panel();
            this.chatWindow = new RichTextBox();
            this.sendChatField = new RichTextBox();
            this.sendChatButton = new Button();
            this.submitButton = new Button();
            this.swapButton = new Button();
            this.passButton = new Button();
            this.playerListLabel = new Label();
            this.chatLabel = new Label();
            this.tilesLeftLabel = new Label();
            this.gameTimeLabel = new Label();
            this.turnTimeLabel = new Label();
            this.tilesLeftField = new Label();
            this.gameTimeLeftField = new Label();
            this.turnTimeLeftField = new Label();
            this.startGameButton = new Button();
            this.playerListField = new ListView();
            this.menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.Items.AddRange(new ToolStripItem[] {
                this.menuGame,
                this.menuHelp});
            this.menu.Location = new Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Size = new Size(890, 24);
            this.menu.TabIndex = 0;
            this.menu.Text = "menu";
            // 
            // menuGame
            // 
            this.menuGame.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuGameDisconnect,
                this.menuGameWordList,
                this.menuGameQuit});
            this.menuGame.Name = "menuGame";
            this.menuGame.Size = new Size(50, 20);
            this.menuGame.Text = "Game";
            // 
            // menuGameDisconnect
            // 
            this.menuGameDisconnect.Name = "menuGameDisconnect";
            this.menuGameDisconnect.Size = new Size(140, 22);
            this.menuGameDisconnect.Text = "Disconnect";
            this.menuGameDisconnect.Click += new EventHandler(this.menuGameDisconnect_Click);
            // 
            // menuGameWordList
            // 
            this.menuGameWordList.Name = "menuGameWordList";
            this.menuGameWordList.Size = new Size(140, 22);
            this.menuGameWordList.Text = "Word List";
            this.menuGameWordList.Click += new EventHandler(this.menuGameWordList_Click);
            // 
            // menuGameQuit
            // 
            this.menuGameQuit.Name = "menuGameQuit";
            this.menuGameQuit.ShortcutKeys = Keys.Control | Keys.Q;
            this.menuGameQuit.Size = new Size(140, 22);
            this.menuGameQuit.Text = "Quit";
            this.menuGameQuit.Click += new EventHandler(this.menuGameQuit_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuHelpRules,
                this.menuHelpAbout});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new Size(44, 20);
            this.menuHelp.Text = "Help";
            // 
            // menuHelpRules
            // 
            this.menuHelpRules.Name = "menuHelpRules";
            this.menuHelpRules.Size = new Size(107, 22);
            this.menuHelpRules.Text = "Rules";
            this.menuHelpRules.Click += new EventHandler(this.menuHelpRules_Click);
            // 
            // menuHelpAbout
            // 
            this.menuHelpAbout.Name = "menuHelpAbout";
            this.menuHelpAbout.Size = new Size(107, 22);
            this.menuHelpAbout.Text = "About";
            this.menuHelpAbout.Click += new EventHandler(this.menuHelpAbout_Click);
            // 
            // menuGameSeparator
            // 
            this.menuGameSeparator.Name = "menuGameSeparator";
            this.menuGameSeparator.Size = new Size(130, 6);
            // 
            // boardPanel
            // 
            this.boardPanel.BorderStyle = BorderStyle.FixedSingle;
            this.boardPanel.Location = new Point(7, 25);
            this.boardPanel.Name = "boardPanel";
            this.boardPanel.Size = new Size(602, 602);
            this.boardPanel.TabIndex = 1;
            // 
            // playerTilesPanel
            // 
            this.playerTilesPanel.BorderStyle = BorderStyle.FixedSingle;
            this.playerTilesPanel.Location = new Point(7, 633);
            this.playerTilesPanel.Name = "playerTilesPanel";
            this.playerTilesPanel.Size = new Size(322, 42);
            this.playerTilesPanel.TabIndex = 2;
            // 
            // chatWindow
            // 
            this.chatWindow.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chatWindow.BorderStyle = BorderStyle.FixedSingle;
            this.chatWindow.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chatWindow.Location = new Point(619, 289);
            this.chatWindow.Name = "chatWindow";
            this.chatWindow.Size = new Size(259, 339);
            this.chatWindow.TabIndex = 3;
            this.chatWindow.TabStop = false;
            this.chatWindow.Text = "";
            this.chatWindow.KeyPress += new KeyPressEventHandler(this.chatWindow_KeyPress);
            // 
            // sendChatField
            // 
            this.sendChatField.BorderStyle = BorderStyle.FixedSingle;
            this.sendChatField.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.sendChatField.Location = new Point(619, 634);
            this.sendChatField.Name = "sendChatField";
            this.sendChatField.Size = new Size(213, 40);
            this.sendChatField.TabIndex = 1;
            this.sendChatField.Text = "";
            // 
            // sendChatButton
            // 
            this.sendChatButton.Image = Resources.sendChatButton;
            this.sendChatButton.Location = new Point(838, 634);
            this.sendChatButton.Name = "sendChatButton";
            this.sendChatButton.Size = new Size(40, 40);
            this.sendChatButton.TabIndex = 2;
            this.sendChatButton.UseVisualStyleBackColor = true;
            this.sendChatButton.Click += new EventHandler(this.sendChatButton_Click);
            // 
            // submitButton
            // 
            this.submitButton.Location = new Point(337, 633);
            this.submitButton.Name = "submitButton";
            this.submitButton.Size = new Size(86, 42);
            this.submitButton.TabIndex = 3;
            this.submitButton.Text = "Submit";
            this.submitButton.UseVisualStyleBackColor = true;
            this.submitButton.Click += new EventHandler(this.submitButton_Click);
            // 
            // swapButton
            // 
            this.swapButton.Location = new Point(430, 633);
            this.swapButton.Name = "swapButton";
            this.swapButton.Size = new Size(86, 42);
            this.swapButton.TabIndex = 4;
            this.swapButton.Text = "Swap";
            this.swapButton.UseVisualStyleBackColor = true;
            this.swapButton.Click += new EventHandler(this.swapButton_Click);
            // 
            // passButton
            // 
            this.passButton.Location = new Point(523, 633);
            this.passButton.Name = "passButton";
            this.passButton.Size = new Size(86, 42);
            this.passButton.TabIndex = 5;
            this.passButton.Text = "Pass";
            this.passButton.UseVisualStyleBackColor = true;
            this.passButton.Click += new EventHandler(this.passButton_Click);
            // 
            // playerListLabel
            // 
            this.playerListLabel.AutoSize = true;
            this.playerListLabel.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.playerListLabel.Location = new Point(619, 28);
            this.playerListLabel.Name = "playerListLabel";
            this.playerListLabel.Size = new Size(60, 19);
            this.playerListLabel.TabIndex = 10;
            this.playerListLabel.Text = "Players:";
            // 
            // chatLabel
            // 
            this.chatLabel.AutoSize = true;
            this.chatLabel.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chatLabel.Location = new Point(619, 266);
            this.chatLabel.Name = "chatLabel";
            this.chatLabel.Size = new Size(43, 19);
            this.chatLabel.TabIndex = 11;
            this.chatLabel.Text = "Chat:";
            // 
            // tilesLeftLabel
            // 
            this.tilesLeftLabel.AutoSize = true;
            this.tilesLeftLabel.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tilesLeftLabel.Location = new Point(619, 156);
            this.tilesLeftLabel.Name = "tilesLeftLabel";
            this.tilesLeftLabel.Size = new Size(70, 19);
            this.tilesLeftLabel.TabIndex = 12;
            this.tilesLeftLabel.Text = "Tiles left:";
            // 
            // gameTimeLabel
            // 
            this.gameTimeLabel.AutoSize = true;
            this.gameTimeLabel.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.gameTimeLabel.Location = new Point(619, 176);
            this.gameTimeLabel.Name = "gameTimeLabel";
            this.gameTimeLabel.Size = new Size(110, 19);
            this.gameTimeLabel.TabIndex = 13;
            this.gameTimeLabel.Text = "Game time left:";
            // 
            // turnTimeLabel
            // 
            this.turnTimeLabel.AutoSize = true;
            this.turnTimeLabel.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.turnTimeLabel.Location = new Point(619, 196);
            this.turnTimeLabel.Name = "turnTimeLabel";
            this.turnTimeLabel.Size = new Size(100, 19);
            this.turnTimeLabel.TabIndex = 14;
            this.turnTimeLabel.Text = "Turn time left:";
            // 
            // tilesLeftField
            // 
            this.tilesLeftField.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tilesLeftField.Location = new Point(803, 156);
            this.tilesLeftField.Name = "tilesLeftField";
            this.tilesLeftField.RightToLeft = RightToLeft.Yes;
            this.tilesLeftField.Size = new Size(75, 19);
            this.tilesLeftField.TabIndex = 15;
            this.tilesLeftField.Text = "100";
            // 
            // gameTimeLeftField
            // 
            this.gameTimeLeftField.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.gameTimeLeftField.Location = new Point(778, 176);
            this.gameTimeLeftField.Name = "gameTimeLeftField";
            this.gameTimeLeftField.RightToLeft = RightToLeft.Yes;
            this.gameTimeLeftField.Size = new Size(100, 19);
            this.gameTimeLeftField.TabIndex = 16;
            this.gameTimeLeftField.Text = "Unlimited";
            // 
            // turnTimeLeftField
            // 
            this.turnTimeLeftField.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.turnTimeLeftField.Location = new Point(778, 196);
            this.turnTimeLeftField.Name = "turnTimeLeftField";
            this.turnTimeLeftField.RightToLeft = RightToLeft.Yes;
            this.turnTimeLeftField.Size = new Size(100, 19);
            this.turnTimeLeftField.TabIndex = 17;
            this.turnTimeLeftField.Text = "Unlimited";
            // 
            // startGameButton
            // 
            this.startGameButton.Location = new Point(619, 220);
            this.startGameButton.Name = "startGameButton";
            this.startGameButton.Size = new Size(86, 40);
            this.startGameButton.TabIndex = 6;
            this.startGameButton.Text = "Start";
            this.startGameButton.UseVisualStyleBackColor = true;
            this.startGameButton.Click += new EventHandler(this.startGameButton_Click);
            // 
            // playerListField
            // 
            this.playerListField.Location = new Point(619, 51);
            this.playerListField.Name = "playerListField";
            this.playerListField.Size = new Size(259, 102);
            this.playerListField.TabIndex = 19;
            this.playerListField.UseCompatibleStateImageBehavior = false;
            this.playerListField.View = System.Windows.Forms.View.Details;
            // 
            // MainView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(890, 680);
            this.Controls.Add(this.playerListField);
            this.Controls.Add(this.startGameButton);
            this.Controls.Add(this.turnTimeLeftField);
            this.Controls.Add(this.gameTimeLeftField);
            this.Controls.Add(this.tilesLeftField);
            this.Controls.Add(this.turnTimeLabel);
            this.Controls.Add(this.gameTimeLabel);
            this.Controls.Add(this.tilesLeftLabel);
            this.Controls.Add(this.chatLabel);
            this.Controls.Add(this.playerListLabel);
            this.Controls.Add(this.passButton);
            this.Controls.Add(this.swapButton);
            this.Controls.Add(this.submitButton);
            this.Controls.Add(this.sendChatButton);
            this.Controls.Add(this.sendChatField);
            this.Controls.Add(this.chatWindow);
            this.Controls.Add(this.playerTilesPanel);
            this.Controls.Add(this.boardPanel);
            this.Controls.Add(this.menu);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menu;
            this.MaximizeBox = false;
            this.Name = "MainView";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BriveLor";
            this.FormClosed += new FormClosedEventHandler(this.MainView_FormClosed);
            this.KeyUp += new KeyEventHandler(this.MainView_KeyUp);
            this.KeyDown += new KeyEventHandler(this.MainView_KeyDown);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Copies of the players last given to PlayerList; AddToPlayerScore changes scores through
        /// it and UpdatePlayerList draws from it.
        /// </summary>
        private List<Player> _playerList = new List<Player>();
        /// <summary>
        /// Player drawn in bold by UpdatePlayerList; set through CurrentPlayer.
        /// </summary>
        private Player _currentPlayer;
        /// <summary>
        /// Board cells only, appended by BoardCells and searched by GetCellView; rack cells are
        /// never added, so GetCellView cannot return them.
        /// </summary>
        private List<CellView> _boardCellViews = new List<CellView>();
        /// <summary>The fonts of the player list's rows, made once and shared by every redraw</summary>
        private static readonly Font CurrentPlayerFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
        private static readonly Font PlayerFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);

        #endregion

        #region Public Events

        /// <summary>The event to determine if the user wishes to disconnect from the server or close the application</summary>
        public event EventHandler OnDisconnect;
        /// <summary>
        /// OnDisconnected and OnGameOver are raised only by the two CloseView methods; the rest are
        /// raised by the matching menu, button or key handlers, always with empty EventArgs and
        /// only when a handler is attached.
        /// </summary>
        public event EventHandler OnDisconnected;
        public event EventHandler OnGameOver;
        public event EventHandler OnWordList;
        public event EventHandler OnQuit;
        public event EventHandler OnRules;
        public event EventHandler OnAbout;
        public event EventHandler OnStart;
        public event EventHandler OnSubmit;
        public event EventHandler OnSwap;
        public event EventHandler OnPass;
        public event EventHandler OnSendChat;

        #endregion

        #region Properties

        /// <summary>Sets and updates the value of the game time left on the timer</summary>
        public int GameTimeLeft {
            // Writes straight to the label without Invoke, unlike TilesLeft, so it must be set
            // from the UI thread; the number replaces the unlimited text set in LoadResources.
            set { this.gameTimeLeftField.Text = value.ToString(); }
        }

        /// <summary>Sets and updates the value of the turn time left on the timer</summary>
        public int TurnTimeLeft {
            // Also has no Invoke, so the same UI-thread rule applies.
            set { this.turnTimeLeftField.Text = value.ToString(); }
        }

        /// <summary>Sets and updates the value of the tiles left in the bag</summary>
        public int TilesLeft {
            set {
                // Invoke blocks the caller until the UI thread has updated the label, so this can
                // be set from a network thread.
                this.Invoke((MethodInvoker)delegate {
                    this.tilesLeftField.Text = value.ToString();
                });
            }
        }

        /// <summary>Sets the chat messages</summary>
        public string Chat {
            set {
                this.Invoke((MethodInvoker)delegate {
                    // Each message is appended as its own line; nothing here clears the box, so
                    // the log grows for the life of the window.
                    this.chatWindow.Text += value + Environment.NewLine;
                    // A zero-length selection at the end moves the caret past the new text, so
                    // ScrollToCaret brings the latest message into view.
                    this.chatWindow.Select(this.chatWindow.Text.Length, 0);
                    this.chatWindow.ScrollToCaret();
                });
            }
        }

        /// <summary>Gets and sets the chat message</summary>
        public string ChatMessage {
            // Read and written without Invoke, so callers must be on the UI thread.
            get { return this.sendChatField.Text; }
            set { this.sendChatField.Text = value; }
        }

        /// <summary>Sets the list of players in the list</summary>
        public List<Player> PlayerList {
            set {
                this.Invoke((MethodInvoker)delegate {
                    // Replaces the whole list with copies of the players, so AddToPlayerScore adds
                    // to the view's own scores and never a second time to the game's players, then
                    // redraws; UpdatePlayerList's own Invoke runs at once because this code is
                    // already on the UI thread.
                    _playerList = new List<Player>();
                    foreach (Player player in value) {
                        Player copy = new Player(player.Name);
                        copy.AddToScore(player.Score);
                        _playerList.Add(copy);
                    }
                    UpdatePlayerList();
                });
            }
        }

        /// <summary>Sets the currently playing player</summary>
        public Player CurrentPlayer {
            set {
                this.Invoke((MethodInvoker)delegate {
                    // Only changes which row is bold; the whole list, scores included, is redrawn
                    // from _playerList.
                    _currentPlayer = value;
                    UpdatePlayerList();
                });
            }
        }

        /// <summary>Sets the list of cell views to the board panel</summary>
        public List<CellView> BoardCells {
            set {
                this.Invoke((MethodInvoker)delegate {
                    // Cells are added to the panel and remembered for GetCellView; a second call
                    // appends more cells rather than replacing the first set.
                    foreach (CellView cell in value) {
                        this.boardPanel.Controls.Add(cell);
                        _boardCellViews.Add(cell);
                    }
                });
            }
        }

        /// <summary>Sets the list of tile views to the form itself</summary>
        public List<TileView> BoardTiles {
            set {
                this.Invoke((MethodInvoker)delegate {
                    foreach (TileView tile in value) {
                        // Tiles go on the form, not in boardPanel, and BringToFront keeps them
                        // drawn above both panels.
                        this.Controls.Add(tile);
                        tile.BringToFront();
                        // Board tiles are fixed: dragging is turned off and the drop handler is
                        // detached, which does nothing if it was never attached, so a tile moved
                        // here from the rack stops reacting to drops.
                        tile.Draggable = false;
                        tile.DragDrop -= this.TileViewDrop;
                    }
                });
            }
        }

        /// <summary>Sets the list of tile rack cell views to the player tile panel</summary>
        public List<CellView> TileRackCells {
            set {
                this.Invoke((MethodInvoker)delegate {
                    foreach (CellView cell in value) {
                        // Rack cells are not added to _boardCellViews, so TileViewDrop finds them
                        // only through playerTilesPanel's children.
                        this.playerTilesPanel.Controls.Add(cell);
                    }
                });
            }
        }

        /// <summary>Sets the list of tile rack tile views to the form itself</summary>
        public List<TileView> TileRackTiles {
            set {
                this.Invoke((MethodInvoker)delegate {
                    foreach (TileView tile in value) {
                        this.Controls.Add(tile);
                        tile.BringToFront();
                        // Rack tiles can be dragged and report their drops to TileViewDrop.
                        tile.Draggable = true;
                        tile.DragDrop += this.TileViewDrop;
                    }
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>Loads the localized texts of the form</summary>
        private void LoadResources() {
            // Overwrites the designer's placeholder texts with localized strings, so it must run
            // after InitializeComponent.
            this.Text = Strings.MainTitle;
            this.submitButton.Text = Strings.MainSubmitButton;
            this.swapButton.Text = Strings.MainSwapButton;
            this.passButton.Text = Strings.MainPassButton;
            this.menuGame.Text = Strings.MenuGame;
            this.menuGameDisconnect.Text = Strings.MenuGameDisconnect;
            this.menuGameWordList.Text = Strings.MenuGameWordList;
            this.menuGameQuit.Text = Strings.MenuGameQuit;
            this.menuHelp.Text = Strings.MenuHelp;
            this.menuHelpRules.Text = Strings.MenuHelpRules;
            this.menuHelpAbout.Text = Strings.MenuHelpAbout;
            this.playerListLabel.Text = Strings.MainPlayerListLabel + ":";
            this.tilesLeftLabel.Text = Strings.MainTilesLeftLabel + " ";
            this.gameTimeLabel.Text = Strings.MainGameTimeLabel + " ";
            this.turnTimeLabel.Text = Strings.MainTurnTimeLabel + " ";
            this.startGameButton.Text = Strings.MainStartGameButton;
            this.chatLabel.Text = Strings.MainChatLabel + ":";
            // Adds the name and score columns in that order, 200 and 45 pixels wide;
            // UpdatePlayerList fills them with each item's text and first subitem.
            this.playerListField.Columns.Add(Strings.MainPlayerListNameHeader, 200);
            this.playerListField.Columns.Add(Strings.MainPlayerListScoreHeader, 45);
            // Both timers show the unlimited text until GameTimeLeft or TurnTimeLeft sets a
            // number.
            this.gameTimeLeftField.Text = Strings.HostGameTimeUnlimited;
            this.turnTimeLeftField.Text = Strings.HostGameTimeUnlimited;
        }

        /// <summary>Closes the form</summary>
        public void CloseViewDisconnected() {
            // Runs on the UI thread. OnDisconnected is raised before Close, and Close then fires
            // MainView_FormClosed, which also raises OnDisconnect, before Dispose releases the
            // form.
            this.Invoke((MethodInvoker)delegate {
                if (this.OnDisconnected != null)
                    this.OnDisconnected(this, new EventArgs());
                this.Close();
                this.Dispose();
            });
        }

        /// <summary>
        /// Same order as CloseViewDisconnected but with OnGameOver and without Invoke, so it must
        /// be called on the UI thread; Close still raises OnDisconnect through MainView_FormClosed.
        /// </summary>
        public void CloseViewGameOver() {
            if (this.OnGameOver != null)
                    this.OnGameOver(this, new EventArgs());
            this.Close();
            this.Dispose();
        }

        /// <summary>
        /// Linear search of the board cells by their Cell coordinates; returns the first match, or
        /// null when no cell from BoardCells has them, for example before BoardCells is set.
        /// </summary>
        public CellView GetCellView(int x, int y) {
            foreach (CellView cell in _boardCellViews) {
                if (cell.Cell.X == x && cell.Cell.Y == y)
                    return cell;
            }
            return null;
        }

        /// <summary>Shows the view passed</summary>
        public void ShowView() {
            this.Show();
        }

        /// <summary>Hides the view passed</summary>
        public void HideView() {
            this.Hide();
        }

        /// <summary>Displays only the start button if the user is hosting</summary>
        /// <param name="enabled">Whether or not to show the button</param>
        public void ShowStarting(bool enabled) {
            // Shows or hides the start button, while AllowStarting only enables or greys it out.
            this.Invoke((MethodInvoker)delegate {
                this.startGameButton.Visible = enabled;
            });
        }

        /// <summary>Allows the user to start the game</summary>
        /// <param name="enabled">Whether or not the start game button is enabled</param>
        public void AllowStarting(bool enabled) {
            this.Invoke((MethodInvoker)delegate {
                this.startGameButton.Enabled = enabled;
            });
        }

        /// <summary>Allows the user to submit a word</summary>
        /// <param name="enabled">Whether or not the submit button is enabled</param>
        public void AllowWordMove(bool enabled) {
            this.Invoke((MethodInvoker)delegate {
                this.submitButton.Enabled = enabled;
            });
        }

        /// <summary>Allows the user to swap letter tiles with the letter bag</summary>
        /// <param name="enabled">Whether or not the swap button is enabled</param>
        public void AllowSwapMove(bool enabled) {
            this.Invoke((MethodInvoker)delegate {
                this.swapButton.Enabled = enabled;
            });
        }

        /// <summary>Allows the user to forfeit their turn</summary>
        /// <param name="enabled">Whether or not the pass button is enabled</param>
        public void AllowPassMove(bool enabled) {
            this.Invoke((MethodInvoker)delegate {
                this.passButton.Enabled = enabled;
            });
        }

        /// <summary>Removes a tile view from the board</summary>
        /// <param name="tv">The tile view to remove</param>
        public void RemoveTileView(TileView tv) {
            // Tiles live in the form's own Controls, so they are removed from there; there is no
            // Invoke, so call this on the UI thread.
            this.Controls.Remove(tv);
        }

        /// <summary>Adds the score obtained to the player's total score</summary>
        public void AddToPlayerScore(Player player, int score) {
            // The player must be in the list: IndexOf uses Equals, and a missing player gives -1,
            // for which the list indexer throws ArgumentOutOfRangeException.
            int index = _playerList.IndexOf(player);
            _playerList[index].AddToScore(score);
            // Redraws so the new total shows at once.
            this.UpdatePlayerList();
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Handles the drop of a dragged rack tile. An empty cell takes the tile through its
        /// CellView property. Its own cell, or any spot outside a cell, snaps it back. An occupied
        /// rack cell snaps it back, while an occupied board cell leaves the tile untouched.
        /// </summary>
        private void TileViewDrop(object source, DragEventArgs e) {
            TileView tileView = source as TileView;
            bool inBoard = true;
            // e.X and e.Y are screen coordinates, so they are turned into board panel coordinates;
            // GetChildAtPoint returns null for points outside the panel or between cells.
            Point pt = this.boardPanel.PointToClient(new Point(e.X, e.Y));
            Control childControl = this.boardPanel.GetChildAtPoint(pt);
            if (childControl == null) {
                // The drop is not over a board cell, so the rack is tried next; inBoard is cleared
                // even if the rack finds nothing, which leads to the snap-back in the last else.
                pt = this.playerTilesPanel.PointToClient(new Point(e.X, e.Y));
                childControl = this.playerTilesPanel.GetChildAtPoint(pt);
                inBoard = false;
            }
            if (childControl is CellView) {
                CellView cell = childControl as CellView;
                // Example: a drop on an empty board cell assigns that cell; a drop on a rack cell
                // holding another tile reaches the branch where inBoard is false and snaps back.
                if (cell.Cell.Tile == null) {
                    tileView.CellView = cell;
                } else if (cell == tileView.CellView) {
                    tileView.SnapToCellView();
                } else {
                    if (!inBoard)
                        tileView.SnapToCellView();
                }
            }
            else
                tileView.SnapToCellView();
        }

        /// <summary>Updates the list of players</summary>
        private void UpdatePlayerList() {
            this.Invoke((MethodInvoker)delegate {
                // BeginUpdate and EndUpdate stop the list repainting for each item while it is
                // cleared and rebuilt from _playerList.
                this.playerListField.BeginUpdate();
                this.playerListField.Items.Clear();
                foreach (Player player in _playerList) {
                    ListViewItem item = new ListViewItem(player.Name);
                    item.SubItems.Add(player.Score.ToString());
                    // The current row is found with Equals, the same comparison AddToPlayerScore
                    // uses to locate a player.
                    if (player.Equals(_currentPlayer))
                        item.Font = CurrentPlayerFont;
                    else
                        item.Font = PlayerFont;
                    this.playerListField.Items.Add(item);
                }
                this.playerListField.EndUpdate();
            });
        }

        /// <summary>The event handler to disconnect the user from the server</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void menuGameDisconnect_Click(object sender, EventArgs e) {
            // OnDisconnect is raised here and then again by MainView_FormClosed when Close runs;
            // MainPresenter answers only the first.
            if (this.OnDisconnect != null)
                this.OnDisconnect(this, new EventArgs());
            this.Close();
            this.Dispose();
        }
        
        /// <summary>The event handler to view the word list</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void menuGameWordList_Click(object sender, EventArgs e) {
            if (this.OnWordList != null)
                this.OnWordList(this, new EventArgs());
        }

        /// <summary>The event handler to close the application</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void menuGameQuit_Click(object sender, EventArgs e) {
            // Only raises OnQuit; the window stays open unless a handler closes it.
            if (this.OnQuit != null)
                this.OnQuit(this, new EventArgs());
        }

        /// <summary>The event handler to view the help menu</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void menuHelpRules_Click(object sender, EventArgs e) {
            if (this.OnRules != null)
                this.OnRules(this, new EventArgs());
        }

        /// <summary>The event handler to view the about dialog</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void menuHelpAbout_Click(object sender, EventArgs e) {
            if (this.OnAbout != null)
                this.OnAbout(this, new EventArgs());
        }

        /// <summary>The event handler to start the game</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void startGameButton_Click(object sender, EventArgs e) {
            if (this.OnStart != null)
                this.OnStart(this, new EventArgs());
        }

        /// <summary>The event handler to submit a word move</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void submitButton_Click(object sender, EventArgs e) {
            if (this.OnSubmit != null)
                this.OnSubmit(this, new EventArgs());
        }

        /// <summary>The event handler to submit a swap tiles move</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void swapButton_Click(object sender, EventArgs e) {
            if (this.OnSwap != null)
                this.OnSwap(this, new EventArgs());
        }

        /// <summary>The event handler to pass a move</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void passButton_Click(object sender, EventArgs e) {
            if (this.OnPass != null)
                this.OnPass(this, new EventArgs());
        }

        /// <summary>The event handler to send a chat</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void sendChatButton_Click(object sender, EventArgs e) {
            if (this.OnSendChat != null)
                this.OnSendChat(this, new EventArgs());
            // Puts the cursor back in the send box after the button took focus, so the next
            // message can be typed at once.
            this.sendChatField.Focus();
        }

        /// <summary>The event to determine if an enter key was pushed</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void MainView_KeyUp(object sender, KeyEventArgs e) {
            // KeyPreview lets the form see keys first, so Enter anywhere in the window sends chat.
            // Only the exact Control modifier is excluded: Ctrl+Enter does not send, but
            // Shift+Enter and Ctrl+Shift+Enter do.
            if(e.KeyCode == Keys.Enter && e.Modifiers != Keys.Control) {
                e.Handled = true;
                if (this.OnSendChat != null)
                    this.OnSendChat(this, new EventArgs());
            }
        }

        /// <summary>The event that traps the user to make sure that they don't make the sound when they hit enter to send a chat</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void MainView_KeyDown(object sender, KeyEventArgs e) {
            // Uses the same test as MainView_KeyUp, so the key is marked handled on both press and
            // release; suppressing the key press also keeps the line break out of the send box.
            if (e.KeyCode == Keys.Enter && e.Modifiers != Keys.Control) {
                e.SuppressKeyPress = true;
            }
        }

        private void chatWindow_KeyPress(object sender, KeyPressEventArgs e) {
            // Swallowing every typed character keeps the user from typing into the chat log; new
            // text arrives through the Chat property.
            e.Handled = true;
        }

        /// <summary>The event to determine when the form is about to be violently terminated</summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The arguments of the event passed</param>
        private void MainView_FormClosed(object sender, FormClosedEventArgs e) {
            // Runs on every close, including the Close calls in the CloseView methods and the
            // Disconnect menu, so OnDisconnect subscribers see each of those paths.
            if (this.OnDisconnect != null)
                this.OnDisconnect(this, new EventArgs());
        }

        #endregion
    }
}
