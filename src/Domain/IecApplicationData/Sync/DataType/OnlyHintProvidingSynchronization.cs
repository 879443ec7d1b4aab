/*
 * Adapts the general hint-only synchronization to the member synchronization interface for data
 * type members. It carries a message, a severity, one affected column and a member name, but
 * changes nothing. PerformSynchronization does no work, Performed stays false, and there is no
 * member to add, remove or show as a node.
 */
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    /// <summary>
    /// The base class of the same name in the Sync namespace receives the message id, text,
    /// severity and affected column.
    /// </summary>
    internal class OnlyHintProvidingSynchronization : Sync.OnlyHintProvidingSynchronization, IMemberSynchronization
    {
        internal OnlyHintProvidingSynchronization(EMessageId eMessageId, string stMessage, Severity eSeverity,
                                                  int iAffectedColumn, string stAffectedMemberName)
            : base(eMessageId, stMessage, eSeverity, iAffectedColumn)
        {
            AffectedMemberName = stAffectedMemberName;
        }

        public string AffectedMemberName { get; private set; }

        /// <summary>
        /// Always false, matching a PerformSynchronization that makes no change.
        /// </summary>
        public bool Performed
        {
            get { return false; }
        }

        public Domain.IecDataTypeEditing.MemberDataTypeEntry MemberDataTypeEntryToAdd
        {
            get { return null; }
        }

        public Domain.IecDataTypeEditing.MemberDataTypeEntry MemberDataTypeEntryToRemove
        {
            get { return null; }
        }

        public VariableMappingNode CreateMemberNode(Domain.IecDataTypeEditing.IecDataTypeSet dataTypeSet, IAPEnvironmentFacade apEnvironmentFacade)
        {
            return null;
        }

        public void PerformSynchronization(Domain.IecDataTypeEditing.IecDataTypeSet dataTypeSet, Domain.IecDataTypeEditing.UserDefDataTypeEntry dataTypeEntry)
        {
            // no work to do
        }
    }
}
