/*
 * Holds one array dimension with inclusive bounds, shown in the debugger as [lower..upper].
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    [DebuggerDisplay("[{LowerBorder}..{UpperBorder}]")]
    internal sealed class ArrayIndexRange
    {
        internal ArrayIndexRange(long lLowerBorder, long lUpperBorder)
        {
            LowerBorder = lLowerBorder;
            UpperBorder = lUpperBorder;
        }

        internal long LowerBorder { get; private set; }

        internal long UpperBorder { get; private set; }

        /// <summary>
        /// Both bounds count, so [1..10] gives 10 and [0..0] gives 1.
        /// </summary>
        internal long CountPossibleAccesses { get { return (UpperBorder - LowerBorder) + 1; } }
    }
}
