/*
 * Describes a member that is still present in a user-defined data type but must be removed.
 * PerformSynchronization removes the member through RemoveDataTypeAndMembers and then drops its id
 * from the parent's child list. MemberDataTypeEntryToRemove exposes that member. The finding is
 * reported as an error from the base constructor, and CreateAction returns null.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    [System.Diagnostics.DebuggerDisplay("Affects: {AffectedMemberName}, Removes member")]
    internal class RemoveMemberSynchronization : ExistingMemberSynchronization, IMemberSynchronization
    {
        #region Constructor
        internal RemoveMemberSynchronization(UserDefDataTypeEntry userDefDataTypeEntry, MemberDataTypeEntry memberEntryToRemove)
            : base(userDefDataTypeEntry, memberEntryToRemove)
        {
        }
        #endregion

        #region IMemberSynchronization Members
        public IEnumerable<int> AffectedColumns
        {
            // Column 2 is reported as affected.
            get { return new int[] { 2 }; }
        }

        public void PerformSynchronization(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry dataTypeEntry)
        {
            // The removal from the set and the removal from the parent's child ids go together, so
            // the parent keeps no id pointing at a deleted entry.
            dataTypeSet.RemoveDataTypeAndMembers(_memberEntry.Id);
            dataTypeEntry.RemoveChildId(_memberEntry.Id);

            _bPerformed = true;
        }

        public MemberDataTypeEntry MemberDataTypeEntryToRemove
        {
            get { return _memberEntry; }
        }
        #endregion

        #region ISynchronization Members
        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            // Do not set/Persist variable mapping if removed.
            return null;
        }

        /// <summary>
        /// Names the data type's symbol type and the member being removed.
        /// </summary>
        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(EMessageId.ErrSymbolTypeWithUnknownMembers,
                string.Format(Strings.SymbolTypeWithUnknownMembers, _userDefDataTypeEntry.SymbolType, _memberEntry.Name),
                lPosition, Severity);
        }
        #endregion
    }
}
