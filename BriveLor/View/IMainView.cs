/*
 * Contract for the game window: callers push timers, tile count, chat, players and the board and
 * rack layouts through write-only properties, and learn of menu choices, moves, chat sends,
 * disconnects and game over through events. The Allow and ShowStarting methods switch which
 * actions the player can take.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvaFen;

namespace BriveLor.View
{
    public interface IMainView
    {
        int GameTimeLeft { set; }
        int TurnTimeLeft { set; }
        int TilesLeft { set; }
        string Chat { set; }
        /// <summary>
        /// The only property that can also be read.
        /// </summary>
        string ChatMessage { get; set; }
        List<Player> PlayerList { set; }
        Player CurrentPlayer { set; }

        /// <summary>
        /// The board and the rack are each set as a cell list plus a separate tile list.
        /// </summary>
        List<CellView> BoardCells { set; }
        List<TileView> BoardTiles { set; }

        List<CellView> TileRackCells { set; }
        List<TileView> TileRackTiles { set; }

        event EventHandler OnDisconnect;
        event EventHandler OnDisconnected;
        event EventHandler OnGameOver;

        event EventHandler OnWordList;
        event EventHandler OnQuit;
        event EventHandler OnRules;
        event EventHandler OnAbout;
        event EventHandler OnStart;
        event EventHandler OnSubmit;
        event EventHandler OnSwap;
        event EventHandler OnPass;
        event EventHandler OnSendChat;

        void CloseViewGameOver();
        void CloseViewDisconnected();
        void ShowView();
        void HideView();
        CellView GetCellView(int x, int y);
        void ShowStarting(bool enabled);
        void AllowStarting(bool enabled);
        void AllowWordMove(bool enabled);
        void AllowSwapMove(bool enabled);
        void AllowPassMove(bool enabled);
        void RemoveTileView(TileView tv);
        void AddToPlayerScore(Player player, int score);
    }
}
