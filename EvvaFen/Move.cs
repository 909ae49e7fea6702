/*
 * Records which player made a move; the player is set once at construction and only read
 * afterwards.
 */
using System;

namespace EvvaFen
{
    /// <summary>
    /// Runtime serialization of a Move also writes the private _player field, so Player must be
    /// serializable too.
    /// </summary>
    [Serializable]
    public class Move
    {
        private Player _player;
        public Player Player
        {
            get { return _player; }
        }
        public Move(Player player)
        {
            this._player = player;
        }
    }
}
