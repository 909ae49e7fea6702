/*
 * Connects an IMainView to a game client and, for the host, to a Server. It turns view events into
 * chat, moves and game control, and turns client and game events into updates of the board, rack,
 * player list, chat and timers. The three constructors chain so that each adds to the one before
 * it. GameCreated must run before any game event, since it subscribes to those events and builds
 * the board and rack cells. The rack lists, _lastWordMove and the two countdowns are shared by the
 * move handlers, the turn handlers and the once-a-second clock.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Configuration;
using BriveLor.View;
using EvvaFen;
using BriveLorNetworkEngine;
using BriveLor.Properties;

namespace BriveLor.Presenter
{
    class MainPresenter
    {
        private IMainView _view;
        private Server _server;
        private ClientTransceiver _client;
        /// <summary>
        /// Eight rack slots built in GameCreated. A slot whose Cell.Tile is null counts as free and
        /// is filled by TilesReceived in slot order.
        /// </summary>
        private List<CellView> _tileRack;
        /// <summary>
        /// TileViews the local player holds. This includes tiles dragged onto board cells, until
        /// MoveSubmit or MoveSwap takes them out.
        /// </summary>
        private List<TileView> _tilesInRack;
        /// <summary>
        /// Latest count from OnTileCountChanged, read by NewPlayerTurn to decide whether swapping
        /// is offered.
        /// </summary>
        private int _tilesLeft;
        /// <summary>
        /// TileViews of the last submitted word. MoveSubmit fills it, and PlayerMoveDenied uses it
        /// to return those tiles to the rack.
        /// </summary>
        private List<TileView> _lastWordMove = new List<TileView>();
        /// <summary>
        /// Ticks every second on the UI thread, where the view's time fields must be set.
        /// </summary>
        private Timer _clock = new Timer();
        /// <summary>
        /// Seconds left in the game. ClockTick counts down only while this is above zero, so zero
        /// means no countdown.
        /// </summary>
        private int _gameSecondsLeft;
        /// <summary>
        /// Seconds left in the current turn. It is reset at the start of every turn and counts down
        /// only while above zero.
        /// </summary>
        private int _turnSecondsLeft;
        /// <summary>
        /// True while the current turn belongs to this client's player. Only then does a turn
        /// timeout send a pass.
        /// </summary>
        private bool _isLocalTurn;

        /// <summary>
        /// Every other constructor chains here. All three move buttons start disabled until
        /// NewPlayerTurn enables them. The clock starts at once, but ClockTick does nothing until a
        /// countdown is set.
        /// </summary>
        public MainPresenter(IMainView view)
        {
            _view = view;
            _view.OnAbout += new EventHandler(ShowAbout);
            _view.OnRules += new EventHandler(ShowRules);
            _view.OnDisconnect += new EventHandler(Disconnect);
            _view.OnQuit += new EventHandler(ExitProgram);
            _view.OnWordList += new EventHandler(ShowWordList);
            _view.OnStart += new EventHandler(StartGame);
            _view.OnSubmit += new EventHandler(MoveSubmit);
            _view.OnPass += new EventHandler(MovePass);
            _view.OnSwap += new EventHandler(MoveSwap);
            _view.OnSendChat += new EventHandler(SendChat);
            _view.AllowWordMove(false);
            _view.AllowSwapMove(false);
            _view.AllowPassMove(false);
            _view.Chat = Strings.MainChatHostGameWelcomeMessage;
            _clock.Interval = 1000;
            _clock.Tick += new EventHandler(ClockTick);
            _clock.Start();
        }

        /// <summary>
        /// For a player who joins another's game. ShowStarting(false) hides the start control
        /// because only the host can start.
        /// </summary>
        public MainPresenter(IMainView view, ClientTransceiver client)
            : this(view)
        {
            _client = client;
            _client.OnDisconnect += new DisconnectedHandler(ClientDisconnected);
            _client.OnChatReceived += new ChatReceivedHandler(ChatReceived);
            _client.OnGameCreated += new GameCreatedHandler(GameCreated);
            _client.OnTileCountChanged += new TileCountChangedHandler(UpdateTileCount);
            _view.ShowStarting(false);
        }

        /// <summary>
        /// The chained constructors run first, so ShowStarting(true) here replaces the false set by
        /// the client constructor. Starting stays disabled until PlayerJoined sees a second player.
        /// </summary>
        public MainPresenter(IMainView view, Server server, ClientTransceiver client)
            : this(view, client)
        {
            _server = server;
            _view.ShowStarting(true);
            _view.AllowStarting(false);
            PlayerHosts();
        }

        /// <summary>
        /// Runs when the client's game exists. The game's events can only be subscribed from here,
        /// since _client.Game is read only now.
        /// </summary>
        private void GameCreated(ClientTransceiver client)
        {
            _client.Game.OnPlayerJoin += new PlayerJoinedHandler(PlayerJoined);
            _client.Game.OnPlayerLeave += new PlayerLeaveHandler(PlayerLeft);
            _client.Game.OnPlayerNameChanged += new PlayerNameChanged(NameChanged);
            _client.Game.OnGameStart += new GameStartHandler(GameStarted);
            _client.Game.OnTilesReceived += new TilesReceivedHandler(TilesReceived);
            _client.Game.OnPlayerMoveStart += new PlayerMoveStartHandler(NewPlayerTurn);
            _client.Game.OnPlayerMoveAccepted += new PlayerMoveEndHandler(PlayerMoved);
            _client.Game.OnPlayerMoveDenied += new PlayerMoveDeniedHandler(PlayerMoveDenied);
            _view.PlayerList = _client.Game.Players;
            List<CellView> boardCells = new List<CellView>();

            // Board cells are flattened row by row into one list for the view.
            foreach (List<Cell> row in _client.Game.Board.Cells)
            {
                foreach (Cell cell in row)
                {
                    boardCells.Add(new CellView(cell, true));
                }
            }
            _view.BoardCells = boardCells;

            _tileRack = new List<CellView>();
            // Eight rack slots with X from 0 to 7 and Y 0. Each new game starts with an empty rack
            // list.
            for (int i = 0; i<8; i++)
            {
                _tileRack.Add(new CellView(new Cell(i, 0)));
            }
            _view.TileRackCells = _tileRack;
            _tilesInRack = new List<TileView>();
        }

        private void GameStarted(List<Player> playerList)
        {
            _view.ShowStarting(false);
            // The limit is in minutes. For example, 30 gives 1800 seconds for ClockTick to count
            // down.
            _gameSecondsLeft = _client.Game.GameTimeLimit * 60;
        }

        private void TilesReceived(Player player, List<Tile> tiles)
        {
            // Tiles dealt to other players are not shown.
            if (player.Equals(_client.Player))
            {
                foreach (Tile tile in tiles)
                {
                    // Each tile goes into the first free slot and marks it taken, so the next tile
                    // takes the following free slot. A tile that finds no free slot is not placed.
                    foreach (CellView cell in _tileRack)
                    {
                        if (cell.Cell.Tile == null)
                        {
                            cell.Cell.Tile = tile;
                            _tilesInRack.Add(new TileView(tile, cell));
                            break;
                        }
                    }
                }
                _view.TileRackTiles = _tilesInRack;
            }
        }

        private void NewPlayerTurn(Player player, int timeLimit)
        {
            _view.CurrentPlayer = player;
            // Turn limit in minutes, converted to seconds. This restarts the turn countdown for
            // every turn, local or not.
            _turnSecondsLeft = timeLimit * 60;
            _isLocalTurn = _client.Player.Equals(player);
            if (_isLocalTurn)
            {
                _view.AllowPassMove(true);
                // Swap is offered only while the tile count last reported is above zero.
                if (_tilesLeft > 0)
                {
                    _view.AllowSwapMove(true);
                }
                _view.AllowWordMove(true);
            }
            else
            {
                _view.AllowPassMove(false);
                _view.AllowSwapMove(false);
                _view.AllowWordMove(false);
            }
        }

        private void PlayerMoved(Move playerMove)
        {
            if (playerMove is PassMove)
            {
                _view.Chat = string.Format(Strings.MainChatPlayerPassMoveMessage, playerMove.Player.Name) + ".";
            }
            else if (playerMove is SwapMove)
            {
                _view.Chat = string.Format(Strings.MainChatPlayerSwapMoveMessage, playerMove.Player.Name, (playerMove as SwapMove).Tiles.Count) + ".";
            }
            else if (playerMove is WordMove)
            {
                WordMove wordMove = playerMove as WordMove;

                // The local player's tiles are already on the board from MoveSubmit, so only other
                // players' tiles are placed. Each goes to the board cell named by its tile's Cell.
                if (!wordMove.Player.Equals(_client.Player))
                {
                    List<TileView> tileLst = new List<TileView>();

                    foreach (Tile tile in wordMove.Tiles)
                    {
                        tileLst.Add(new TileView(tile, _view.GetCellView(tile.Cell.X, tile.Cell.Y)));
                    }
                    _view.BoardTiles = tileLst;
                }

                // Sums the word scores and lists each word upper-cased with its score. For
                // example, words cat(5) and at(2) give "CAT(5), AT(2)", and 7 is added to the
                // player's score.
                int score = 0;
                string wordsMsg = "";
                foreach (Word word in wordMove.Words)
                {
                    score += word.Score;
                    wordsMsg += word.ToString().ToUpper() + "(" + word.Score + ")";
                    if (wordMove.Words.Count > 1 && wordMove.Words.IndexOf(word) < wordMove.Words.Count - 1)
                    {
                        wordsMsg += ", ";
                    }
                }
                _view.Chat = string.Format(Strings.MainChatPlayerSubmitMoveMessage, playerMove.Player.Name, wordsMsg) + ".";
                _view.AddToPlayerScore(wordMove.Player, score);
            }
        }

        /// <summary>
        /// The reason string is combined with "SubmitMoveDenied" to form a resource key in
        /// BriveLor.Properties.Strings, which is given the words the dictionary refused and the
        /// number of words the move formed.
        /// </summary>
        private void PlayerMoveDenied(string reason, Move playerMove)
        {
            // Reads the denial text from the Strings resources of this assembly.
            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager
                ("BriveLor.Properties.Strings", System.Reflection.Assembly.GetExecutingAssembly());
            // The reason picks the message, so each reason needs a matching resource entry.
            string errorMessage = resManager.GetString(reason+"SubmitMoveDenied");
            WordMove wordMove = playerMove as WordMove;
            List<string> badWords = new List<string>();
            // Refused words are found again with the local game's dictionary, for use in the
            // message.
            foreach (Word word in wordMove.Words)
            {
                if (!_client.Game.Dictionary.CheckWord(word.ToString()))
                {
                    badWords.Add(word.ToString().ToUpper());
                }
            }
            _view.Chat = playerMove.Player.Name + ": " + string.Format(errorMessage, string.Join(", ", badWords), wordMove.Words.Count);

            // Only the player who was denied gets tiles back; other clients only show the message.
            if (playerMove.Player.Equals(_client.Player))
            {
                CellView foundCell;
                // Each tile of the denied word moves to the first rack slot whose Cell.Tile is
                // null and rejoins _tilesInRack.
                foreach(TileView tile in _lastWordMove)
                {
                    foundCell =null;
                    foreach(CellView cell in _tileRack)
                    {
                        if(cell.Cell.Tile == null)
                        {
                            foundCell =cell;
                            break;
                        }
                    }
                    if(foundCell!=null)
                    {
                        tile.CellView = foundCell;
                        _tilesInRack.Add(tile);                        
                        
                    }                
                }
                // The view gets the returned tiles first. The list is then emptied for the next
                // submit.
                _view.TileRackTiles = _lastWordMove;
                _lastWordMove.Clear();
            }
        }

        private void ChatReceived(String message, Player source)
        {
            // Chat lines are prefixed with the sender's name.
            _view.Chat = source.Name + ": " + message;
        }

        private void NameChanged()
        {
            _view.PlayerList = _client.Game.Players;
        }

        private void UpdateTileCount(int tileCount)
        {
            // Kept for NewPlayerTurn, which offers swapping only while this is above zero.
            _tilesLeft = tileCount;
            _view.TilesLeft = tileCount;
        }

        private void ClientDisconnected()
        {
            // The view closes when the connection drops. Disconnect removes this handler before a
            // deliberate disconnect.
            _view.CloseViewDisconnected();
        }

        private void PlayerHosts()
        {
            // Shows the host's address at index 2 of the local host's addresses, with the server
            // port.
            IPAddress[] localIps = Dns.GetHostAddresses(Dns.GetHostName());

            try
            {
                // With fewer than three addresses, indexing throws, and the method returns without
                // the external address lookup.
                _view.Chat = string.Format(Strings.MainChatInternalIP, localIps[2], _server.Port);
            }
            catch (IndexOutOfRangeException)
            {
                return;
            }

            UTF8Encoding utf8 = new UTF8Encoding();
            WebClient checker = new WebClient();
            // The external address is the UTF-8 text downloaded from the URL in the
            // ExternalIPService app setting.
            string globalIp = utf8.GetString(checker.DownloadData(ConfigurationManager.AppSettings["ExternalIPService"]));
            _view.Chat = string.Format(Strings.MainChatExternalIP, globalIp);
            _view.Chat = Strings.MainChatCopyIP+".";

        }

        private void PlayerJoined(Player player)
        {
            _view.Chat = string.Format(Strings.MainChatPlayerJoinMessage, player.Name);
            _view.PlayerList = _client.Game.Players;
            // Only the host has a server, so only the host's start control is enabled here, once
            // the server's game holds more than one player.
            if (_server != null)
            {
                if (_server.Game.Players.Count > 1)
                {
                    _view.AllowStarting(true);
                }
            }
        }

        /// <summary>
        /// As in PlayerJoined, the host can start only while the server's game has more than one
        /// player, so a host left alone can no longer start.
        /// </summary>
        private void PlayerLeft(Player player)
        {
            _view.Chat = string.Format(Strings.MainChatPlayerLeftMessage, player.Name);
            _view.PlayerList = _client.Game.Players;
            if (_server != null)
            {
                if (_server.Game.Players.Count > 1)
                {
                    _view.AllowStarting(true);
                }
                else
                {
                    _view.AllowStarting(false);
                }
            }
        }


        /// <summary>
        /// A host stops the server. A joining client only disconnects itself. The view raises this
        /// as it closes, so the client's own closing notice, which follows, no longer reaches it.
        /// The Disconnect menu raises it before the close as well, so it is heard once.
        /// </summary>
        private void Disconnect(object source, EventArgs e)
        {
            // Stopping the clock first means no tick can fire a pass or a game-over after
            // disconnecting.
            _clock.Stop();
            // Removing with a new delegate works because delegates are equal when they have the
            // same target and method.
            _view.OnDisconnect -= new EventHandler(Disconnect);
            _client.OnDisconnect -= new DisconnectedHandler(ClientDisconnected);
            if (_server != null)
            {
                _server.Stop();
            }
            else
            {
                _client.Disconnect();
            }
        }

        /// <summary>
        /// Counts down the game and the turn that have a time limit, showing the minutes left. A
        /// turn that runs out is passed, through the server, by the player whose turn it is; a game
        /// that runs out is over.
        /// </summary>
        internal void ClockTick(object source, EventArgs e)
        {
            if (_turnSecondsLeft > 0)
            {
                _turnSecondsLeft--;
                // Rounds up to whole minutes. For example, 61 seconds shows 2, 60 shows 1 and 0
                // shows 0.
                _view.TurnTimeLeft = (_turnSecondsLeft + 59) / 60;
                // Only the client whose turn it is sends the pass, so a timeout leads to one pass.
                if (_turnSecondsLeft == 0 && _isLocalTurn)
                {
                    MovePass(this, e);
                }
            }
            if (_gameSecondsLeft > 0)
            {
                _gameSecondsLeft--;
                // Uses the same rounding up as the turn time.
                _view.GameTimeLeft = (_gameSecondsLeft + 59) / 60;
                if (_gameSecondsLeft == 0)
                {
                    // The clock is stopped before the view closes, so no later tick touches it.
                    _clock.Stop();
                    _view.CloseViewGameOver();
                }
            }
        }

        private void ShowWordList(object source, EventArgs e)
        {
            // The word list follows the current game's language.
            WordListView wordList = new WordListView(_client.Game.Language);
            wordList.Show();
        }

        private void ExitProgram(object source, EventArgs e)
        {
            // Disconnect is called directly so the server stops, or the client disconnects, before
            // the application exits.
            Disconnect(this, null);
            Application.Exit();
        }

        private void ShowRules(object source, EventArgs e)
        {
            RulesView rulesView = new RulesView();
            rulesView.Show();
        }


        private void ShowAbout(object source, EventArgs e)
        {
            AboutView aboutView = new AboutView();
            aboutView.Show();
        }

        private void StartGame(object source, EventArgs e)
        {
            // Only the host enables the start control, and only the host constructor sets _server.
            _server.Game.StartGame(null);
        }

        private void SendChat(object source, EventArgs e)
        {
            // Empty messages are not sent. The input box is cleared after each send.
            if (_view.ChatMessage != "")
            {
                _client.SendChat(_view.ChatMessage);
                _view.ChatMessage = "";
            }
        }

        /// <summary>
        /// Tiles from the rack that now sit on a board cell form the word. Each one's Tile.Cell
        /// already names that board cell, as TileView.CellView keeps it, and the same TileViews are
        /// kept in _lastWordMove so PlayerMoveDenied can send them back to the rack.
        /// </summary>
        private void MoveSubmit(object source, EventArgs e)
        {
            WordMove move = new WordMove(_client.Player);
            // Cleared so that only this submit's tiles can be returned on denial.
            _lastWordMove.Clear();

            foreach (TileView tile in _tilesInRack)
            {
                if (tile.CellView.IsBoard)
                {
                    move.AddTile(tile.Tile);
                    _lastWordMove.Add(tile);
                }
            }
            _view.BoardTiles = _lastWordMove;

            // Each submitted tile is found again in _tilesInRack before it is removed, because
            // every removal shifts the later indices. For example, with tiles at positions 2 and
            // 5, removing 2 moves the other to 4, and the fresh search finds it there.
            foreach (Tile tile in move.Tiles)
            {
                int foundIndex = 0;
                foreach (TileView tv in _tilesInRack)
                {
                    if (tv.Tile == tile)
                    {
                        foundIndex = _tilesInRack.IndexOf(tv);                        
                    }
                    
                }
                _tilesInRack.RemoveAt(foundIndex);
            }

            // The move is sent after the local lists are updated. PlayerMoved then reports
            // acceptance, or PlayerMoveDenied returns the tiles.
            _client.SendMove(move);
        }

        /// <summary>
        /// Also sent by ClockTick when the local player's turn runs out.
        /// </summary>
        private void MovePass(object source, EventArgs e)
        {
            PassMove move = new PassMove(_client.Player);
            _client.SendMove(move);
        }

        private void MoveSwap(object source, EventArgs e)
        {
            List<Tile> tilesToSwap = new List<Tile>();
            
            // The tiles to swap are the ones the player has placed on board cells. Clearing those
            // cells' Tile frees the board positions.
            foreach(TileView tileView in _tilesInRack)
            {
                if(tileView.CellView.IsBoard)
                {
                    tilesToSwap.Add(tileView.Tile);
                    tileView.CellView.Cell.Tile = null;
                }
            }

            // Each swapped tile is removed from the view and from the rack list. The search is
            // repeated for the same index-shifting reason as in MoveSubmit.
            foreach (Tile tile in tilesToSwap)
            {
                int foundIndex = 0;
                foreach (TileView tv in _tilesInRack)
                {
                    if (tv.Tile == tile)
                    {
                        foundIndex = _tilesInRack.IndexOf(tv);
                        _view.RemoveTileView(tv);
                    }

                }
                _tilesInRack.RemoveAt(foundIndex);
            }

            SwapMove move = new SwapMove(_client.Player, tilesToSwap);
            _client.SendMove(move);
        }

    }
}
