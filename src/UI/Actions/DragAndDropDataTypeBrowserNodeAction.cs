/*
 * Undoable action that adds a dragged data-type browser node, including its subtypes, to the data
 * type set through the undo/redo performer. Redo performs the add and keeps the returned results
 * and the lowest resulting entry id. Undo passes those same results back for removal, so it
 * depends on an earlier Redo. The kept id decides which row counts as affected.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class DragAndDropDataTypeBrowserNodeAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private readonly IecDataTypeBrowserNode _nodeToAdd;
        private IEnumerable<AddDataTypeResult> _resultingEntriesFromNode;
        private int _resultingRootEntryId;

        internal DragAndDropDataTypeBrowserNodeAction(IecDataTypeBrowserNode nodeToAdd, IecDataTypeSetTreeTableModel dataTypeSetModel, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(dataTypeSetModel, dataTypeUndoRedoPerformer)
        {
            _nodeToAdd = nodeToAdd;
        }

        public string Description
        {
            get { return string.Format(Strings.DragAndDropDataTypeBrowserNodeAction_Description, _nodeToAdd.Name); }
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.RemoveDataTypeResultFromDataTypeSet(true, _resultingEntriesFromNode);
            return this;
        }

        public object Redo()
        {
            _resultingEntriesFromNode = _dataTypeUndoRedoPerformer.AddBrowserNodeIncludingSubTypesToDataTypeSet(true, _nodeToAdd);
            // The smallest entry id is taken as the root, e.g. results with ids 7, 8 and 10 give
            // 7; Min throws on an empty sequence, so this expects at least one result.
            _resultingRootEntryId = _resultingEntriesFromNode.Select(x => x.Entry.Id).Min();
            return this;
        }

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // Only the index is compared; the node argument is not used.
            return _resultingRootEntryId == iIndex;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }
    }
}
