/*
 * Alarm group edits performed through the undo/redo performer. Adding a browse node returns an
 * AddAlarmGroupResult, and removing a set node returns a RemoveAlarmGroupResult. The other two
 * methods accept those result types, which pairs each add with a remove. Every edit method takes
 * the bWithUpdates flag, and ApplySynchronizationActions receives the whole alarm group set model.
 */
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup
{
   public interface IAlarmGroupUndoRedoPerformer: IUndoRedoPerformer
   {
      AddAlarmGroupResult AddAlarmGroupBrowseNodeToAlarmGroupEntrySet(bool bWithUpdates, AlarmGroupBrowseTreeTableNode node);
      RemoveAlarmGroupResult RemoveAlarmGroupSetNodeFromAlarmGroupEntrySet(bool bWithUpdates, AlarmGroupSetTreeTableNode node);

      void AddRemoveAlarmGroupResultToAlarmGroupEntrySet(bool bWithUpdates, RemoveAlarmGroupResult result);
      void RemoveAddAlarmGroupResultFromAlarmGroupSet(bool bWithUpdates, AddAlarmGroupResult result);

      void ApplySynchronizationActions(AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel);
   }
}
