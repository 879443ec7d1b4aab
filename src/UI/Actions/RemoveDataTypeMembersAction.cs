/*
 * Removes members from one user-defined data type entry, identified by id, as an undoable step; no
 * tree model is passed to the base class.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class RemoveDataTypeMembersAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        internal RemoveDataTypeMembersAction(int iId, IEnumerable<MemberDataTypeEntry> dataTypeEntriesToRemove, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
         : base((Model.IecDataTypeSetTreeTableModel)null, dataTypeUndoRedoPerformer)
        {
            _iIdUserDefDataTypeEntry = iId;
            _dataTypeEntriesToRemove = dataTypeEntriesToRemove;
        }

        public string Description => string.Format(Strings.RemoveDataTypeMembersAction_Description, _iIdUserDefDataTypeEntry);

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.RemoveDataTypeMembers(_iIdUserDefDataTypeEntry, _dataTypeEntriesToRemove);
            return this;
        }

        public object Undo()
        {
            // Undo keeps the members the performer returns after re-adding them. The next Redo
            // then removes those returned objects instead of the ones originally passed in.
            _dataTypeEntriesToRemove = _dataTypeUndoRedoPerformer.AddDataTypeMembers(_iIdUserDefDataTypeEntry, _dataTypeEntriesToRemove);
            return this;
        }

        /// <summary>
        /// Nodes are matched by entry id.
        /// </summary>
        internal override bool IsAffectedNode(Model.IecDataTypeNode node, int iIndex) => node.Id == _iIdUserDefDataTypeEntry;

        internal override int AffectedColumn => 1;

        private IEnumerable<MemberDataTypeEntry> _dataTypeEntriesToRemove;
        private readonly int _iIdUserDefDataTypeEntry;
    }
}
