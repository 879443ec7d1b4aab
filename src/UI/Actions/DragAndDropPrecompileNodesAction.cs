/*
 * Adds precompile nodes to the symbol set as one undoable step, together with any data types the
 * added items need. For each dropped node, NodeInfo keeps the created symbol set item, its id and
 * the data type results reported by the performer. Undo removes each item and its data type
 * results. A later Redo first re-creates the data type entries the previous add had created, then
 * adds the item again, passing its earlier id.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class NodeInfo
    {
        internal NodeInfo(IecPrecompileSetNode node)
        {
            NodeToAdd = node;
        }

        public IecPrecompileSetNode NodeToAdd { get; }
        public IecSymbolSetItem ItemFromNode { get; set; }
        /// <summary>
        /// This is zero on the first Redo. After that it holds the id of the item created last
        /// time, which is passed back to the performer on later Redo calls.
        /// </summary>
        public int ItemId { get; set; }
        public IEnumerable<AddDataTypeResult> DataTypeResults { get; set; }
    }

    class DragAndDropPrecompileNodesAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private readonly List<NodeInfo> _nodesToAdd = new List<NodeInfo>();
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;

        internal DragAndDropPrecompileNodesAction(IEnumerable<IecPrecompileSetNode> nodesToAdd, IecSymbolSetTreeTableModel symbolSetModel, 
            ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer) : 
            base(symbolSetModel, symbolPublishingUndoRedoPerformer)
        {
            _nodesToAdd.AddRange(nodesToAdd.Select(node => new NodeInfo(node)));
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
        }

        public string Description => Strings.DragAndDropPrecompileNodeAction_Description;

        public object Undo()
        {
            foreach (NodeInfo nodeInfo in _nodesToAdd)
            {
                bool last = nodeInfo == _nodesToAdd.Last();
                _symbolPublishingUndoRedoPerformer.RemoveDraggedNodeFromSymbolSet(last, nodeInfo.ItemFromNode.Id);
                _dataTypeUndoRedoPerformer.RemoveDataTypeResultFromDataTypeSet(last, nodeInfo.DataTypeResults);
            }

            return this;
        }

        public object Redo()
        {
            foreach (NodeInfo nodeInfo in _nodesToAdd)
            {
                // This is null on the first Redo, so nothing is re-created then. After an Undo,
                // only results flagged CreatedNewEntries are added back, each entry with its
                // members, before the item itself.
                if (nodeInfo.DataTypeResults != null)
                {
                    List<AddDataTypeResult> createEntriesResults = new List<AddDataTypeResult>();
                    createEntriesResults.AddRange(nodeInfo.DataTypeResults.Where(x => x.CreatedNewEntries));
                    foreach (AddDataTypeResult result in createEntriesResults)
                    {
                        _dataTypeUndoRedoPerformer.AddEntryAndMembersToDataTypeSet(false, result.Entry, 0, result.MembersOfEntry);
                    }
                }

                bool last = nodeInfo == _nodesToAdd.Last();
                nodeInfo.ItemFromNode = _symbolPublishingUndoRedoPerformer.AddPrecompileItemToSymbolSet(last, 
                    nodeInfo.NodeToAdd, nodeInfo.ItemId, out IEnumerable<AddDataTypeResult> newDataTypeResults);
                nodeInfo.ItemId = nodeInfo.ItemFromNode.Id;
                // The stored results are replaced with the ones from this add, so the next Undo
                // removes exactly these.
                nodeInfo.DataTypeResults = newDataTypeResults;
            }

            return this;
        }

        /// <summary>
        /// ItemFromNode is null before the first Redo, so the null-conditional gives no match then.
        /// </summary>
        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex) => _nodesToAdd.Any(x => x.ItemFromNode?.Id == iIndex);

        internal override int AffectedColumn => 0;
    }
}
