/*
 * Carries out navigation requests for the data type views. It selects the target node in the
 * matching tree table model and then records the request in the editor's navigation history. A
 * jump from the result position to the data type set is handled first. Every other request is
 * dispatched on its target alone, and only a successful selection is added to the history.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using ELREVIA.IecSymbolPublishing.UI.View;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class DataTypeNavigationHandler : IViewListenerSupportsNavigation
    {
        private readonly IDataTypeModelListener _dataTypeModelListener;
        private readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;
        private readonly IecDataTypeBrowserTreeTableModel _iecDataTypeBrowserTreeTableModel;
        private readonly IecDataTypeSetTreeTableModel _iecDataTypeSetTreeTableModel;

        internal DataTypeNavigationHandler(IDataTypeModelListener dataTypeModelListener,
            IecSymbolPublishingEditor iecSymbolPublishingEditor,
            IecDataTypeBrowserTreeTableModel iecDataTypeBrowserTreeTableModel,
            IecDataTypeSetTreeTableModel iecDataTypeSetTreeTableModel)
        {
            _dataTypeModelListener = dataTypeModelListener;
            _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
            _iecDataTypeBrowserTreeTableModel = iecDataTypeBrowserTreeTableModel;
            _iecDataTypeSetTreeTableModel = iecDataTypeSetTreeTableModel;
        }

        #region Implementation of IViewListenerSupportsNavigation
        public bool NavigateTo(NavigationItem navigationItem)
        {
            bool bNavigated = false;

            // This check must come before the switch. For a Result source the symbol type is read
            // from NavigationTargetDataTypeEntry, while the general DataTypeSet case reads it from
            // NavigationTargetSymbolSetItem.
            if (EEditorPosition.Result == navigationItem.NavigationSource && EEditorPosition.DataTypeSet == navigationItem.NavigationTarget)
            {
                IecDataTypeNode currentlyHandledNode =
                    _iecDataTypeSetTreeTableModel.FindNode(navigationItem.NavigationTargetDataTypeEntry.SymbolType);
                // Selects the found node at column 0.
                _dataTypeModelListener.Select(currentlyHandledNode, 0);
                _iecSymbolPublishingEditor.AddToNavigationHistory(navigationItem);
                return true;
            }

            // Targets other than DataTypeBrowser and DataTypeSet fall through and return false
            // without touching the history.
            switch (navigationItem.NavigationTarget)
            {
                case EEditorPosition.DataTypeBrowser:
                {
                    // Browser targets are found among the top-level nodes by precompile id. The
                    // listener is cast to IModelListener to reach the one-argument Select
                    // overload.
                    IecPrecompileSetNode toSelect =
                        _iecDataTypeBrowserTreeTableModel.FindTopLevelNode(navigationItem.NavigationTargetDataTypeEntry
                            .PrecompileId);
                    ((IModelListener) _dataTypeModelListener).Select(toSelect);
                    bNavigated = true;
                    _iecSymbolPublishingEditor.AddToNavigationHistory(navigationItem);
                    break;
                }
                case EEditorPosition.DataTypeSet:
                {
                    // Unlike the Result branch above, this branch takes the symbol type from the
                    // symbol set item.
                    IecDataTypeNode currentlyHandledNode =
                        _iecDataTypeSetTreeTableModel.FindNode(navigationItem.NavigationTargetSymbolSetItem.SymbolType);
                    _dataTypeModelListener.Select(currentlyHandledNode, 0);
                    bNavigated = true;
                    _iecSymbolPublishingEditor.AddToNavigationHistory(navigationItem);
                    break;
                }
            }

            return bNavigated;
        }
        #endregion
    }
}
