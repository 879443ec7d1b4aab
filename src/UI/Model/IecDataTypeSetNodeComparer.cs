/*
 * Orders data-type set nodes for one column. Column 0 compares symbol types and column 2 compares
 * the IEC types' readable names, with the result negated for a descending sort. Any tie, and every
 * other column, falls back to an ascending symbol-type comparison. Arguments that are not both
 * IecDataTypeSetNode compare as equal.
 */
using System.Collections;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecDataTypeSetNodeComparer : IComparer
    {
        private readonly int _nColumn;
        private readonly bool _bAscending;

        internal IecDataTypeSetNodeComparer(int nColumn, bool bAscending)
        {
            _nColumn    = nColumn;
            _bAscending = bAscending;
        }

        public int Compare(object x, object y)
        {
            var iResult = 0;
            // If either argument is of another type the result stays 0.
            if (x is IecDataTypeSetNode aNode1 && y is IecDataTypeSetNode aNode2)
            {
                switch (_nColumn)
                {
                    case 0:
                        iResult = aNode1.DataTypeEntry.SymbolType.CompareTo(aNode2.DataTypeEntry.SymbolType);
                        break;
                    case 2:
                        iResult = aNode1.DataTypeEntry.IecType.UserReadableName.CompareTo(aNode2.DataTypeEntry.IecType.UserReadableName);
                        break;
                }

                if (!_bAscending)
                {
                    iResult = -iResult;
                }

                // The tie-break is never reversed. For example, with a descending sort on column
                // 2, two nodes with the same IEC name and symbol types "a" and "b" get -1, so "a"
                // still comes first.
                if (iResult == 0)
                {
                    var stSymbolType1 = aNode1.DataTypeEntry.SymbolType;
                    var stSymbolType2 = aNode2.DataTypeEntry.SymbolType;
                    iResult = stSymbolType1.CompareTo(stSymbolType2);
                }
            }

            return iResult;
        }
    }
}
