/*
 * Resolves navigation requests that target the precompile set. The clicked column decides which
 * node is found in the precompile tree table model and selected in the view. Every successful
 * selection is added to the editor's navigation history. Requests for the data type set are
 * forwarded to the editor, and the method returns true only when a precompile set node was
 * selected.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using ELREVIA.IecSymbolPublishing.UI.View;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  internal class SymbolPublishingNavigationHandler : IViewListenerSupportsNavigation
  {
    private readonly ISymbolPublishingModelListener _symbolPublishingModelListener;
    private readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;
    private readonly IecPrecompileSetTreeTableModel _iecPrecompileSetTreeTableModel;

    internal SymbolPublishingNavigationHandler(ISymbolPublishingModelListener symbolPublishingModelListener, IecSymbolPublishingEditor iecSymbolPublishingEditor, IecPrecompileSetTreeTableModel iecPrecompileSetTreeTableModel)
    {
      _symbolPublishingModelListener = symbolPublishingModelListener;
      _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
      _iecPrecompileSetTreeTableModel = iecPrecompileSetTreeTableModel;
    }

    public bool NavigateTo(NavigationItem navigationItem)
    {
      bool bNavigateTo = false;
      if (EEditorPosition.PrecompileSet == navigationItem.NavigationTarget)
      {
        switch (navigationItem.ColumnIndex)
        {
          // The full path column first tries the user-defined type behaviour of the IEC type
          // column, and falls back to selecting the variable by its id.
          case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
            // When this recursive call succeeds, it has already recorded the copied item in the
            // history, so the fallback below does not run.
            bNavigateTo = NavigateTo(navigationItem.CreateCopy(IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE));
            if (!bNavigateTo)
            {
              VariableSymbolSetItem item = navigationItem.NavigationTargetSymbolSetItem as VariableSymbolSetItem;
              if (item != null)
              {
                IecPrecompileSetNode node = _iecPrecompileSetTreeTableModel.FindNode(item.VariableId);
                _symbolPublishingModelListener.Select(node);
                bNavigateTo = true;
                // The original item, with its full path column, is what goes into the history
                // here.
                _iecSymbolPublishingEditor.AddToNavigationHistory(navigationItem);
              }
            }
            break;
          case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
            UserDefTypeSymbolSetItem userDefTypeSymbolSetItem = navigationItem.NavigationTargetSymbolSetItem as UserDefTypeSymbolSetItem;
            if (userDefTypeSymbolSetItem != null)
            {
              Domain.IecApplicationData.IecPrecompileSignatureId signatureId = userDefTypeSymbolSetItem.SignatureId;
              if (signatureId != null)
              {
                // User-defined types are found among the top-level nodes by signature id. An item
                // without a signature id leaves the result false.
                IecPrecompileSetNode node = _iecPrecompileSetTreeTableModel.FindTopLevelNode(signatureId);
                _symbolPublishingModelListener.Select(node);
                bNavigateTo = true;
                _iecSymbolPublishingEditor.AddToNavigationHistory(navigationItem);
              }
            }
            break;
        }
      }
      else if (EEditorPosition.DataTypeSet == navigationItem.NavigationTarget)
      {
        // The editor handles this navigation, but the result stays false here.
        _iecSymbolPublishingEditor.NavigateTo(navigationItem);
      }
      return bNavigateTo;
    }
  }
}
