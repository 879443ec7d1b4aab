using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.View;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  /// <summary>
  /// Connects filter actions in the symbol publishing view to the symbol set tree table model.
  /// Filter text goes to the model. The model builds the filter column menu from the enum values
  /// and describes the chosen columns, and the view then displays that menu and description.
  /// </summary>
  internal class SymbolPublishingFilterHandler : IViewListenerSupportsFilter
  {
    private readonly ISymbolPublishingModelListener _symbolPublishingModelListener;
    private readonly IecSymbolSetTreeTableModel _iecSymbolSetTreeTableModel;

    internal SymbolPublishingFilterHandler(ISymbolPublishingModelListener symbolPublishingModelListener, IecSymbolSetTreeTableModel iecSymbolSetTreeTableModel)
    {
      _symbolPublishingModelListener = symbolPublishingModelListener;
      _iecSymbolSetTreeTableModel = iecSymbolSetTreeTableModel;
    }

    public void FilterChanged(string stNewFilter)
    {
      _iecSymbolSetTreeTableModel.SetFilter(stNewFilter);
    }

    public void SelectFilterColumns()
    {
      ESymbolSetFilter[] allFilterableColumns = new[]
      {
        ESymbolSetFilter.None, 
        ESymbolSetFilter.Symbol, 
        ESymbolSetFilter.FullPath, 
        ESymbolSetFilter.IecType, 
        ESymbolSetFilter.SymbolType, 
        ESymbolSetFilter.Comment, 
        ESymbolSetFilter.All
      };
      // Each filter enum value is passed to the model as its uint value.
      IEnumerable<FilterMenuCommand> filterCommands = _iecSymbolSetTreeTableModel.CreateFilterCommands(allFilterableColumns.Select(f => (uint) f));
      _symbolPublishingModelListener.DisplayFilterMenuCommands(filterCommands);

    }

    public void FilterColumnsChanged(uint uiFilterColumns)
    {
      // The view receives both the model's text description and its column set for the same
      // uiFilterColumns value.
      _symbolPublishingModelListener.SetFilterColumnsDescription(_iecSymbolSetTreeTableModel.GetFilterColumnsDescription(uiFilterColumns), _iecSymbolSetTreeTableModel.GetFilterColumns(uiFilterColumns));
    }
  }
}
