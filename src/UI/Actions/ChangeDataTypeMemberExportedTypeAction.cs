/*
 * Undoable change of one data-type member's exported type. Redo sends the new type string and Undo
 * sends the old one to the performer, each keyed by the member's id, and the parent id comes from
 * the base class.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeDataTypeMemberExportedTypeAction : AbstractDataTypeMemberAction, IUndoableAction
    {
        private readonly string _stOldType;
        private readonly string _stNewType;

        /// <summary>
        /// Both type strings come from the caller, so Undo restores the old value passed in, not
        /// one read from the member here.
        /// </summary>
        internal ChangeDataTypeMemberExportedTypeAction(int iParentId, MemberDataTypeEntry memberEntry, string stOldType, string stNewType, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, memberEntry, dataTypeUndoRedoPerformer)
        {
            _stOldType = stOldType;
            _stNewType = stNewType;
        }

        public string Description
        {
            // Formats the member id together with the old and new type strings.
            get { return string.Format(Strings.ChangeDataTypeMemberExportedTypeAction_Description, _memberEntry.Id, _stOldType, _stNewType); }
        }

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberExportedType(_memberEntry.Id, _stNewType);
            return this;
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberExportedType(_memberEntry.Id, _stOldType);
            return this;
        }
    }
}
