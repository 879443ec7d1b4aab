/*
 * Orders symbol set nodes for column sorting. The column index picks one field of each node's item
 * to compare, descending order negates the result, and ties fall back to the name. Pairs where
 * either object is not an IecSymbolSetNode compare as 0.
 */
using System.Collections;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecSymbolSetNodeComparer : IComparer
    {
        internal IecSymbolSetNodeComparer(int nColumn, bool bAscending)
        {
            _nColumn = nColumn;
            _bAscending = bAscending;
        }


        public int Compare(object x, object y)
        {
            int result = 0;
            if (x is IecSymbolSetNode node1 && y is IecSymbolSetNode node2)
            {
                // The access rights column and any unknown index give 0, so such rows are ordered by name only.
                switch (_nColumn)
                {
                    case IecSymbolSetTreeTableModel.COLUMNIDX_NAME:
                        result = node1.SymbolSetItem.Name.CompareTo(node2.SymbolSetItem.Name);
                        break;
                    case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                        result = node1.SymbolSetItem.FullPath.CompareTo(node2.SymbolSetItem.FullPath);
                        break;
                    case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                        result = node1.SymbolSetItem.IecType.UserReadableName.CompareTo(node2.SymbolSetItem.IecType.UserReadableName);
                        break;
                    case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                        result = node1.SymbolSetItem.SymbolType.CompareTo(node2.SymbolSetItem.SymbolType);
                        break;
                    case IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT:
                        result = node1.SymbolSetItem.Comment.CompareTo(node2.SymbolSetItem.Comment);
                        break;
                        // COLUMNIDX_ACCESSRIGHTS not needed, no sorting in updated typenames
                }

                if (!_bAscending)
                {
                    result = -result;
                }

                // The tiebreak runs after the sign flip, so names stay ascending even in
                // descending mode. Example: descending by IEC type, two INT rows named B and A
                // come out A then B.
                if (result == 0)   // name is used as last resolver for equal entries
                {
                    var xStr = node1.SymbolSetItem.Name;
                    var yStr = node2.SymbolSetItem.Name;
                    result = xStr.CompareTo(yStr);
                }
            }

            return result;
        }


        private readonly int _nColumn;
        private readonly bool _bAscending;
    }
}
