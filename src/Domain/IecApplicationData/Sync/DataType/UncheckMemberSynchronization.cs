/*
 * Describes a data type member that must be unchecked because its enumeration base type is not
 * supported. It is reported as a warning, and PerformSynchronization clears the member's Checked
 * flag. CreateAction returns an undoable action that sets the member, located by parent id and
 * member id, to unchecked. The base type name is used only in the message.
 */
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
    internal class UncheckMemberSynchronization : ExistingMemberSynchronization, IMemberSynchronization
    {
        #region Attributes
        private readonly string _stEnumBaseType;
        #endregion

        #region Constructor
        /// <summary>
        /// Uses the three-argument base constructor, so Severity becomes Warning instead of the
        /// default Error.
        /// </summary>
        internal UncheckMemberSynchronization(UserDefDataTypeEntry dataTypeEntry, MemberDataTypeEntry entry, string stEnumBaseType)
            : base(dataTypeEntry, entry, Severity.Warning)
        {
            _stEnumBaseType = stEnumBaseType;
        }
        #endregion

        #region IMemberSynchronization Members
        public IEnumerable<int> AffectedColumns
        {
            get
            {
                // Column 3 alone is reported as affected.
                return new[] { 3 };
            }
        }

        public void PerformSynchronization(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry dataTypeEntry)
        {
            // Only the Checked flag changes; the member stays in the set and its type is
            // untouched.
            _memberEntry.Checked = false;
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
            // The action identifies the member by its parent entry's id and its own id, and its
            // target value is unchecked. A performer that is not an IDataTypeUndoRedoPerformer
            // reaches it as null.
            return new ChangeDataTypeMembersCheckedAction(_userDefDataTypeEntry.Id, _memberEntry.Id, false, undoRedoPerformer as IDataTypeUndoRedoPerformer);
        }

        public IMessage CreateMessage(long lPosition)
        {
            // The format arguments are the member name, the data type's symbol type and the base
            // type, in that order. The severity passed is Warning, which matches the Severity
            // property.
            return new IecSymbolPublishingMessage(EMessageId.WrnEnumWithUnsupportedBaseType,
                string.Format(Strings.TypeWithUnsupportedEnumBaseType_Warning, _memberEntry.Name, _userDefDataTypeEntry.SymbolType, _stEnumBaseType),
                lPosition, Severity.Warning);
        }
        #endregion
    }
}
