/*
 * Tests the game engine directly, with no network: building the board, bag and dictionary,
 * dealing, the game time limit, scoring and placing words, denying unknown words, swaps, passes, a
 * player leaving and an empty bag. Word builds a WordMove from a string of letters laid across or
 * down from one cell. Started makes a game with no time limits, adds the named players, starts it
 * and hands back the players in the game's own turn order. Each test subscribes to the game's
 * events after starting, so its handlers record only what its own moves cause.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using EvvaFen;
using Xunit;

namespace BriveLor.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Places a word's tiles on cells of the given board, as the player's own board holds them
        /// before the move crosses to the server's game.
        /// </summary>
        internal static WordMove Word(Player player, Board board, int x, int y, bool across, string letters, params int[] values)
        {
            WordMove move = new WordMove(player);
            for (int i = 0; i < letters.Length; i++)
            {
                // A letter with no matching entry in values counts 1 point, so Word(..., "CAT")
                // with no values gives three tiles worth 1 each.
                Tile tile = new Tile(letters[i].ToString(), values.Length > i ? values[i] : 1);
                // Across moves x with each letter and keeps y; down keeps x and moves y, so CAT
                // across from (7,7) lands on (7,7), (8,7) and (9,7). Tests that pass a new Board
                // expect the game to place the tiles on its own board at the same coordinates.
                tile.Cell = board.GetCellAt(across ? x + i : x, across ? y : y + i);
                move.AddTile(tile);
            }
            return move;
        }

        internal static Game Started(string language, out List<Player> order, params string[] names)
        {
            // Both limits are zero here; the timed test passes 1 as the first limit and expects
            // the game to end about a minute later.
            Game game = new Game(language, 0, 0);
            foreach (string name in names)
            {
                game.AddPlayer(new Player(name));
            }
            order = null;
            game.StartGame(null);
            // The order is read only after StartGame, and it is copied so that removing a player
            // from the game later does not shift the indices the tests use.
            order = new List<Player>(game.Players);
            return game;
        }

        [Theory]
        [InlineData("en")]
        [InlineData("sv")]
        public void NewGameBuildsBoardBagAndDictionaryAndDealsSevenTiles(string language)
        {
            Game game = new Game(language, 0, 0);
            Assert.Equal(15, game.Board.Cells.Count);
            Assert.All(game.Board.Cells, row => Assert.Equal(15, row.Count));
            Assert.Equal(61, game.Board.Cells.SelectMany(row => row).Count(cell => cell.Multiplier != null));
            Assert.IsType<WordMultiplier>(game.Board.GetCellAt(0, 0).Multiplier);
            Assert.Equal(3, game.Board.GetCellAt(0, 0).Multiplier.Factor);
            Assert.IsType<WordMultiplier>(game.Board.GetCellAt(7, 7).Multiplier);
            Assert.IsType<LetterMultiplier>(game.Board.GetCellAt(5, 1).Multiplier);
            // A fresh bag holds 98 tiles; dealing two racks of 7 leaves 98 - 14 = 84, as checked
            // below.
            Assert.Equal(98, game.TileCount);
            Assert.True(game.Dictionary.CheckWord(language == "en" ? "cat" : "katt"));

            var dealt = new Dictionary<string, int>();
            Player first = null;
            game.OnTilesSend += (player, tiles) => dealt[player.Name] = tiles.Count;
            game.OnPlayerMoveStart += (player, limit) => first = player;
            game.AddPlayer(new Player("Ann"));
            game.AddPlayer(new Player("Bo"));
            game.StartGame(null);

            Assert.Equal(7, dealt["Ann"]);
            Assert.Equal(7, dealt["Bo"]);
            Assert.Equal(84, game.TileCount);
            // The first turn goes to whoever stands first in the game's player list after
            // starting.
            Assert.Same(game.Players[0], first);
        }

        [Fact]
        public void AGameWithATimeLimitIsOverWhenItRunsOut()
        {
            Game game = new Game("en", 1, 0);
            game.AddPlayer(new Player("Ann"));
            bool over = false;
            game.OnGameOver += () => over = true;
            Stopwatch watch = Stopwatch.StartNew();
            game.StartGame(null);
            // Polls for up to 70 seconds, so a game that never ends fails the assert instead of
            // hanging the run.
            while (!over && watch.Elapsed.TotalSeconds < 70)
            {
                Thread.Sleep(100);
            }
            Assert.True(over);
            // A limit of 1 has to end the game between 59 and 65 seconds after StartGame.
            Assert.InRange(watch.Elapsed.TotalSeconds, 59, 65);
        }

        [Fact]
        public void AcceptedWordIsPlacedScoredRefilledAndPassesTheTurn()
        {
            List<Player> order;
            Game game = Started("en", out order, "Ann", "Bo");
            List<Tile> refill = null;
            Player next = null;
            game.OnTilesSend += (player, tiles) => refill = tiles;
            game.OnPlayerMoveStart += (player, limit) => next = player;

            // Row 0 from the corner: triple word at 0 and 7, double letter at 3 (the O), so the
            // word factors add up to 6: (1+3+1+2*1+1+1+1+1) * 6 = 66.
            game.MakeMove(Word(order[0], new Board(), 0, 0, true, "ABSOLUTE", 1, 3, 1, 1, 1, 1, 1, 1));

            Assert.Equal("B", game.Board.GetCellAt(1, 0).Tile.Letter);
            Assert.Equal(66, order[0].Score);
            // All eight played tiles are replaced, even though a dealt rack holds seven.
            Assert.Equal(8, refill.Count);
            Assert.Same(order[1], next);
        }

        [Fact]
        public void MultiplierCountsOnceForTheFirstWordThatCoversIt()
        {
            List<Player> order;
            Game game = Started("en", out order, "Ann", "Bo");
            // CAT on the centre scores (3 + 1 + 1) * 2 = 10, using the centre's word multiplier.
            game.MakeMove(Word(order[0], game.Board, 7, 7, true, "CAT", 3, 1, 1));
            Assert.Equal(10, order[0].Score);

            // CATS reuses the centre's double word, which CAT already owns.
            game.MakeMove(Word(order[1], game.Board, 10, 7, true, "S", 1));
            // The S placed at (10,7) on the game's own board makes CATS: 3 + 1 + 1 + 1 = 6, with
            // no doubling.
            Assert.Equal(6, order[1].Score);
        }

        [Fact]
        public void WordNotInTheDictionaryIsDeniedPlacesNothingAndPassesTheTurn()
        {
            List<Player> order;
            Game game = Started("en", out order, "Ann", "Bo");
            string reason = null;
            Player next = null;
            game.OnPlayerMoveDenied += (why, move) => reason = why;
            game.OnPlayerMoveStart += (player, limit) => next = player;

            // With no values every tile is worth 1; the word is expected to be missing from the
            // dictionary.
            game.MakeMove(Word(order[0], new Board(), 7, 7, true, "XQZ"));

            Assert.Equal("BadWords", reason);
            Assert.Null(game.Board.GetCellAt(7, 7).Tile);
            Assert.Equal(0, order[0].Score);
            // A denied move still ends the mover's turn.
            Assert.Same(order[1], next);
        }

        [Fact]
        public void SwapGivesAsManyTilesPassOnlyPassesAndTurnsCycle()
        {
            List<Player> order;
            Game game = Started("en", out order, "Ann", "Bo", "Cy");
            List<Tile> swapped = null;
            var turns = new List<Player>();
            game.OnTilesSend += (player, tiles) => swapped = tiles;
            game.OnPlayerMoveStart += (player, limit) => turns.Add(player);

            game.MakeMove(new SwapMove(order[0], new List<Tile> { new Tile("A", 1), new Tile("B", 3) }));
            Assert.Equal(2, swapped.Count);
            // Three racks leave 98 - 21 = 77 tiles, and the count stays at 77 after the swap, so
            // the two given tiles went back into the bag.
            Assert.Equal(77, game.TileCount);
            // Cleared so the passes below can be shown to send no tiles.
            swapped = null;
            game.MakeMove(new PassMove(order[1]));
            game.MakeMove(new PassMove(order[2]));

            Assert.Null(swapped);
            // The turn moves to order[1], then order[2], then wraps back to order[0].
            Assert.Equal(new[] { order[1], order[2], order[0] }, turns);
            Assert.All(order, player => Assert.Equal(0, player.Score));
        }

        [Fact]
        public void PlayerLeavingBeforeTheCurrentOneLeavesTheTurnWhereItWas()
        {
            List<Player> order;
            Game game = Started("en", out order, "Ann", "Bo", "Cy");
            game.MakeMove(new PassMove(order[0]));
            game.MakeMove(new PassMove(order[1]));
            // After two passes order[2] holds the turn; removing order[0], who sits before it,
            // must leave order[2] as the mover, and the 10 points below show its word was
            // accepted.
            game.RemovePlayer(order[0]);

            game.MakeMove(Word(order[2], new Board(), 7, 7, true, "CAT", 3, 1, 1));

            Assert.Equal(10, order[2].Score);
        }

        [Fact]
        public void EmptyBagRefillsNothingAndAnUncoveredSwapGivesTheTilesBack()
        {
            List<Player> order;
            // Fourteen racks of 7 use all 98 tiles, so the bag starts empty.
            Game game = Started("en", out order, Enumerable.Range(1, 14).Select(i => "P" + i).ToArray());
            Assert.Equal(0, game.TileCount);
            List<Tile> sent = null;
            game.OnTilesSend += (player, tiles) => sent = tiles;

            game.MakeMove(Word(order[0], new Board(), 7, 7, true, "CAT"));
            // With an empty bag the word is accepted but the refill list is empty.
            Assert.Empty(sent);

            var returned = new List<Tile> { new Tile("Q", 10) };
            game.MakeMove(new SwapMove(order[1], returned));
            // With no tiles to give, the swap sends back the very list it was handed, and the bag
            // stays empty.
            Assert.Same(returned, sent);
            Assert.Equal(0, game.TileCount);
        }
    }
}
