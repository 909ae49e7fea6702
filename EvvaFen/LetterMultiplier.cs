/*
 * Marks a multiplier that Word.CalculateScore applies to the tile on its cell alone.
 */
using System;

namespace EvvaFen
{
    [Serializable]
    public class LetterMultiplier : Multiplier
    {
        public LetterMultiplier(int factor)
            : base(factor)
        {
        }
    }
}
