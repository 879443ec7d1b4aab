/*
 * Relays filter input from the data type view to the data type set model and passes the model's
 * answers back to the listener. Filter text goes straight to the model. The column menu is built
 * from a fixed set of four filter choices, whose enum values are passed on as uints.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.View;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class DataTypeFilterHandler : IViewListenerSupportsFilter
    {
        private readonly IDataTypeModelListener _dataTypeModelListener;
        private readonly IecDataTypeSetTreeTableModel _iecDataTypeSetTreeTableModel;

        internal DataTypeFilterHandler(IDataTypeModelListener dataTypeModelListener,
            IecDataTypeSetTreeTableModel iecDataTypeSetTreeTableModel)
        {
            _dataTypeModelListener = dataTypeModelListener;
            _iecDataTypeSetTreeTableModel = iecDataTypeSetTreeTableModel;
        }

        #region Implementation of IViewListenerSupportsFilter
        public void FilterChanged(string stNewFilter)
        {
            _iecDataTypeSetTreeTableModel.SetFilter(stNewFilter);
        }

        public void SelectFilterColumns()
        {
            // The order of this array sets the order of the menu commands: none, symbol type, IEC
            // type, all.
            EDataTypeSetFilter[] eFilters = new[] { EDataTypeSetFilter.None, EDataTypeSetFilter.SymbolType, EDataTypeSetFilter.IecType, EDataTypeSetFilter.All };
            _dataTypeModelListener.DisplayFilterMenuCommands(
                _iecDataTypeSetTreeTableModel.CreateFilterCommands(eFilters.Select(f => (uint) f)));
        }

        public void FilterColumnsChanged(uint uiFilterColumns)
        {
            // The model turns the selected column bits into both a description and a column set,
            // and the listener receives both in a single call.
            _dataTypeModelListener.SetFilterColumnsDescription(_iecDataTypeSetTreeTableModel.GetFilterColumnsDescription(uiFilterColumns), _iecDataTypeSetTreeTableModel.GetFilterColumns(uiFilterColumns));
        }
        #endregion
    }
}
