/*
 * Shared model-to-view contract: assigns a table model per editor position, runs a table model
 * refresh passed as a TableModelRefreshingAction with its table, selects a precompile node, shows
 * a configuration hint severity and ensures visibility.
 */
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
	public delegate void TableModelRefreshingAction();

	public interface IModelListener : IModelListenerSupportsFilter
	{
		void SetTableModel(EEditorPosition eForWhichTable, AbstractTreeTableModel tableModel);

		void RefreshOfTableModelInProgress(EEditorPosition eForWhichTable, TableModelRefreshingAction action);

		void Select(IecPrecompileSetNode node);

		void ShowConfigurationHint(Severity eSeverity);

      void EnsureVisible();
	}
}
