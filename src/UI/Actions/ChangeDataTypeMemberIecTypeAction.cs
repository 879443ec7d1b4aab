/*
 * Undoable change of one data-type member's IEC type. Redo passes the new IecTypeInfo and Undo
 * passes the old one to the performer by member id, and the parent node comes from the member
 * entry.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeDataTypeMemberIecTypeAction : AbstractDataTypeMemberAction, IUndoableAction
    {
        private readonly IecTypeInfo _OldType;
        private readonly IecTypeInfo _NewType;

        /// <summary>
        /// The parent id is read from memberEntry itself, so memberEntry must not be null; the old
        /// type is supplied by the caller.
        /// </summary>
        internal ChangeDataTypeMemberIecTypeAction(MemberDataTypeEntry memberEntry, IecTypeInfo oldType, IecTypeInfo newType, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(memberEntry.ParentId, memberEntry, dataTypeUndoRedoPerformer)
        {
            _NewType = newType;
            _OldType = oldType;
        }

        public string Description
        {
            // The two IecTypeInfo objects are formatted as they are, so their text is whatever
            // their ToString returns.
            get { return string.Format(Strings.ChangeDataTypeMemberIecTypeAction_Description, _memberEntry.Id, _OldType, _NewType); }
        }

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberIecType(_memberEntry.Id, _NewType);
            return this;
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.ChangeMemberIecType(_memberEntry.Id, _OldType);
            return this;
        }
    }
}
