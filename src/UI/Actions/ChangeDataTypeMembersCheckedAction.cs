/*
 * Undoable change of the export check flag of one or more data-type members. The list constructor
 * captures each member's current flag through DetermineChanges, while the single-member
 * constructor builds one description by hand. Redo and Undo then send the new or the old flag per
 * description to the performer, passing on DoUpdates.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeDataTypeMembersCheckedAction : AbstractDataTypeMembersModifyingAction, IUndoableAction
    {
        private readonly bool _bNewCheckedFlag;

        internal ChangeDataTypeMembersCheckedAction(int iParentId, IEnumerable<VariableMappingNode> variableMappingNodes, bool bNewCheckedFlag, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, dataTypeUndoRedoPerformer)
        {
            _bNewCheckedFlag = bNewCheckedFlag;
            // This must follow the field assignment, because CreateDescription reads
            // _bNewCheckedFlag while the descriptions are built.
            DetermineChanges(variableMappingNodes);
        }

        /// <summary>
        /// Single-member form: no current value is read. Because DetermineChanges is skipped, the
        /// one description gets DoUpdates set here directly.
        /// </summary>
        internal ChangeDataTypeMembersCheckedAction(int iParentId, int iMemberId, bool bNewCheckedFlag, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, dataTypeUndoRedoPerformer)
        {
            _bNewCheckedFlag = bNewCheckedFlag;
            MemberDataTypeEntryExportChange change = new MemberDataTypeEntryExportChange(iMemberId, bNewCheckedFlag);
            change.DoUpdates = true;
            _changes = new MemberDataTypeEntryExportChange[] { change };
        }

        public string Description
        {
            // Formats only the new flag value, not the members involved.
            get { return string.Format(Strings.ChangeDataTypeMembersCheckedAction_Description, _bNewCheckedFlag); }
        }

        protected override AbstractMemberDataTypeEntryChangeDescription CreateDescription(VariableMappingNode variableMappingNode)
        {
            return new MemberDataTypeEntryExportChange(variableMappingNode, _bNewCheckedFlag);
        }

        protected override void Redo(AbstractMemberDataTypeEntryChangeDescription change)
        {
            // A description of any other type is skipped without an error.
            MemberDataTypeEntryExportChange exportChange = change as MemberDataTypeEntryExportChange;
            if (exportChange != null)
            {
                _dataTypeUndoRedoPerformer.ChangeMemberChecked(change.DoUpdates, change.Id, exportChange.NewChecked);
            }
        }

        protected override void Undo(AbstractMemberDataTypeEntryChangeDescription change)
        {
            MemberDataTypeEntryExportChange exportChange = change as MemberDataTypeEntryExportChange;
            if (exportChange != null)
            {
                _dataTypeUndoRedoPerformer.ChangeMemberChecked(change.DoUpdates, change.Id, exportChange.OldChecked);
            }
        }

        /// <summary>
        /// Holds one member's check flag before and after the change, found by member id.
        /// </summary>
        internal class MemberDataTypeEntryExportChange : AbstractMemberDataTypeEntryChangeDescription
        {
            internal MemberDataTypeEntryExportChange(VariableMappingNode varMapNode, bool bCheckedNew)
                : base(varMapNode)
            {
                // Reads the member's current flag, so Undo restores the value from when the action
                // was built.
                OldChecked = varMapNode.MemberDataTypeEntry.Checked;
                NewChecked = bCheckedNew;
            }

            internal MemberDataTypeEntryExportChange(int iMemberId, bool bCheckedNew)
                : base(iMemberId)
            {
                // Without a member to read, the old flag is taken as the opposite of the new one.
                // For example, a new value of true gives OldChecked false, so Undo sends false.
                OldChecked = !bCheckedNew;
                NewChecked = bCheckedNew;
            }

            internal bool OldChecked { get; private set; }

            internal bool NewChecked { get; private set; }
        }
    }
}
