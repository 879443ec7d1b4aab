/*
 * Records which member a bulk change touches, by id, and carries a flag that the owning action
 * passes on to the performer.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractMemberDataTypeEntryChangeDescription
    {
        protected AbstractMemberDataTypeEntryChangeDescription(VariableMappingNode varMapNode)
        {
            // A null node, or a node without a member entry, leaves Id at 0.
            if (varMapNode?.MemberDataTypeEntry != null)
            {
                Id = varMapNode.MemberDataTypeEntry.Id;
            }
        }

        protected AbstractMemberDataTypeEntryChangeDescription(int iMemberId)
        {
            Id = iMemberId;
        }

        internal int Id { get; private set; }

        internal bool DoUpdates { get; set; }
    }
}
