using System;
using System.Collections;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    internal class AlarmGroupSetTreeTableNodeComparer : IComparer
    {
        private readonly int m_columnIndex;
        private readonly bool m_ascending;

        #region Constructor    
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableNodeComparer"/> class.
        /// </summary>
        private AlarmGroupSetTreeTableNodeComparer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableNodeComparer"/> class.
        /// </summary>
        /// <param name="alarmGroupSetTreeTableNodeComparer">An instance of <see cref="AlarmGroupSetTreeTableNodeComparer"/>.</param>
        private AlarmGroupSetTreeTableNodeComparer(AlarmGroupSetTreeTableNodeComparer alarmGroupSetTreeTableNodeComparer)
            :
            this()
        {
        }

        internal AlarmGroupSetTreeTableNodeComparer(int columnIndex, bool ascending)
        {
            m_columnIndex = columnIndex;
            m_ascending = ascending;
        }
        #endregion Constructor

        #region IComparer Members

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>Less than zero: x is less than y;
        /// Zero: x equals y;
        /// Greater than zero: x is greater than y
        /// </returns>
        public int Compare(object x, object y)
        {
            // Anything that is not a node becomes null and is ordered as null below.
            return Compare(x as AlarmGroupSetTreeTableNode, y as AlarmGroupSetTreeTableNode);
        }

        private int Compare(AlarmGroupSetTreeTableNode x, AlarmGroupSetTreeTableNode y)
        {
            int nResult;
            // Nulls sort first in ascending order. Because the sign is flipped after this, they
            // sort last in descending order.
            if (x == null && y == null)
                nResult = 0;
            else if (x == null)
                nResult = -1;
            else if (y == null)
                nResult = 1;
            else if (x == y)
                nResult = 0;
            else if (m_columnIndex == AlarmGroupSetTreeTableModel.COLUMNIDX_NAME)
            {
                // Case and culture are ignored, so "Ag1" and "ag1" compare as equal and their
                // relative order depends on the sort.
                nResult = string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // Only reached for a column other than the name column; the model always sorts by
                // name.
                nResult = x.ObjectGuid.CompareTo(y.ObjectGuid);
            }
           
            // Negating works because string.Compare and Guid.CompareTo never return int.MinValue.
            nResult = m_ascending ? nResult : -nResult;

            return nResult;
        }
        #endregion
    }
}
