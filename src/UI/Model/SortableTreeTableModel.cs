/*
 * Base for tree-table models that can be sorted by column; derived types supply the comparer
 * through CreateComparer. SortByColumn sorts the whole tree from the sentinel. On success it shows
 * an ascending or descending icon on the chosen column header and remembers the column and
 * direction. ReSort replays that remembered sort. SetTreeTableView must run first for the header
 * icons to appear.
 */
using _3S.ElreVia.Controls.Controls;
using System.Collections;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public abstract class SortableTreeTableModel : AbstractTreeTableModel
    {

        /// <summary>
        /// -1 means no sort has been applied yet, so ReSort does nothing.
        /// </summary>
        internal virtual int LastSortedColumn { get; private set; } = -1;

        internal bool LastSortedAscending { get; private set; } = true;

        protected TreeTableView _treeTableView;



        /// <summary>
        /// derived type has to apply own column renderers and editors
        /// </summary>
        /// <param name="ttv"></param>
        public virtual void SetTreeTableView(TreeTableView ttv)
        {
            _treeTableView = ttv;
            // Image index 0 must be the ascending icon and 1 the descending one, because
            // PassSortOrderToTreeTableView picks icons by these indexes.
            ImageList il = new System.Windows.Forms.ImageList();
            il.Images.Add(APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "ELREVIA.IecSymbolPublishing.Resources.Ascending.ico"));
            il.Images.Add(APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "ELREVIA.IecSymbolPublishing.Resources.Descending.ico"));
            _treeTableView.SmallImageList = il;
        }


        internal void SortByColumn(int nColumn, bool bAscending)
        {
            IComparer comparer = CreateComparer(nColumn, bAscending);
            // Column and direction are remembered only when sorting actually ran, which requires a
            // comparer and at least one root.
            if (Sort(comparer))
            {
                // visualize the sort order at the column
                PassSortOrderToTreeTableView(nColumn, bAscending);
                LastSortedColumn = nColumn;  // is used to re-sort after inserting new items (node map) 
                LastSortedAscending = bAscending;
            }
        }

        /// <summary>
        /// Returns false without sorting when the tree has no roots or the comparer is null; the
        /// base CreateComparer returns null.
        /// </summary>
        internal bool Sort(IComparer comparer)
        {
            var sentinel = UnderlyingModel.Sentinel;
            if (sentinel.HasChildren && null != comparer)
            {
                Sort(sentinel, false, comparer);
                return true;
            }

            return false;
        }

        internal void ReSort()
        {
            if (0 <= LastSortedColumn)
            {
                IComparer comparer = CreateComparer(LastSortedColumn, LastSortedAscending);
                if (Sort(comparer))
                {
                    PassSortOrderToTreeTableView(LastSortedColumn, LastSortedAscending);
                }
            }
        }


        /// <summary>
        /// Only the sorted column gets an icon; every other column loses its icon and is
        /// left-aligned. Does nothing before SetTreeTableView.
        /// </summary>
        private void PassSortOrderToTreeTableView(int nColumn, bool bAscending)
        {
            if (null != _treeTableView)
            {
                for (int i = 0; i < _treeTableView.Columns.Count; i++)
                {
                    if (i == nColumn)
                    {
                        _treeTableView.Columns[i].ImageIndex = bAscending ? 0 : 1;
                    }
                    else   // reset sort image at not selected columns
                    {
                        _treeTableView.Columns[i].ImageIndex = -1;
                        _treeTableView.Columns[i].TextAlign = HorizontalAlignment.Left;
                    }
                }
            }
        }


        /// <summary>
        /// Returning null here makes Sort return false, so models that do not override this cannot
        /// be sorted.
        /// </summary>
        protected virtual IComparer CreateComparer(int nColumn, bool bAscending)
        {
            return null;
        }
    }
}
