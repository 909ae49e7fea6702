/*
 * A move that changes nothing; Game.MakeMove only records it, announces it and passes the turn.
 */
using System;

namespace EvvaFen
{
    [Serializable]
    public class PassMove : Move
    {
        #region Constructors
        public PassMove(Player player)
            : base(player)
        {
        } 
        #endregion
    }
}
