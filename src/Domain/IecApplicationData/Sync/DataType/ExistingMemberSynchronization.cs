/*
 * Shared base for synchronizations that act on a member entry already present in a user-defined
 * data type. It holds the parent type entry, the member, and a performed flag for subclasses to
 * set in their own PerformSynchronization. It also supplies the IMemberSynchronization parts that
 * do not vary: no member to add, no member node, and CanCreateAction returning true.
 */
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    internal abstract class ExistingMemberSynchronization
    {
        protected readonly UserDefDataTypeEntry _userDefDataTypeEntry;
        protected readonly MemberDataTypeEntry _memberEntry;
        protected bool _bPerformed;

        protected ExistingMemberSynchronization(UserDefDataTypeEntry userDefDataTypeEntry, MemberDataTypeEntry memberEntry)
        {
            _userDefDataTypeEntry = userDefDataTypeEntry;
            _memberEntry = memberEntry;
            _bPerformed = false;
            Severity = Severity.Error;
        }

        /// <summary>
        /// Runs the two-argument constructor first, which sets Error, and then overwrites Severity
        /// with the given value.
        /// </summary>
        protected ExistingMemberSynchronization(UserDefDataTypeEntry userDefDataTypeEntry, MemberDataTypeEntry memberEntry, Severity eSeverity)
            : this (userDefDataTypeEntry, memberEntry)
        {
            Severity = eSeverity;
        }

        internal MemberDataTypeEntry MemberDataTypeEntryToModify
        {
            get { return _memberEntry; }
        }

        public Severity Severity { get; private set; }
        /// <summary>
        /// Reads the member's name at each call rather than caching it at construction.
        /// </summary>
        public string AffectedMemberName { get { return _memberEntry.Name; } }
        public bool Performed { get { return _bPerformed; } }

        public MemberDataTypeEntry MemberDataTypeEntryToAdd
        {
            get { return null; }
        }

        public VariableMappingNode CreateMemberNode(IecDataTypeSet dataTypeSet, IAPEnvironmentFacade apEnvironmentFacade)
        {
            return null;
        }

        public bool CanCreateAction
        {
            get { return true; }
        }
    }
}
