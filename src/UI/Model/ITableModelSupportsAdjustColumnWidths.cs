/*
 * A table model that is handed a TreeTableView and can set that view's column widths on request.
 */
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	interface ITableModelSupportsAdjustColumnWidths
	{
		void SetTreeTableView(TreeTableView ttv);

		void SetColumnsWidths();
	}
}
