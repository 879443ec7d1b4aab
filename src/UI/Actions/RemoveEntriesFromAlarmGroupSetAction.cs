/*
 * Removes entries from the alarm group set as one undoable step. Each node is wrapped in a private
 * record. Redo stores the result the performer returns for each removal, and Undo passes that
 * result back to restore the entry. Only the final call of each loop is flagged as last.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class RemoveEntriesFromAlarmGroupSetAction : AbstractAlarmGroupEntryAction, IUndoableAction
    {
        private class AlarmGroupNodeInfo
        {
            public AlarmGroupSetTreeTableNode Node { get; }
            /// <summary>
            /// This is null until the first Redo.
            /// </summary>
            public RemoveAlarmGroupResult ResultingEntryFromNode { get; set; }

            public AlarmGroupNodeInfo(AlarmGroupSetTreeTableNode node)
            {
                Node = node;
                ResultingEntryFromNode = null;
            }
        }

        private readonly List<AlarmGroupNodeInfo> _nodesToRemove = new List<AlarmGroupNodeInfo>();

        /// <summary>
        /// Multi-selection constructor: only the node of each indexed wrapper is kept, and the
        /// index is dropped.
        /// </summary>
        internal RemoveEntriesFromAlarmGroupSetAction(IEnumerable<IndexedAlarmGroupSetTreeTableNode> nodesToRemove, AlarmGroupSetTreeTableModel alarmGroupSetModel,
            IAlarmGroupUndoRedoPerformer alarmGroupUndoRedoPerformer) : base(alarmGroupSetModel, alarmGroupUndoRedoPerformer)
        {
            _nodesToRemove.AddRange(nodesToRemove.Select(x => new AlarmGroupNodeInfo(x.Node)));
        }

        /// <summary>
        /// Single-node constructor: the model is taken from the node itself. The as cast gives null
        /// when the node's model is not an AlarmGroupSetTreeTableModel.
        /// </summary>
        internal RemoveEntriesFromAlarmGroupSetAction(AlarmGroupSetTreeTableNode nodeToRemove, IAlarmGroupUndoRedoPerformer alarmGroupUndoRedoPerformer) : 
            base(nodeToRemove.Model as AlarmGroupSetTreeTableModel, alarmGroupUndoRedoPerformer)
        {
            AlarmGroupNodeInfo nodeInfo = new AlarmGroupNodeInfo(nodeToRemove);
            _nodesToRemove.Add(nodeInfo);
        }

        internal override int AffectedColumn => 0;

        internal override bool IsAffectedNode(AlarmGroupSetTreeTableNode node)
        {
            // Nodes are matched by ObjectGuid.
            return _nodesToRemove.Any(x => x.Node.ObjectGuid.Equals(node.ObjectGuid));
        }

        public string Description => Strings.RemoveAlarmGroupFromAlarmGroupSet_Description;        

        public object Redo()
        {
            foreach (AlarmGroupNodeInfo nodeInfo in _nodesToRemove)
            {
                bool last = nodeInfo == _nodesToRemove.Last();
                // This is overwritten on each Redo, so Undo always restores from the latest
                // removal.
                nodeInfo.ResultingEntryFromNode = _alarmGroupUndoRedoPerformer.RemoveAlarmGroupSetNodeFromAlarmGroupEntrySet(last, nodeInfo.Node);
            }

            return this;
        }

        public object Undo()
        {
            foreach (AlarmGroupNodeInfo nodeInfo in _nodesToRemove)
            {
                bool last = nodeInfo == _nodesToRemove.Last();
                _alarmGroupUndoRedoPerformer.AddRemoveAlarmGroupResultToAlarmGroupEntrySet(last, nodeInfo.ResultingEntryFromNode);
            }

            return this;
        }
    }
}
