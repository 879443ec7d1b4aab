/*
 * Adds data type browser nodes, including their sub types, to the data type set as one undoable
 * step. For each dropped node, TypeNodeInfo holds the results the performer returned on Redo and
 * the smallest resulting entry id. Undo gives those results back for removal, and IsAffectedNode
 * compares that root id with the row index.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class TypeNodeInfo
    {
        public IecDataTypeBrowserNode Node { get; }
        public IEnumerable<AddDataTypeResult> ResultingEntriesFromNode { get; set; }
        /// <summary>
        /// This stays zero until the first Redo runs.
        /// </summary>
        public int ResultingRootEntryId { get; set; }

        public TypeNodeInfo(IecDataTypeBrowserNode node)
        {
            Node = node;
            ResultingEntriesFromNode = null;
            ResultingRootEntryId = 0;
        }
    }

    class DragAndDropDataTypeBrowserNodesAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private readonly List<TypeNodeInfo> _nodesToAdd = new List<TypeNodeInfo>();

        internal DragAndDropDataTypeBrowserNodesAction(IEnumerable<IecDataTypeBrowserNode> nodesToAdd,
            IecDataTypeSetTreeTableModel dataTypeSetModel, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(dataTypeSetModel, dataTypeUndoRedoPerformer)
        {
            _nodesToAdd.AddRange(nodesToAdd.Select(x => new TypeNodeInfo(x)));
        }

        public string Description => Strings.DragAndDropDataTypeBrowserNodeAction_Description;

        public object Undo()
        {
            foreach (TypeNodeInfo nodeInfo in _nodesToAdd)
            {
                bool last = nodeInfo == _nodesToAdd.Last();
                _dataTypeUndoRedoPerformer.RemoveDataTypeResultFromDataTypeSet(last, nodeInfo.ResultingEntriesFromNode);
            }

            return this;
        }

        public object Redo()
        {
            foreach (TypeNodeInfo nodeInfo in _nodesToAdd)
            {
                bool last = nodeInfo == _nodesToAdd.Last();
                nodeInfo.ResultingEntriesFromNode = _dataTypeUndoRedoPerformer.AddBrowserNodeIncludingSubTypesToDataTypeSet(last, nodeInfo.Node);
                // The root entry is the lowest id among the entries created for this node; for
                // example, ids 12, 13 and 15 give 12. Min throws InvalidOperationException if the
                // performer returns no results.
                nodeInfo.ResultingRootEntryId = nodeInfo.ResultingEntriesFromNode.Select(x => x.Entry.Id).Min();
            }

            return this;
        }

        /// <summary>
        /// The stored root ids are compared with iIndex; the node itself is not inspected.
        /// </summary>
        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex) => _nodesToAdd.Any(x => x.ResultingRootEntryId == iIndex);

        internal override int AffectedColumn => 0;
    }
}
