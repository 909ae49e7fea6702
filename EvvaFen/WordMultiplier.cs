/*
 * Marks a multiplier that Word.CalculateScore applies to the whole word's total.
 */
using System;

namespace EvvaFen
{
    [Serializable]
    public class WordMultiplier : Multiplier
    {
        public WordMultiplier(int factor)
            : base(factor)
        {
        }
    }
}
