/*
 * Undoable action that adds a set of member entries to one user-defined data type through the
 * performer. Redo stores the entries the performer returns as added, and Undo removes exactly
 * those. Undo therefore relies on a Redo having run first.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class AddMissingDataTypeMembersAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private readonly IEnumerable<MemberDataTypeEntry> _missingMemberDataTypeEntriesToAdd;
        /// <summary>
        /// Filled by Redo from the performer's return value, and null until Redo has run.
        /// </summary>
        private IEnumerable<MemberDataTypeEntry> _addedMemberDataTypeEntriesToRemove;
        private readonly int _iIdUserDefDataTypeEntry;

        /// <summary>
        /// Passes a null model to the base, so only the performer and the two arguments are used.
        /// </summary>
        internal AddMissingDataTypeMembersAction(int iId, IEnumerable<MemberDataTypeEntry> missingMemberDataTypeEntriesToAdd, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(null, dataTypeUndoRedoPerformer)
        {
            _iIdUserDefDataTypeEntry = iId;
            _missingMemberDataTypeEntriesToAdd = missingMemberDataTypeEntriesToAdd;
        }

        public string Description
        {
            get { return string.Format(Strings.AddMissingDataTypeMembersAction_Description, _iIdUserDefDataTypeEntry); }
        }

        public object Redo()
        {
            _addedMemberDataTypeEntriesToRemove = _dataTypeUndoRedoPerformer.AddDataTypeMembers(_iIdUserDefDataTypeEntry, _missingMemberDataTypeEntriesToAdd);
            return this;
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.RemoveDataTypeMembers(_iIdUserDefDataTypeEntry, _addedMemberDataTypeEntriesToRemove);
            return this;
        }

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // Any node of the target data type counts, whatever the index. The change shows in
            // column 1.
            return node.Id == _iIdUserDefDataTypeEntry;
        }

        internal override int AffectedColumn
        {
            get { return 1; }
        }
    }
}
