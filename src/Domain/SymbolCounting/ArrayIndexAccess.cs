/*
 * Walks through every index combination of a multi-dimensional array in order, like an odometer.
 * The last dimension changes fastest, and each dimension carries into the one before it when it
 * goes past its upper bound. The iteration starts from the lower bounds, which Reset also
 * restores. The caller is expected to test HasNext before each MoveNext and read GetCurrIndex as
 * it goes. The class can also report the total number of combinations and the first and last index
 * as bracketed text.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    internal sealed class ArrayIndexAccess
    {
        private readonly List<long> _lstAccess;
        private readonly List<ArrayIndexRange> _lstIndexRanges;

        internal ArrayIndexAccess(IEnumerable<ArrayIndexRange> indexRanges)
        {
            _lstAccess = new List<long>();
            _lstIndexRanges = new List<ArrayIndexRange>();
            _lstIndexRanges.AddRange(indexRanges);
            Reset();
        }

        /// <summary>
        /// Puts every dimension back on its lower bound, for example [1..2],[0..1] gives [1,0].
        /// </summary>
        internal void Reset()
        {
            _lstAccess.Clear();
            foreach (ArrayIndexRange indexRange in _lstIndexRanges)
            {
                _lstAccess.Add(indexRange.LowerBorder);
            }
        }

        /// <summary>
        /// True while any dimension is still below its upper bound. So it becomes false only once
        /// the current combination is the last one, for example at [2,1] for [1..2],[0..1].
        /// </summary>
        internal bool HasNext()
        {
            for (int iCurrIndex = 0; iCurrIndex < _lstIndexRanges.Count; iCurrIndex++)
            {
                if (_lstAccess[iCurrIndex] < _lstIndexRanges[iCurrIndex].UpperBorder)
                {
                    return true;//there is still a chance that we find some valid access
                }
            }

            return false;//there is no possible access
        }

        internal void MoveNext()
        {
            MoveNext(_lstAccess.Count - 1);//start with last (lowest) index
        }

        /// <summary>
        /// Carry step: a dimension at its upper bound goes back to its lower bound, and the
        /// dimension before it moves on. For [1..2],[0..1], the sequence [1,1] becomes [2,0].
        /// </summary>
        private void MoveNext(int iIndexToMove)
        {
            if (_lstAccess[iIndexToMove] < _lstIndexRanges[iIndexToMove].UpperBorder)
            {
                _lstAccess[iIndexToMove]++;
            }
            else
            {
                _lstAccess[iIndexToMove] = _lstIndexRanges[iIndexToMove].LowerBorder;
                if (0 < iIndexToMove)
                {
                    MoveNext(iIndexToMove - 1);
                }
            }
        }

        internal string GetCurrIndex()
        {
            return TraverseAllListElements(iIndex => _lstAccess[iIndex].ToString());
        }

        /// <summary>
        /// No dimensions gives 0. Otherwise the result is the product of the counts, for example 2
        /// × 2 = 4. The product is computed in long and then narrowed to int.
        /// </summary>
        internal int GetCountIndexAccesses()
        {
            if (!_lstIndexRanges.Any()) return 0;

            long lCount = 1;
            foreach (ArrayIndexRange indexRange in _lstIndexRanges)
            {
                lCount *= indexRange.CountPossibleAccesses;
            }
            return (int)lCount;
        }

        internal string GetFirstPossibleIndexAccess()
        {
            return TraverseAllListElements(iIndex => _lstIndexRanges[iIndex].LowerBorder.ToString());
        }

        internal string GetLastPossibleIndexAccess()
        {
            return TraverseAllListElements(iIndex => _lstIndexRanges[iIndex].UpperBorder.ToString());
        }

        /// <summary>
        /// Joins one value per dimension into bracketed, comma-separated text, such as "[1,0]".
        /// With no dimensions the result is "[]".
        /// </summary>
        private string TraverseAllListElements(GenericListTraversingAction action)
        {
            StringBuilder sbRes = new StringBuilder();
            sbRes.Append("[");
            for (int iIndex = 0; iIndex < _lstIndexRanges.Count; ++iIndex)
            {
                if (0 < iIndex)
                {
                    sbRes.Append(",");
                }
                sbRes.Append(action(iIndex));
            }
            sbRes.Append("]");
            return sbRes.ToString();
        }

        private delegate string GenericListTraversingAction(int iIndex);
    }
}
