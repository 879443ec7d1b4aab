/*
 * Undoable change of the access right of several data-type members at once. The constructor
 * captures each selected member's current access right in a description. Redo then writes the new
 * right and Undo the old one for every description through the performer, passing on the DoUpdates
 * flag that the base class sets on the last description only.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeDataTypeMembersAccessRightAction : AbstractDataTypeMembersModifyingAction, IUndoableAction
    {
        private readonly EAccessRight _eNewAccessRight;

        internal ChangeDataTypeMembersAccessRightAction(int iParentId, IEnumerable<VariableMappingNode> variableMappingNodes, EAccessRight eNewAccessRight, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, dataTypeUndoRedoPerformer)
        {
            _eNewAccessRight = eNewAccessRight;
            // This must follow the field assignment, because CreateDescription reads
            // _eNewAccessRight while the descriptions are built.
            DetermineChanges(variableMappingNodes);
        }

        public string Description
        {
            get { return string.Format(Strings.ChangeDataTypeMembersAccessRightAction_Description, _eNewAccessRight); }
        }

        protected override AbstractMemberDataTypeEntryChangeDescription CreateDescription(VariableMappingNode variableMappingNode)
        {
            return new MemberDataTypeEntryAccessRightChange(variableMappingNode, _eNewAccessRight);
        }

        protected override void Redo(AbstractMemberDataTypeEntryChangeDescription change)
        {
            // A description of any other type is skipped without an error.
            MemberDataTypeEntryAccessRightChange accessRightChange = change as MemberDataTypeEntryAccessRightChange;
            if (accessRightChange != null)
            {
                _dataTypeUndoRedoPerformer.ChangeMemberAccessRight(change.DoUpdates, change.Id, accessRightChange.NewAccessRight);
            }
        }

        protected override void Undo(AbstractMemberDataTypeEntryChangeDescription change)
        {
            MemberDataTypeEntryAccessRightChange accessRightChange = change as MemberDataTypeEntryAccessRightChange;
            if (accessRightChange != null)
            {
                // Each member goes back to its own captured right, so members that had different
                // rights before are restored individually.
                _dataTypeUndoRedoPerformer.ChangeMemberAccessRight(change.DoUpdates, change.Id, accessRightChange.OldAccessRight);
            }
        }

        /// <summary>
        /// Holds one member's access right before and after the change.
        /// </summary>
        internal class MemberDataTypeEntryAccessRightChange : AbstractMemberDataTypeEntryChangeDescription
        {
            internal MemberDataTypeEntryAccessRightChange(VariableMappingNode varMapNode, EAccessRight eAccessRightNew)
                : base(varMapNode)
            {
                // The old right is read when the action is built, so Undo returns each member to
                // the right it had at that moment.
                OldAccessRight = varMapNode.MemberDataTypeEntry.AccessRights;
                NewAccessRight = eAccessRightNew;
            }

            internal EAccessRight OldAccessRight { get; private set; }

            internal EAccessRight NewAccessRight { get; private set; }
        }
    }
}
