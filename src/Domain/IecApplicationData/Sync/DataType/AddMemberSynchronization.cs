/*
 * Describes a member that is missing from a user-defined data type and must be added from
 * precompile variable info. PerformSynchronization creates the member entry, links it to its
 * parent in both directions and registers it in the data type set. MemberDataTypeEntryToAdd and
 * CreateMemberNode use that stored entry, so before PerformSynchronization runs they yield null or
 * pass null to the node creator. The finding is reported as information, and CreateAction returns
 * null.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    [System.Diagnostics.DebuggerDisplay("Adds new member {_varInfo.PrecompileId.Name}")]
    internal class AddMemberSynchronization : IMemberSynchronization
    {
        #region Attributes
        private readonly PrecompileInfoVariable _varInfo;
        private readonly UserDefDataTypeEntry _userDefDataTypeEntry;
        /// <summary>
        /// Not readonly, because it stays null until PerformSynchronization assigns it.
        /// </summary>
        private MemberDataTypeEntry _newMemberEntry;

        /// <summary>
        /// Both of these are passed on to the node creator when the new member's node is built.
        /// </summary>
        private readonly IVariableMappingViewListener _variableMappingViewListener;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;
        #endregion

        #region Constructor
        internal AddMemberSynchronization(UserDefDataTypeEntry userDefDataTypeEntry, PrecompileInfoVariable varInfo,
                                          IVariableMappingViewListener variableMappingViewListener, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
        {
            _varInfo = varInfo;
            _userDefDataTypeEntry = userDefDataTypeEntry;
            _variableMappingViewListener = variableMappingViewListener;
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
        }
        #endregion

        #region IMemberSynchronization Members
        public Severity Severity
        {
            get { return Severity.Information; }
        }

        /// <summary>
        /// Names no existing member, because the member being added has no entry until the
        /// synchronization is performed.
        /// </summary>
        public string AffectedMemberName
        {
            get { return null; }
        }

        public IEnumerable<int> AffectedColumns
        {
            // Returns an empty array, so no column is marked as affected.
            get { return new int[0]; }
        }

        public void PerformSynchronization(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry dataTypeEntry)
        {
            // Built from the parent's precompile id and the variable info. The entry is not in the
            // set until AddMemberEntry below.
            _newMemberEntry = dataTypeSet.CreateMemberEntry(dataTypeEntry.PrecompileId, _varInfo);

            // The parent link here and the child id added below are set together, so the entry and
            // its parent point at each other. The new member starts unchecked.
            _newMemberEntry.ParentId = dataTypeEntry.Id;
            _newMemberEntry.Checked = false;

            dataTypeSet.AddMemberEntry(_newMemberEntry);
            dataTypeEntry.AddChildId(_newMemberEntry.Id);

            // Performed becomes true only here and is never reset.
            Performed = true;
        }

        public bool Performed { get; private set; }

        public MemberDataTypeEntry MemberDataTypeEntryToAdd
        {
            get { return _newMemberEntry; }
        }

        public MemberDataTypeEntry MemberDataTypeEntryToRemove
        {
            get { return null; }
        }

        /// <summary>
        /// Uses the variable info's Name as the node's member name. PerformSynchronization must
        /// have run first so that _newMemberEntry is set.
        /// </summary>
        public VariableMappingNode CreateMemberNode(IecDataTypeSet dataTypeSet, IAPEnvironmentFacade apEnvironmentFacade)
        {
            return VariableMappingNodeCreatorService.Instance.CreateMemberNode(_newMemberEntry, dataTypeSet,
                _variableMappingViewListener, _dataTypeUndoRedoPerformer, _varInfo.Name, apEnvironmentFacade);
        }
        #endregion

        #region ISynchronization Members
        public bool CanCreateAction
        {
            get { return true; }
        }

        /// <summary>
        /// Offers no undoable action; the member is added only through PerformSynchronization.
        /// </summary>
        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            return null;
        }

        /// <summary>
        /// Formats the data type's symbol type and the missing variable's name into the information
        /// message.
        /// </summary>
        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(EMessageId.InfSymbolTypeWithMissingMembers,
                string.Format(Strings.SymbolTypeWithMissingMembers, _userDefDataTypeEntry.SymbolType, _varInfo.Name),
                lPosition, Severity);
        }
        #endregion
    }
}
