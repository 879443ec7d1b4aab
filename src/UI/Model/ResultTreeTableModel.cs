/*
 * Defines the sortable model behind the result view. The constructor adds three read-only columns
 * in order: exported symbol with icon, right-aligned symbol count, and symbol type drawn as link
 * labels. Nodes are added only as roots. Column widths are applied through a ColumnWidthAdjuster
 * created when a view is attached. Until then, SetColumnsWidths does nothing.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using _3S.ElreVia.Controls.Controls;

using ELREVIA.IecSymbolPublishing.UI.Renderer;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public class ResultTreeTableModel : SortableTreeTableModel, ITableModelSupportsAdjustColumnWidths
    {
        private ColumnWidthAdjuster _columnWidthAdjuster;

        #region Construction and Destruction

        internal ResultTreeTableModel()
        {
            // Column order must match ResultNode's COLUMNIDX constants 0, 1 and 2, since GetValue
            // is indexed by position.
            UnderlyingModel.AddColumn(Strings.ttv_Result_ExportedSymbol,
                                      HorizontalAlignment.Left,
                                      IconLabelTreeTableViewRenderer.NormalString,
                                      TextBoxTreeTableViewEditor.TextBox,
                                      false);

            UnderlyingModel.AddColumn(Strings.ttv_Result_NumberOfSymbols,
                                      HorizontalAlignment.Right,
                                      LabelTreeTableViewRenderer.NormalString,
                                      TextBoxTreeTableViewEditor.TextBox,
                                      false);

            // The link-label renderer draws the LinkLabelNavigationContentProvider that ResultNode
            // returns for this column.
            UnderlyingModel.AddColumn(Strings.ttv_SymbolType_ColumnHeader,
                                      HorizontalAlignment.Left,
                                      new MultiLinkLabelTreeTableViewRenderer(),
                                      MultiLinkLabelTreeTableViewRendererEditor.Editor,
                                      false);
        }

        #endregion

        #region Methods

        internal void AddNode(ITreeTableNode node)
        {
            UnderlyingModel.AddRootNode(node);
        }

	    /// <summary>
	    /// Each node goes through AddNode, so all of them become root nodes in the given order.
	    /// </summary>
	    internal void AddNodes(IEnumerable<ITreeTableNode> nodes)
	    {
		    foreach (var node in nodes)
		    {
			    AddNode(node);
		    }
	    }

	    public override void SetTreeTableView(TreeTableView ttv)
	    {
		    base.SetTreeTableView(ttv);
		    // The adjuster is recreated for each view, with one value per column in column order.
		    _columnWidthAdjuster = new ColumnWidthAdjuster(ttv,
		                                              new[]
		                                              {
			                                              20,
			                                              15,
			                                              20
		                                              });
		    // Widths are applied at once so a newly attached view starts sized.
		    _columnWidthAdjuster.SetColumnsWidths();
	    }

        public void SetColumnsWidths()
        {
            // Before SetTreeTableView runs, the adjuster is null and the call does nothing.
            _columnWidthAdjuster?.SetColumnsWidths();
        }

        #endregion
    }
}
