/*
 * Undoable action that adds a dragged precompile node to the symbol set as an item, along with
 * data types created for it. Redo adds the item through the symbol publishing performer, which
 * reports the data type results through an out parameter. Undo first removes the item and then
 * removes those data type results through the data type performer. On a repeated Redo the data
 * types created by the earlier run are restored before the item is added again, reusing the item
 * id from the first run.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class DragAndDropPrecompileNodeAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private readonly IecPrecompileSetNode _nodeToAdd;
        private IecSymbolSetItem _itemFromNode;
        /// <summary>
        /// Stays 0 until the first Redo, then holds the created item's id so later Redo calls pass
        /// the same id back.
        /// </summary>
        private int _itemId;
        private IEnumerable<AddDataTypeResult> _allDataTypeResults;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;

        internal DragAndDropPrecompileNodeAction(IecPrecompileSetNode nodeToAdd, IecSymbolSetTreeTableModel symbolSetModel, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, 
            IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            :base(symbolSetModel, symbolPublishingUndoRedoPerformer)
        {
            _nodeToAdd = nodeToAdd;
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
        }

        public string Description
        {
            get { return string.Format(Strings.DragAndDropPrecompileNodeAction_Description, _nodeToAdd.Name); }
        }

        public object Undo()
        {
            _symbolPublishingUndoRedoPerformer.RemoveDraggedNodeFromSymbolSet(true, _itemFromNode.Id);
            _dataTypeUndoRedoPerformer.RemoveDataTypeResultFromDataTypeSet(true, _allDataTypeResults);
            
            return this;
        }

        public object Redo()
        {
            // The results are null only before the first Redo; afterwards, only entries whose
            // CreatedNewEntries is set are re-added, at index 0 and with false as the first
            // argument.
            if (_allDataTypeResults != null)
            {
                //add all created members to data type set
                foreach (var resultData in _allDataTypeResults.Where(x => x.CreatedNewEntries))
                {
                    _dataTypeUndoRedoPerformer.AddEntryAndMembersToDataTypeSet(false, resultData.Entry, 0, resultData.MembersOfEntry);
                }
            }

            // The out parameter replaces the stored results with those of this run, which the next
            // Undo removes.
            _itemFromNode = _symbolPublishingUndoRedoPerformer.AddPrecompileItemToSymbolSet(true, _nodeToAdd, _itemId, out _allDataTypeResults);
            _itemId = _itemFromNode.Id;
                
            return this;
        }

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            return _itemFromNode.Id == iIndex;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }
    }
}
