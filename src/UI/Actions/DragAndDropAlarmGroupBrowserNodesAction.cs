/*
 * Adds alarm group browser nodes dropped onto the alarm group set as one undoable step. Each
 * dropped node is wrapped in a private info record that starts with no result. Redo fills the
 * record with what the performer returns for the added entry, and Undo hands that same result back
 * to the performer to remove it. Both loops flag the final node of the batch.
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
    class DragAndDropAlarmGroupBrowserNodesAction : AbstractAlarmGroupEntryAction, IUndoableAction
    {
        private class AlarmGroupNodeInfo
        {
            public AlarmGroupBrowseTreeTableNode Node { get; }
            /// <summary>
            /// This is null until the first Redo and is overwritten on every Redo, so Undo always
            /// removes what the latest Redo added.
            /// </summary>
            public AddAlarmGroupResult ResultingEntryFromNode { get; set; }

            public AlarmGroupNodeInfo(AlarmGroupBrowseTreeTableNode node)
            {
                Node = node;
                ResultingEntryFromNode = null;
            }
        }

        private readonly List<AlarmGroupNodeInfo> _nodesToAdd = new List<AlarmGroupNodeInfo>();

        internal DragAndDropAlarmGroupBrowserNodesAction(IEnumerable<AlarmGroupBrowseTreeTableNode> nodesToAdd, AlarmGroupSetTreeTableModel alarmGroupSetModel,
            IAlarmGroupUndoRedoPerformer alarmGroupUndoRedoPerformer) : base(alarmGroupSetModel, alarmGroupUndoRedoPerformer)
        {
            _nodesToAdd.AddRange(nodesToAdd.Select(x => new AlarmGroupNodeInfo(x)));
        }

        internal override bool IsAffectedNode(AlarmGroupSetTreeTableNode node)
        {
            // Browser nodes and set nodes are different node types, so they are matched by
            // ObjectGuid.
            return _nodesToAdd.Any(x => x.Node.ObjectGuid.Equals(node.ObjectGuid));
        }

        internal override int AffectedColumn => 0;

        public string Description => Strings.DragAndDropAlarmGroupBrowserNodeAction_Description;

        public object Undo()
        {
            foreach (AlarmGroupNodeInfo nodeInfo in _nodesToAdd)
            {
                // This compares references with the last wrapper. An empty drop runs neither loop.
                bool last = nodeInfo == _nodesToAdd.Last();
                _alarmGroupUndoRedoPerformer.RemoveAddAlarmGroupResultFromAlarmGroupSet(last, nodeInfo.ResultingEntryFromNode);
            }

            return this;
        }

        public object Redo()
        {
            foreach (AlarmGroupNodeInfo nodeInfo in _nodesToAdd)
            {
                bool last = nodeInfo == _nodesToAdd.Last();
                nodeInfo.ResultingEntryFromNode = _alarmGroupUndoRedoPerformer.AddAlarmGroupBrowseNodeToAlarmGroupEntrySet(last, nodeInfo.Node);
            }

            return this;
        }
    }
}
