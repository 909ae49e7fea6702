/*
 * Holds a bonus factor and the word that claimed it; Game.MakeMove sets Owner to the first word
 * covering the cell, and Word.CalculateScore applies the factor only for that owner.
 */
using System;

namespace EvvaFen
{
    [Serializable]
    public class Multiplier
    {
        #region Variables
        private int _factor;
        private Word _owner; 
        #endregion

        #region Properties
        public int Factor
        {
            get { return _factor; }
        }

        public Word Owner
        {
            get { return _owner; }
            set { _owner = value; }
        } 
        #endregion

        #region Constructors

        public Multiplier(int factor)
        {
            _factor = factor;
            _owner = null;
        } 
        #endregion
    }
}
