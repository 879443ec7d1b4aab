/*
 * Applies edits to the alarm group entry set held by the editor, and creates and runs undoable
 * synchronization actions for the alarm group tree. Each edit method passes a callback to
 * ModifyAlarmGroupSet and copies that callback's result into a local variable, which the method
 * then returns. The add and remove methods come in pairs: two apply an edit and return a result
 * object, and the other two take such a result and reverse the edit. ApplySynchronizationActions
 * collects actions from the tree model and hands them to the base class to execute.
 */
using System.Collections.Generic;

using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup
{
    internal class AlarmGroupUndoRedoPerformer : AbstractUndoRedoPerformer, IAlarmGroupUndoRedoPerformer
    {
        internal AlarmGroupUndoRedoPerformer(IecSymbolPublishingEditor iecSymbolPublishingEditor,
            OnActionUndoneOrRedoneEventHandler eventHandler) : base(iecSymbolPublishingEditor, eventHandler)
        {
        }

        public AddAlarmGroupResult AddAlarmGroupBrowseNodeToAlarmGroupEntrySet(bool bWithUpdates,
            AlarmGroupBrowseTreeTableNode node)
        {
            // Stays null, and is returned as null, if ModifyAlarmGroupSet does not invoke the
            // callback.
            AddAlarmGroupResult result = null;

            _iecSymbolPublishingEditor.ModifyAlarmGroupSet(bWithUpdates,
                (alarmGroupEntrySet) =>
                {
                    result = alarmGroupEntrySet.AddAlarmGroupEntry(node.ObjectGuid, node.IsCategoryNode);
                    // The callback returns the caller's update flag unchanged to
                    // ModifyAlarmGroupSet.
                    return bWithUpdates;
                });

            return result;
        }

        public RemoveAlarmGroupResult RemoveAlarmGroupSetNodeFromAlarmGroupEntrySet(bool bWithUpdates,
            AlarmGroupSetTreeTableNode node)
        {
            RemoveAlarmGroupResult result = null;

            _iecSymbolPublishingEditor.ModifyAlarmGroupSet(bWithUpdates,
                (alarmGroupEntrySet) =>
                {
                    result = alarmGroupEntrySet.RemoveAlarmGroupEntry(node);
                    return bWithUpdates;
                });

            return result;
        }

        public void AddRemoveAlarmGroupResultToAlarmGroupEntrySet(bool bWithUpdates,
            RemoveAlarmGroupResult result)
        {
            _iecSymbolPublishingEditor.ModifyAlarmGroupSet(bWithUpdates,
                (alarmGroupEntrySet) =>
                {
                    // Re-adding is skipped when an entry with the same ObjectGuid already exists,
                    // so repeating this call never creates a duplicate entry.
                    if (result != null &&
                        result.Entry != null &&
                        !alarmGroupEntrySet.ExistsEntry(result.Entry.ObjectGuid))
                    {
                        alarmGroupEntrySet.AddAlarmGroupEntry(result.Entry);
                    }

                    return bWithUpdates;
                });
        }

        public void RemoveAddAlarmGroupResultFromAlarmGroupSet(bool bWithUpdates,
            AddAlarmGroupResult result)
        {
            _iecSymbolPublishingEditor.ModifyAlarmGroupSet(bWithUpdates,
                (alarmGroupEntrySet) =>
                {
                    if (result != null &&
                        result.Entry != null)
                    {
                        // The entry is found again by ObjectGuid instead of using result.Entry, so
                        // the instance currently held in the set is the one removed.
                        AlarmGroupEntry entry = alarmGroupEntrySet.FindEntryByObjectGuid(result.Entry.ObjectGuid);
                        if (entry != null)
                        {
                            alarmGroupEntrySet.RemoveAlarmGroupEntry(entry);
                        }
                    }

                    return bWithUpdates;
                });
        }

        public void ApplySynchronizationActions(AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
        {
            IEnumerable<ISynchronization> synchronizations = AlarmGroupSetTreeTableNodeSynchronizationsHelper
                .GetSynchronizations(alarmGroupSetTreeTableModel);

            List<IUndoableAction> actions = new List<IUndoableAction>();

            foreach (ISynchronization synchronization in synchronizations)
            {
                if (synchronization.CanCreateAction)
                {
                    // Each action is created with this performer passed in; synchronizations whose
                    // CanCreateAction is false add nothing.
                    actions.Add(synchronization.CreateAction(this));
                }
            }

            ExecuteUndoableActions(actions);
        }
    }
}
