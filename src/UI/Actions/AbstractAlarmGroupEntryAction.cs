/*
 * Base for the alarm-group undo actions. It keeps the tree-table model and the undo/redo performer
 * it is given, and each subclass states which node and which column its change touches.
 */
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractAlarmGroupEntryAction : AbstractAction
    {
        protected AlarmGroupSetTreeTableModel _alarmGroupSetTreeTableModel;

        protected IAlarmGroupUndoRedoPerformer _alarmGroupUndoRedoPerformer;

        protected AbstractAlarmGroupEntryAction(AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel, IAlarmGroupUndoRedoPerformer alarmGroupUndoRedoPerformer)
        {
            _alarmGroupSetTreeTableModel = alarmGroupSetTreeTableModel;
            _alarmGroupUndoRedoPerformer = alarmGroupUndoRedoPerformer;
        }

        /// <summary>
        /// A subclass answers whether this alarm-group node is the one its change applies to.
        /// </summary>
        internal abstract bool IsAffectedNode(AlarmGroupSetTreeTableNode node);

        internal abstract int AffectedColumn { get; }
    }
}
