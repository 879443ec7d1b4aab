/*
 * Describes an existing member whose IEC type must change to a new type. The old type is captured
 * from the member at construction, before PerformSynchronization overwrites it. Because of that,
 * both the undoable action and the message can still name the old and new types afterwards.
 * Severity stays Error from the two-argument base constructor, and the performed flag comes from
 * ExistingMemberSynchronization.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    [System.Diagnostics.DebuggerDisplay("Affects: {AffectedMemberName}, Changes IEC type from {_oldType.UserReadableName} to {_newType.UserReadableName}")]
    internal class ChangedTypeSynchronization : ExistingMemberSynchronization, IMemberSynchronization
    {
        #region Attributes
        private readonly IecTypeInfo _oldType;
        private readonly IecTypeInfo _newType;
        #endregion

        #region Constructor
        internal ChangedTypeSynchronization(UserDefDataTypeEntry dataTypeEntry, MemberDataTypeEntry entry, IecTypeInfo newType)
            : base(dataTypeEntry, entry)
        {
            _newType = newType;
            // Read here, ahead of any PerformSynchronization call, so the original type survives
            // the change.
            _oldType = entry.IecType;
        }
        #endregion

        #region IMemberSynchronization Members
        public IEnumerable<int> AffectedColumns
        {
            get
            {
                // Columns 3 and 4 are reported as affected.
                return new[]{3, 4};
            }
        }

        public void PerformSynchronization(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry dataTypeEntry)
        {
            // Sets the new type and replaces the member's symbol type with the new type's default
            // symbol name, so any earlier symbol name is lost.
            _memberEntry.IecType = _newType;
            _memberEntry.SymbolType = _newType.GetDefaultSymbolName();
            _bPerformed = true;
        }

        public MemberDataTypeEntry MemberDataTypeEntryToRemove
        {
            get { return null; }
        }
        #endregion

        #region ISynchronization Members
        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            // The action gets both types so it can apply or revert the change. A performer that
            // does not implement IDataTypeUndoRedoPerformer arrives as null.
            return new ChangeDataTypeMemberIecTypeAction(_memberEntry, _oldType, _newType, undoRedoPerformer as IDataTypeUndoRedoPerformer);
        }

        public IMessage CreateMessage(long lPosition)
        {
            String stOldTypeName = _oldType.UserReadableName;
            String stNewTypeName = _newType.UserReadableName;

            // If both readable names match ignoring case, e.g. an old and a new alias that both
            // read MyAlias, each name is extended with its base IEC type name. That way the
            // message shows which types actually differ.
            if (stOldTypeName.Equals(stNewTypeName, StringComparison.InvariantCultureIgnoreCase))
            {
                stOldTypeName = String.Format(Strings.AliasedType, stOldTypeName, _oldType.BaseIecType.Name);
                stNewTypeName = String.Format(Strings.AliasedType, stNewTypeName, _newType.BaseIecType.Name);
            }

            return new IecSymbolPublishingMessage(EMessageId.ErrSymbolTypeMembersWithChangedIecType,
                String.Format(Strings.SymbolTypeWithMembersOfChangedIecType,
                    _userDefDataTypeEntry.SymbolType, _memberEntry.Name, stOldTypeName, stNewTypeName),
                lPosition, Severity);
        }
        #endregion
    }
}
