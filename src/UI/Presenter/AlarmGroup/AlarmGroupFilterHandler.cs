using System;
using System.Linq;

using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.View;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup
{
    /// <summary>
    /// This class handles the filter requests from the view.
    /// </summary>
    internal class AlarmGroupFilterHandler : IViewListenerSupportsFilter
    {
        #region Private constructors
        // keep the compiler from providing a default constructor.
        private AlarmGroupFilterHandler() { }
        // keep the compiler from providing a copy constructor.
        private AlarmGroupFilterHandler(AlarmGroupFilterHandler alarmGroupFilterHandler) : this() { }

        // avoid direct instantiation
        private AlarmGroupFilterHandler(IAlarmGroupModelListener alarmGroupModelListener, AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
        {
            // Only reached through the factory, so both fields are known to be non-null for the
            // life of the handler.
            m_alarmGroupModelListener = alarmGroupModelListener;
            m_alarmGroupSetTreeTableModel = alarmGroupSetTreeTableModel;
        }
        #endregion

        #region Private fields
        private readonly IAlarmGroupModelListener m_alarmGroupModelListener;
        private readonly AlarmGroupSetTreeTableModel m_alarmGroupSetTreeTableModel;
        #endregion

        #region Implementation of IViewListenerSupportsFilter
        /// <summary>
        /// Callback method for a triggered change of a filter text.
        /// </summary>
        /// <param name="stNewFilter">The new filter text.</param>
        public void FilterChanged(string stNewFilter)
        {
            // The filter text is passed on unchanged; matching and refreshing the shown rows are
            // left to the set model.
            m_alarmGroupSetTreeTableModel.SetFilter(stNewFilter);
        }

        /// <summary>
        /// Callback method for a triggered change of the filter columns
        /// </summary>
        /// <param name="uiFilterColumns">The new filter columns.</param>
        public void FilterColumnsChanged(uint uiFilterColumns)
        {
            // One column bitmask yields both the description and the column set, so the view
            // always gets a matching pair for the same value.
            m_alarmGroupModelListener.SetFilterColumnsDescription(m_alarmGroupSetTreeTableModel.GetFilterColumnsDescription(uiFilterColumns),
                                      m_alarmGroupSetTreeTableModel.GetFilterColumns(uiFilterColumns));
        }

        /// <summary>
        /// Callback method for a triggered context menu.
        /// </summary>
        public void SelectFilterColumns()
        {
            // These four entries define the filter menu and its order; a new filter kind shows up
            // in the menu only if it is added here.
            EAlarmGroupSetFilter[] aEFilters = { EAlarmGroupSetFilter.None, EAlarmGroupSetFilter.Name,  EAlarmGroupSetFilter.FullPath, EAlarmGroupSetFilter.All};
            // The enum values are cast to uint because the model takes the same bitmask form that
            // FilterColumnsChanged later receives.
            var filterMenuCommands = m_alarmGroupSetTreeTableModel.CreateFilterCommands(aEFilters.Select(f => (uint)f));
            m_alarmGroupModelListener.DisplayFilterMenuCommands(filterMenuCommands);
        }
        #endregion

        #region Factory methods
        /// <summary>
        /// Creates a AlarmGroupFilterHandler and returns it.
        /// Throws an ArgumentNullException if either the alarmGroupModelListener or the alarmGroupSetTreeTableModel is null.
        /// </summary>
        /// <param name="alarmGroupModelListener">The associated view.</param>
        /// <param name="alarmGroupSetTreeTableModel">The associated model object.</param>
        internal static AlarmGroupFilterHandler CreateAlarmGroupFilterHandler(IAlarmGroupModelListener alarmGroupModelListener, AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
        {
            // Checked here rather than in the constructor, so a null argument fails at creation
            // instead of at the first filter callback.
            if (alarmGroupModelListener == null)
            {
                throw new ArgumentNullException("alarmGroupModelListener");
            }

            if (alarmGroupSetTreeTableModel == null)
            {
                throw new ArgumentNullException("alarmGroupSetTreeTableModel");
            }

            return new AlarmGroupFilterHandler(alarmGroupModelListener, alarmGroupSetTreeTableModel);
        }
        #endregion
    }
}
