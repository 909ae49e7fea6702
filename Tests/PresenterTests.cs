/*
 * Drives MainPresenter with a FakeMainView against a real Server on loopback. FakeMainView's
 * setters record what the presenter shows, and its Start, Submit, Swap, Pass, SendChat and
 * Disconnect methods raise the events a user's clicks would. Table hosts a game whose host, Ann,
 * has a presenter built with the Server and her client, while each joiner's presenter gets only a
 * client. Tests act on one window and wait until every window shows the result, since it reaches
 * each through the server. ClockTick is called by hand, one call for each second the tests count,
 * so time limits play out without real waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriveLor.Presenter;
using BriveLor.View;
using BriveLorNetworkEngine;
using EvvaFen;
using Xunit;

namespace BriveLor.Tests
{
    /// <summary>
    /// The game window as its presenter sees it, recording what it is told.
    /// </summary>
    class FakeMainView : IMainView
    {
        /// <summary>
        /// Chat lines arrive from network threads while tests read them, so the list is only
        /// touched under a lock on itself.
        /// </summary>
        public List<string> ChatLines = new List<string>();
        public List<Player> Players = new List<Player>();
        public Dictionary<string, int> Scores = new Dictionary<string, int>();
        public List<CellView> Board = new List<CellView>();
        /// <summary>
        /// Holds the presenter's own rack list, so tests see every change the presenter makes to it
        /// and can move its tiles.
        /// </summary>
        public List<TileView> Rack = new List<TileView>();
        public Player Current;
        /// <summary>
        /// -1 until the presenter sets it, which tells a count never sent apart from an empty bag.
        /// </summary>
        public int TileCount = -1;
        /// <summary>
        /// Null until the presenter sets them; with no time limits they stay null.
        /// </summary>
        public int? GameTime, TurnTime;
        public bool Starting, StartAllowed, WordAllowed, GameOver, Disconnected;

        public int GameTimeLeft { set { GameTime = value; } }
        public int TurnTimeLeft { set { TurnTime = value; } }
        public int TilesLeft { set { TileCount = value; } }
        public string Chat { set { lock (ChatLines) ChatLines.Add(value); } }
        public string ChatMessage { get; set; }
        /// <summary>
        /// Copied, so the view's list cannot change when the presenter changes the one it passed.
        /// </summary>
        public List<Player> PlayerList { set { Players = new List<Player>(value); } }
        public Player CurrentPlayer { set { Current = value; } }
        /// <summary>
        /// Cells are added to one list that GetCellView later searches by coordinates.
        /// </summary>
        public List<CellView> BoardCells { set { Board.AddRange(value); } }
        public List<TileView> BoardTiles { set { } }
        public List<CellView> TileRackCells { set { } }
        /// <summary>Keeps the presenter's own rack list the first time it is given</summary>
        public List<TileView> TileRackTiles { set { if (Rack.Count == 0) Rack = value; } }

        public event EventHandler OnDisconnect, OnDisconnected, OnGameOver, OnWordList, OnQuit, OnRules, OnAbout;
        public event EventHandler OnStart, OnSubmit, OnSwap, OnPass, OnSendChat;

        /// <summary>
        /// Each method raises its event with no null check, so the presenter must have subscribed
        /// to it beforehand.
        /// </summary>
        public void Start() { OnStart(this, EventArgs.Empty); }
        public void Submit() { OnSubmit(this, EventArgs.Empty); }
        public void Swap() { OnSwap(this, EventArgs.Empty); }
        public void Pass() { OnPass(this, EventArgs.Empty); }
        public void SendChat() { OnSendChat(this, EventArgs.Empty); }
        public void Disconnect() { OnDisconnect(this, EventArgs.Empty); }

        public bool Heard(string line) { lock (ChatLines) return ChatLines.Contains(line); }
        public int CountHeard(string line) { lock (ChatLines) return ChatLines.Count(l => l == line); }

        public void CloseViewGameOver() { GameOver = true; }
        public void CloseViewDisconnected() { Disconnected = true; }
        public void ShowView() { }
        public void HideView() { }
        public CellView GetCellView(int x, int y) { return Board.Find(c => c.Cell.X == x && c.Cell.Y == y); }
        public void ShowStarting(bool enabled) { Starting = enabled; }
        public void AllowStarting(bool enabled) { StartAllowed = enabled; }
        public void AllowWordMove(bool enabled) { WordAllowed = enabled; }
        public void AllowSwapMove(bool enabled) { }
        public void AllowPassMove(bool enabled) { }
        public void RemoveTileView(TileView tv) { }
        public void AddToPlayerScore(Player player, int score)
        {
            // Adds each reported score to the player's running total, starting at 0 for a new
            // name.
            Scores[player.Name] = (Scores.ContainsKey(player.Name) ? Scores[player.Name] : 0) + score;
        }
    }

    /// <summary>
    /// A hosted game on a loopback port with its host and joined players, each with a presenter
    /// and a view, joined as the host and join forms join them.
    /// </summary>
    class Table : IDisposable
    {
        public Server Server;
        public Dictionary<string, FakeMainView> Views = new Dictionary<string, FakeMainView>();
        public Dictionary<string, MainPresenter> Presenters = new Dictionary<string, MainPresenter>();
        public Dictionary<string, ClientTransceiver> Clients = new Dictionary<string, ClientTransceiver>();

        public Table(int gameTimeLimit, int turnTimeLimit, params string[] joiners)
        {
            int port = NetworkTests.FreePort();
            // A null password, which every client below also gives.
            Server = new Server(port, new Game("en", gameTimeLimit, turnTimeLimit), 4, null);
            Assert.True(Server.Start());
            // Ann always joins first and is the host.
            foreach (string name in new[] { "Ann" }.Concat(joiners))
            {
                ClientTransceiver client = Clients[name] = new ClientTransceiver(name, null);
                Views[name] = new FakeMainView();
                // Only the host's presenter is given the Server.
                Presenters[name] = name == "Ann" ? new MainPresenter(Views[name], Server, client) : new MainPresenter(Views[name], client);
                // Connects only after the presenter exists, so it catches the events the join
                // causes.
                client.Connect("127.0.0.1", port);
                // Waits until this client has its player and the host's window lists everyone
                // joined so far.
                NetworkTests.WaitFor(() => client.Player != null && Views["Ann"].Players.Count == Views.Count);
            }
        }

        /// <summary>Starts the game and gives the name of the first player</summary>
        public string Start()
        {
            // Only the host's window starts the game.
            Views["Ann"].Start();
            // Every window must show a full rack of 7 and a current player.
            NetworkTests.WaitFor(() => Views.Values.All(v => v.Rack.Count == 7 && v.Current != null));
            // Each game starts its first turn itself, and the server's notice of it follows.
            Thread.Sleep(300);
            // The server's game decides who plays first.
            return Server.Game.Players[0].Name;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    public class PresenterTests
    {
        [Fact]
        public void StartDealsEveryRackAndEnablesMovesForThePlayerWhoseTurnItIs()
        {
            using (Table table = new Table(0, 0, "Bo"))
            {
                FakeMainView host = table.Views["Ann"];
                // Only the host's window offers to start the game.
                Assert.True(host.Starting);
                Assert.True(host.StartAllowed);
                Assert.False(table.Views["Bo"].Starting);

                string first = table.Start();

                // Two racks of 7 leave 84 tiles, which every window must show.
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.TileCount == 84));
                foreach (var named in table.Views)
                {
                    Assert.False(named.Value.Starting);
                    Assert.Equal(first, named.Value.Current.Name);
                    // Only the window of the player whose turn it is allows a word move.
                    Assert.Equal(named.Key == first, named.Value.WordAllowed);
                }
                table.Presenters["Ann"].ClockTick(null, EventArgs.Empty);
                Assert.Null(host.GameTime);
                // With no time limits a tick sets no time on the view.
                Assert.Null(host.TurnTime);
            }
        }

        /// <summary>
        /// Puts the first rack tiles that spell a word the dictionary does (or does not) hold on
        /// the board across from the given cell, and submits them.
        /// </summary>
        private static string SubmitWord(FakeMainView view, Dictionary dictionary, bool real, int x, int y)
        {
            // Tries every ordered pair of distinct rack tiles, first letter then second, until the
            // two-letter word's presence in the dictionary matches real, then places the pair at
            // (x,y) and (x+1,y) and submits.
            foreach (TileView first in view.Rack)
            {
                foreach (TileView second in view.Rack.Where(t => t != first))
                {
                    string word = first.Tile.Letter + second.Tile.Letter;
                    // Lowercased, because the dictionary is checked in lowercase elsewhere, as
                    // with "cat".
                    if (dictionary.CheckWord(word.ToLower()) == real)
                    {
                        first.CellView = view.GetCellView(x, y);
                        second.CellView = view.GetCellView(x + 1, y);
                        view.Submit();
                        return word;
                    }
                }
            }
            throw new InvalidOperationException("no such word in the rack");
        }

        [Fact]
        public void SubmittedWordsAreScoredOrDeniedOnEveryWindow()
        {
            using (Table table = new Table(0, 0, "Bo"))
            {
                string first = table.Start();
                string second = first == "Ann" ? "Bo" : "Ann";
                Dictionary dictionary = table.Server.Game.Dictionary;

                string word = SubmitWord(table.Views[first], dictionary, true, 7, 7);
                // The scored line has the form "name: WORD(score)." and has to reach every window.
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.ChatLines.Any(l => l.StartsWith(first + ": " + word + "("))));
                int score = table.Server.Game.GetPlayerFromName(first).Score;
                Assert.True(score > 0);
                Assert.All(table.Views.Values, v => Assert.True(v.Heard(first + ": " + word + "(" + score + ").")));
                Assert.All(table.Views.Values, v => Assert.Equal(score, v.Scores[first]));
                // The mover's rack is filled back to 7 and the turn passes to the other player.
                NetworkTests.WaitFor(() => table.Views[first].Rack.Count == 7 && table.Views[first].Current.Name == second);

                FakeMainView denied = table.Views[second];
                // The bottom-left corner, away from the word already on the centre.
                string bad = SubmitWord(denied, dictionary, false, 0, 14);
                // The denial line quotes the bad word and counts the moves submitted so far.
                string line = second + ": Denied: Bad word “" + bad + "” not submitted, total submitted: 1.";
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.Heard(line) && v.Current.Name == first));
                Assert.Equal(7, denied.Rack.Count);
                Assert.Equal(7, denied.Rack.Select(t => t.CellView).Distinct().Count());
                // After a denial all seven tiles are back on seven different rack cells, none on
                // the board, and the board square stays empty.
                Assert.All(denied.Rack, t => Assert.False(t.CellView.IsBoard));
                Assert.Null(denied.GetCellView(0, 14).Cell.Tile);
                // A denied move gives no score.
                Assert.False(denied.Scores.ContainsKey(second));
            }
        }

        [Fact]
        public void SwapPassAndChatReachEveryWindow()
        {
            using (Table table = new Table(0, 0, "Bo"))
            {
                string first = table.Start();
                string second = first == "Ann" ? "Bo" : "Ann";
                FakeMainView swapper = table.Views[first];
                List<TileView> given = swapper.Rack.Take(2).ToList();
                // Tiles are marked for swapping by moving them onto board cells.
                given[0].CellView = swapper.GetCellView(3, 3);
                given[1].CellView = swapper.GetCellView(4, 3);
                swapper.Swap();
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.Heard(first + ": *Swaps 2 tiles*.")));
                NetworkTests.WaitFor(() => swapper.Rack.Count == 7 && swapper.Current.Name == second);
                // A given-away tile is not in the refilled rack.
                Assert.DoesNotContain(given[0], swapper.Rack);

                table.Views[second].Pass();
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.Heard(second + ": *Passes*.") && v.Current.Name == first));

                // An empty message sends nothing; after "hello" the box is cleared and no window
                // hears a bare "Bo: " line.
                table.Views["Bo"].ChatMessage = "";
                table.Views["Bo"].SendChat();
                table.Views["Bo"].ChatMessage = "hello";
                table.Views["Bo"].SendChat();
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.Heard("Bo: hello")));
                Assert.Equal("", table.Views["Bo"].ChatMessage);
                Assert.All(table.Views.Values, v => Assert.DoesNotContain("Bo: ", v.ChatLines));
            }
        }

        [Fact]
        public void ATilePlayedAgainAfterADenialLeavesTheSquareItWasDeniedOn()
        {
            using (Table table = new Table(0, 0, "Bo"))
            {
                string first = table.Start();
                string second = first == "Ann" ? "Bo" : "Ann";
                Dictionary dictionary = table.Server.Game.Dictionary;
                FakeMainView view = table.Views[first];
                SubmitWord(view, dictionary, false, 7, 7);
                // Waits for the denied rack to be whole again and for the other window to show its
                // own turn.
                NetworkTests.WaitFor(() => view.Rack.Count == 7 && table.Views[second].Current.Name == second);
                TileView denied = view.Rack.Last();

                // The other player now covers (7,7) and (8,7) with a real word.
                string word = SubmitWord(table.Views[second], dictionary, true, 7, 7);
                NetworkTests.WaitFor(() => view.ChatLines.Any(l => l.StartsWith(second + ": " + word + "(")) && view.Current.Name == first);

                denied.CellView = view.GetCellView(0, 0);
                // Moving a rack tile to (0,0) and submitting must leave the other player's tiles
                // on (7,7) and (8,7), checked at once without waiting.
                view.Submit();
                Assert.NotNull(view.GetCellView(7, 7).Cell.Tile);
                Assert.NotNull(view.GetCellView(8, 7).Cell.Tile);
                NetworkTests.WaitFor(() => view.Current.Name == second);
            }
        }

        [Fact]
        public void TheHostsClosedWindowIsNotClosedAgainByItsOwnClientButJoinersAre()
        {
            using (Table table = new Table(0, 0, "Bo"))
            {
                bool hostClientClosed = false;
                table.Clients["Ann"].OnDisconnect += () => hostClientClosed = true;
                // The host leaving closes its own client, and the joiner's window is closed as
                // disconnected, while the host's window is not told so.
                table.Views["Ann"].Disconnect();
                NetworkTests.WaitFor(() => hostClientClosed && table.Views["Bo"].Disconnected);
                Assert.False(table.Views["Ann"].Disconnected);
            }
        }

        [Fact]
        public void PlayersComingAndGoingAreFollowed()
        {
            using (Table table = new Table(0, 0, "Bo", "Cy"))
            {
                FakeMainView host = table.Views["Ann"];
                // Each newcomer is welcomed in chat, and the last to join sees all three players
                // in joining order.
                NetworkTests.WaitFor(() => host.Heard("Hello Bo… Welcome to the game!") && table.Views["Bo"].Heard("Hello Cy… Welcome to the game!"));
                Assert.Equal(new[] { "Ann", "Bo", "Cy" }, table.Views["Cy"].Players.Select(p => p.Name));

                table.Views["Bo"].Disconnect();
                // A leaving player is said goodbye to in the remaining windows and dropped from
                // their lists.
                NetworkTests.WaitFor(() => host.Heard("bye, Bo! See you!!!") && table.Views["Cy"].Heard("bye, Bo! See you!!!"));
                Assert.Equal(new[] { "Ann", "Cy" }, host.Players.Select(p => p.Name));
            }
        }

        [Fact]
        public void TimeLimitsCountDownPassTheTurnOnceAndEndTheGame()
        {
            // A game limit of 2 and a turn limit of 1, both counted in minutes of ticks.
            using (Table table = new Table(2, 1, "Bo"))
            {
                string first = table.Start();
                string pass = first + ": *Passes*.";
                for (int second = 1; second <= 60; second++)
                {
                    foreach (MainPresenter presenter in table.Presenters.Values)
                    {
                        presenter.ClockTick(null, EventArgs.Empty);
                    }
                    if (second == 59)
                    {
                        // After 59 ticks the 1-minute turn still shows 1 and the 2-minute game
                        // shows 2.
                        Assert.All(table.Views.Values, v => Assert.Equal(1, v.TurnTime));
                        Assert.All(table.Views.Values, v => Assert.Equal(2, v.GameTime));
                    }
                }
                NetworkTests.WaitFor(() => table.Views.Values.All(v => v.Heard(pass) && v.Current.Name != first));
                // At the sixtieth tick the turn runs out; each window hears one pass although
                // every presenter ticked, and the game then shows 1 left.
                Assert.All(table.Views.Values, v => Assert.Equal(1, v.CountHeard(pass)));
                Assert.All(table.Views.Values, v => Assert.Equal(1, v.GameTime));
                Assert.All(table.Views.Values, v => Assert.False(v.GameOver));

                for (int second = 61; second <= 120; second++)
                {
                    foreach (MainPresenter presenter in table.Presenters.Values)
                    {
                        presenter.ClockTick(null, EventArgs.Empty);
                    }
                }
                // After 120 ticks the 2-minute game is over on every window.
                Assert.All(table.Views.Values, v => Assert.True(v.GameOver));
            }
        }
    }
}
