/*
 * Undoable change of one data-type member's exported name. Redo sends the new name and Undo sends
 * the old one to the performer, each keyed by the member's id, and the parent id comes from the
 * base class.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeDataTypeMemberExportedNameAction : AbstractDataTypeMemberAction, IUndoableAction
    {
        private readonly string _stOldName;
        private readonly string _stNewName;

        /// <summary>
        /// Both names come from the caller, so Undo restores whatever old name was passed in, not a
        /// value read from the member here.
        /// </summary>
        internal ChangeDataTypeMemberExportedNameAction(int iParentId, MemberDataTypeEntry memberEntry, string stOldName, string stNewName, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, memberEntry, dataTypeUndoRedoPerformer)
        {
            _stOldName = stOldName;
            _stNewName = stNewName;
        }

        public string Description
        {
            // Formats the member id together with the old and new names.
            get { return string.Format(Strings.ChangeDataTypeMemberExportedNameAction_Description, _memberEntry.Id, _stOldName, _stNewName); }
        }

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberExportedName(_memberEntry.Id, _stNewName);
            return this;
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberExportedName(_memberEntry.Id, _stOldName);
            return this;
        }
    }
}
