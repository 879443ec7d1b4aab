/*
 * Extends the tree table view so that clicking a column header sorts its model by that column
 * through a shared utility, and Ctrl+A selects every top-level row.
 */
using _3S.ElreVia.Controls.Controls;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  /// <summary>
  /// Extension of TreeTableView which supports Ctrl-A for all table items and
  /// multiple column sorting.
  /// </summary>
  public class SortableTreeTableView : TreeTableView
  {
    public SortableTreeTableView()
    {
      ColumnClick += OnTreeTableView_ColumnClick;
      KeyUp += OnTreeTableView_KeyUp;
    }

    private void OnTreeTableView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      Utilities.SortSortableTableModel(sender as TreeTableView, e.Column);
    }

    private void OnTreeTableView_KeyUp(object sender, KeyEventArgs e)
    {
      TreeTableView view = sender as TreeTableView;
      if (null == view)
        return;
      // Only Ctrl together with A qualifies; with Shift or Alt also held, Modifiers differs and
      // nothing happens.
      if (Keys.A == e.KeyCode && Keys.Control == e.Modifiers)
      {
        var model = view.Model as AbstractTreeTableModel;
        if (null == model)
          return;
        // Only the direct children of the model's sentinel, the top-level rows, are selected, and
        // nested rows are left as they are; the batched update avoids a repaint for each row.
        var items = model.Sentinel.ChildCount;
        view.BeginUpdate();
        try
        {
          for (int i = 0; i < items; ++i)
          {
            var item = model.Sentinel.GetChild(i);
            view.GetViewNode(item).Selected = true;
          }
        }
        finally
        {
          view.EndUpdate();
        }
      }
    }
  }
}
