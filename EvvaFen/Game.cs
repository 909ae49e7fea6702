/*
 * Runs one game session: it owns the tile bag, board, dictionary, turn order and move history, and
 * reports each change through public delegate fields that callers assign. The expected sequence is
 * construction with a language, which selects the tile and dictionary resources, then AddPlayer
 * calls, then StartGame to fix the turn order and start the game timer, then one MakeMove per
 * turn. Each of the three move kinds handled by MakeMove ends in SwitchTurn, which advances
 * _currentPlayer and announces the next player. A word move is accepted only if every word it
 * forms is in the dictionary; its tiles are then copied onto the board, the mover is scored, and
 * refill tiles are sent. Every delegate is invoked only when it is non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace EvvaFen
{
    #region Delegates Definitions
    public delegate void PlayerNameChanged();

    public delegate void GameStartHandler(List<Player> playerOrder);

    public delegate void GameOverHandler();

    public delegate void PlayerJoinedHandler(Player joinedPlayer);

    public delegate void PlayerLeaveHandler(Player leftPlayer);

    public delegate void PlayerMoveStartHandler(Player currentPlayer, int turnTimeLimit);

    public delegate void PlayerMoveEndHandler(Move playerMove);

    public delegate void PlayerMoveDeniedHandler(string reason, Move playerMove);

    public delegate void TilesSendHandler(Player player, List<Tile> newTiles);
    public delegate void TilesReceivedHandler(Player player, List<Tile> newTiles);
    #endregion

    public class Game
    {
        #region Variables
        private TileBag _tileBag;
        private List<Player> _players;
        private Board _board;
        private List<Move> _moves;
        /// <summary>
        /// Index into _players of whoever has the turn; it starts at 0.
        /// </summary>
        private int _currentPlayer;


        private string _language;
        private int _gameTimeLimit;
        /// <summary>
        /// Measured in minutes, given the conversion to milliseconds where the timers are built;
        /// the constructor overwrites this initial value.
        /// </summary>
        private int _turnTimeLimit = 2;
        private Dictionary _dictionary;
        #endregion

        #region Delegates

        /// <summary>
        /// These are delegate fields rather than events, so assigning with = replaces any earlier
        /// handler, while += combines handlers.
        /// </summary>
        public GameStartHandler OnGameStart;

        public GameOverHandler OnGameOver;

        public PlayerJoinedHandler OnPlayerJoin;

        public PlayerLeaveHandler OnPlayerLeave;

        public PlayerNameChanged OnPlayerNameChanged;

        public PlayerMoveStartHandler OnPlayerMoveStart;

        public PlayerMoveEndHandler OnPlayerMoveAccepted;

        public PlayerMoveDeniedHandler OnPlayerMoveDenied;
        /// <summary>
        /// Raised by AddTilesToPlayer once tiles have actually been added to a player's rack.
        /// </summary>
        public TilesReceivedHandler OnTilesReceived;

        /// <summary>
        /// Raised whenever the game draws tiles for a player; the tiles are only handed to the
        /// handler, not stored on the Player.
        /// </summary>
        public TilesSendHandler OnTilesSend;

        #endregion

        #region Properties

        public List<Player> Players
        {
            get { return _players; }
            set { _players = value; }
        }

        public Board Board
        {
            get { return _board; }
        }

        public string Language
        {
            get { return _language; }
        }

        public int GameTimeLimit
        {
            get { return _gameTimeLimit; }
        }

        public int TurnTimeLimit
        {
            get { return _turnTimeLimit; }
        }

        public Dictionary Dictionary
        {
            get { return _dictionary; }
        }

        public int TileCount
        {
            // Counts the tiles still in the bag, not those on racks or on the board.
            get { return _tileBag.TileBagCount; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Reads three embedded resources; a language of "en" selects tiles_en.xml and
        /// dictionary_en.txt, while the board is the standard one whatever the language.
        /// </summary>
        public Game(string language, int gameTimeLimit, int turnTimeLimit)
        {
            _language = language;
            _gameTimeLimit = gameTimeLimit;
            _turnTimeLimit = turnTimeLimit;
            _tileBag = new TileBag("tiles_" + language + ".xml");
            _board = new Board();
            _players = new List<Player>();
            _moves = new List<Move>();
            _dictionary = new Dictionary("dictionary_" + language + ".txt");
        }
        #endregion

        #region Methods

        /// <summary>
        /// With a null order, players are drawn at random one at a time into a new list, and each
        /// is sent seven tiles as drawn; with a list given, that list becomes the order as it is
        /// and no tiles are sent here.
        /// </summary>
        public void StartGame(List<Player> newOrder)
        {
            if (newOrder == null)
            {
                newOrder = new List<Player>();
                while (_players.Count > 0)
                {
                    Random random = new Random();
                    int index = random.Next(_players.Count);
                    // GetTiles returns null when the bag holds fewer than seven tiles.
                    var tiles = _tileBag.GetTiles(7);
                    if (OnTilesSend != null)
                    {
                        OnTilesSend(_players[index], tiles);
                    }
                    newOrder.Add(_players[index]);
                    // This empties _players as the loop runs; the assignment below installs the
                    // new order.
                    _players.RemoveAt(index);
                }
            }
            _players = newOrder;

            if (_gameTimeLimit > 0)
            {
                // Minutes to milliseconds: a limit of 30 gives 1,800,000 ms.
                Timer gameLimitTimer = new Timer(_gameTimeLimit * 60 * 1000);
                gameLimitTimer.Elapsed += GameTimeLimitReached;
                // The game is over once.
                gameLimitTimer.AutoReset = false;
                gameLimitTimer.Start();
            }

            if (OnGameStart != null)
            {
                OnGameStart(_players);
            }

            if (OnPlayerMoveStart != null)
            {
                // _currentPlayer is not reset here, so a new game begins with the first player in
                // the order.
                OnPlayerMoveStart(_players[_currentPlayer], _turnTimeLimit);
            }
        }

        /// <summary>
        /// Runs on the timer's thread and only announces the end through OnGameOver; MakeMove still
        /// accepts moves afterwards.
        /// </summary>
        private void GameTimeLimitReached(object sender, ElapsedEventArgs e)
        {
            if (OnGameOver != null)
            {
                OnGameOver();
            }
            
        }

        /// <summary>
        /// Dispatches on the move's runtime type; a move that is none of the three handled kinds is
        /// ignored, and the turn does not change.
        /// </summary>
        public void MakeMove(Move playerMove)
        {
            if (playerMove is WordMove)
            {
                WordMove wordMove = playerMove as WordMove;
                // IdentifyWords walks outward from each tile's own Cell through that cell's
                // neighbor links, so the words found depend on the board those cells belong to,
                // which need not be _board; tiles are copied onto _board only after the words
                // pass.
                wordMove.Words = IdentifyWords(wordMove);
                bool allCorrect = true;

                // Every word is checked even after one fails; a single miss rejects the whole
                // move.
                foreach (Word word in wordMove.Words)
                {
                    bool isCorrect = _dictionary.CheckWord(word.ToString());
                    if (!isCorrect)
                    {
                        allCorrect = false;
                    }
                }
                if (allCorrect)
                {
                    foreach (Tile tile in wordMove.Tiles)
                    {
                        // Looking the cell up by coordinates maps the tile onto this game's own
                        // board; the Tile.Cell setter also clears the tile from whatever cell it
                        // was on before.
                        Cell cell = _board.GetCellAt(tile.Cell.X, tile.Cell.Y);
                        cell.Tile = tile;
                        tile.Cell = cell;
                    }

                    foreach (Word word in wordMove.Words)
                    {
                        List<Cell> cells = new List<Cell>();
                        foreach (Cell cell in word.Cells)
                        {
                            // The board's own cells replace the word's cells so that scoring reads
                            // board multipliers and tiles. The first word, in list order, to reach
                            // an unowned multiplier claims it; later words through the same cell,
                            // and all later moves, score that square without the bonus.
                            Cell newCell = _board.GetCellAt(cell.X, cell.Y);
                            if (newCell.Multiplier != null && newCell.Multiplier.Owner == null)
                            {
                                newCell.Multiplier.Owner = word;
                            }
                            cells.Add(newCell);
                        }
                        foreach (Cell cell in cells)
                        {
                            // IndexOf matches by coordinates, and cells was built in the same
                            // order as word.Cells, so each board cell lands at the position of the
                            // cell it replaces.
                            word.Cells[cells.IndexOf(cell)] = cell;
                        }
                    }
                    foreach (Word word in wordMove.Words)
                    {
                        // Each word is scored on its own and every score is added to the mover's
                        // total, so a tile shared by two words counts in both.
                        word.CalculateScore();
                        _players.ElementAt<Player>(_currentPlayer).AddToScore(word.Score);
                    }
                    // Refills as many tiles as were placed, or fewer when the bag runs low; none
                    // when it is empty.
                    List<Tile> newTiles = GetNewTiles(wordMove.Tiles.Count);
                    if (OnTilesSend != null)
                    {
                        OnTilesSend(_players.ElementAt<Player>(_currentPlayer), newTiles);
                    }
                    // Only accepted word moves enter the history; a denied move is not recorded,
                    // but the turn still passes.
                    _moves.Add(wordMove);
                    if (OnPlayerMoveAccepted != null)
                    {
                        OnPlayerMoveAccepted(wordMove);
                    }
                }
                else
                {
                    if (OnPlayerMoveDenied != null)
                    {
                        OnPlayerMoveDenied("BadWords", wordMove);
                    }
                }
                // The turn passes whether the words were accepted or denied.
                SwitchTurn();
                return;
            }

            if (playerMove is SwapMove)
            {
                SwapMove swapMove = playerMove as SwapMove;
                // When the bag cannot cover the swap, the player gets the same tiles back.
                List<Tile> tiles = SwapTiles(swapMove);
                if (OnTilesSend != null)
                {
                    OnTilesSend(_players.ElementAt<Player>(_currentPlayer), tiles);
                }
                // A swap is recorded as accepted even when the bag was too small and the player
                // got the same tiles back.
                _moves.Add(swapMove);
                if (OnPlayerMoveAccepted != null)
                {
                    OnPlayerMoveAccepted(swapMove);
                }
                SwitchTurn();
                return;
            }

            if (playerMove is PassMove)
            {
                // A pass changes nothing on the board or in the bag; it is only recorded and
                // announced.
                PassMove passMove = playerMove as PassMove;     
                _moves.Add(passMove);
                if (OnPlayerMoveAccepted != null)
                {
                    OnPlayerMoveAccepted(passMove);
                }
                SwitchTurn();
                return;
            }
        }

        /// <summary>
        /// Wraps past the last player: with three players, index 2 goes back to 0.
        /// </summary>
        private void SwitchTurn()
        {
            _currentPlayer++;
            if (_currentPlayer >= _players.Count)
            {
                _currentPlayer = 0;
            }

            if (OnPlayerMoveStart != null)
            {
                OnPlayerMoveStart(_players[_currentPlayer], _turnTimeLimit);
            }

            if (TurnTimeLimit > 0)
            {
                // Minutes to milliseconds, as for the game timer.
                Timer turnLimitTimer = new Timer(_turnTimeLimit * 60 * 1000);
                turnLimitTimer.Elapsed += TurnTimeLimitReached;
            }
        }

        private void TurnTimeLimitReached(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// For each placed tile, builds the full horizontal run and the full vertical run through
        /// its cell, and drops single-cell runs. Word.Equals compares cells in any order, so a run
        /// reached from several tiles is listed once. Example: tiles at (3,7), (4,7) and (5,7) with
        /// nothing above or below each yield the same three-cell horizontal word, added once, while
        /// their vertical runs have length 1 and are dropped.
        /// </summary>
        private List<Word> IdentifyWords(WordMove playerMove)
        {
            List<Word> words = new List<Word>();
            foreach (Tile newTile in playerMove.Tiles)
            {
                Word horizontalWord = new Word(); 
                horizontalWord.Append(newTile.Cell);
                // Walking left prepends and walking right appends, so cells end up in reading
                // order.
                horizontalWord.BuildWord(newTile.Cell, Cell.LEFT);
                horizontalWord.BuildWord(newTile.Cell, Cell.RIGHT);
                if (horizontalWord.Length() > 1 && !words.Contains(horizontalWord))
                {
                    words.Add(horizontalWord);
                }

                Word verticalWord = new Word(); 
                verticalWord.Append(newTile.Cell);
                verticalWord.BuildWord(newTile.Cell, Cell.UP);
                verticalWord.BuildWord(newTile.Cell, Cell.DOWN);
                if (verticalWord.Length() > 1 && !words.Contains(verticalWord))
                {
                    words.Add(verticalWord);
                }
            }

            return words;
        }

        /// <summary>
        /// Swaps only when the bag holds at least as many tiles as are returned. Replacements are
        /// drawn before the old tiles go back, so the player cannot draw their own tiles again;
        /// swapping three tiles with two left in the bag hands the same three back.
        /// </summary>
        private List<Tile> SwapTiles(SwapMove playerMove)
        {
            if (_tileBag.TileBagCount >= playerMove.Tiles.Count)
            {
                List<Tile> newTiles = _tileBag.GetTiles(playerMove.Tiles.Count);
                _tileBag.AddTiles(playerMove.Tiles);
                return newTiles;
            }
            return playerMove.Tiles;
        }

        /// <summary>
        /// Clamps the request to what is left so the bag does not return null for a short draw;
        /// an empty bag gives an empty list.
        /// </summary>
        private List<Tile> GetNewTiles(int amount)
        {
            if (_tileBag.TileBagCount < amount)
            {
                amount = _tileBag.TileBagCount;
            }
            if (amount > 0)
            {
                List<Tile> newTiles = _tileBag.GetTiles(amount);
                return newTiles;
            }
            return new List<Tile>();
        }

        /// <summary>
        /// Appends after any existing players; StartGame's random ordering draws from this list.
        /// </summary>
        public void AddPlayer(Player player)
        {
            _players.Add(player);

            if (OnPlayerJoin != null)
            {
                OnPlayerJoin(player);
            }
        }

        /// <summary>
        /// The turn stays with the player who has it: one leaving before that player moves the
        /// index back, and an index past the end of the order wraps to the first player.
        /// </summary>
        public void RemovePlayer(Player player)
        {
            // IndexOf and Remove use Player.Equals, which compares names, so any Player with a
            // matching name removes the listed one.
            int index = _players.IndexOf(player);
            if (_players.Remove(player))
            {
                // With order A, B, C and C to play (index 2), B leaving drops the index to 1,
                // which still points at C.
                if (index < _currentPlayer)
                {
                    _currentPlayer--;
                }
                if (_currentPlayer >= _players.Count)
                {
                    _currentPlayer = 0;
                }
                if (OnPlayerLeave != null)
                {
                    OnPlayerLeave(player);
                }
            }
        }

        /// <summary>
        /// Renames every player with the old name and raises the delegate once per rename; since
        /// players compare by name, this also changes which players count as equal.
        /// </summary>
        public void ChangePlayerName(string oldName, string newName)
        {
            foreach (Player player in _players)
            {
                if (player.Name == oldName)
                {
                    player.Name = newName;
                    if (OnPlayerNameChanged != null)
                    {
                        OnPlayerNameChanged();
                    }
                }

            }

        }

        /// <summary>
        /// Returns the first player in turn order with that name, or null when none matches.
        /// </summary>
        public Player GetPlayerFromName(string name)
        {
            foreach (Player player in _players)
            {
                if (player.Name == name)
                {
                    return player;
                }

            }

            return null;
        }

        /// <summary>
        /// Matches by name through Player.Equals, so tiles go to the listed player with that name
        /// rather than necessarily the object passed in; if several share the name, each gets the
        /// same tile list.
        /// </summary>
        public void AddTilesToPlayer(Player player, List<Tile> tiles)
        {
            foreach (Player someplayer in _players)
            {
                if (someplayer.Equals(player))
                {
                    someplayer.AddTiles(tiles);
                    if (OnTilesReceived != null)
                    {
                        OnTilesReceived(someplayer, tiles);
                    }
                }
            }
        }
        #endregion
    }
}
