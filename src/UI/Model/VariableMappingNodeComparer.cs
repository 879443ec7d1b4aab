/*
 * Orders variable mapping nodes for column sorting. The column index picks one field of each
 * node's member entry to compare, descending order negates the result, and ties fall back to the
 * exported name. Pairs that are not both VariableMappingNode compare as 0.
 */
using _3S.ElreVia.Controls.Controls;
using System.Collections;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{

    internal class VariableMappingNodeComparer : IComparer
    {
        internal VariableMappingNodeComparer(int nColumn, bool bAscending)
        {
            _nColumn = nColumn;
            _bAscending = bAscending;
        }


        public int Compare(object x, object y)
        {
            int result = 0;

            if (x is VariableMappingNode node1 && y is VariableMappingNode node2)
            {
                // An unknown column index leaves result at 0, so such a sort orders rows by
                // exported name only.
                switch (_nColumn)
                {
                    case VariableMappingTreeTableModel.COLUMNIDX_CHECKED:
                        result = node1.MemberDataTypeEntry.Checked.CompareTo(node2.MemberDataTypeEntry.Checked);
                        break;

                    case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDNAME:
                        result = node1.MemberDataTypeEntry.NameExported.CompareTo(node2.MemberDataTypeEntry.NameExported);
                        break;

                    case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE:
                        result = node1.MemberDataTypeEntry.SymbolType.CompareTo(node2.MemberDataTypeEntry.SymbolType);

                        break;

                    case VariableMappingTreeTableModel.COLUMNIDX_IECNAME:
                        result = node1.MemberDataTypeEntry.Name.CompareTo(node2.MemberDataTypeEntry.Name);

                        break;
                    case VariableMappingTreeTableModel.COLUMNIDX_IECTYPE:
                        result = node1.MemberDataTypeEntry.IecType.UserReadableName.CompareTo(node2.MemberDataTypeEntry.IecType.UserReadableName);
                        break;
                }

                // The negation happens before the tiebreak, so equal rows stay ascending by
                // exported name in either direction. Example: descending by IEC name, two rows
                // with the same IEC name exported as Y and X come out X, Y.
                if (!_bAscending)
                {
                    result = -result;
                }


                // prevent sorting up/down in expand/collapse tableview, but requires sort for exported names and update of node map
                if (result == 0)   
                {
                    var xStr = node1.MemberDataTypeEntry.NameExported;
                    var yStr = node2.MemberDataTypeEntry.NameExported;
                    result = xStr.CompareTo(yStr);
                }
            }

            return result;
        }


        private readonly int _nColumn;
        private readonly bool _bAscending;
    }
}
