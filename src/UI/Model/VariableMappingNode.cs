using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// One row of the variable mapping dialog, wrapping a member of a symbol type; edits change the
    /// node's own entry and are collected as undoable actions by the view listener.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {MemberDataTypeEntry.Name}, NameExported = {MemberDataTypeEntry.NameExported}")]
    public class VariableMappingNode : AbstractTreeTableNodeSupportsSynchronize, ITreeTableNode2, ITreeTableNodeSupportsFilter, ITreeTableNodeProvidesIcon, ITreeTableNodeSupportsAdditionalSymbol
    {
        protected static readonly Image IMAGE_PROBLEM = Bitmap.FromHicon(Icons.Problem.Handle);
        private static readonly Image IMAGE_WARNING = Bitmap.FromHicon(Icons.Warning.Handle);
        private readonly IecDataTypeSet _dataTypeSet;
        private readonly IVariableMappingViewListener _viewListener;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;
        private readonly IAPEnvironmentFacade _apEnvironmentFacade;
        private readonly bool _bIsValid;
        private readonly bool _bIsFunctionBlock;
        /// <summary>
        /// Pending synchronization of the member, or null; it is shown as hint until performed.
        /// </summary>
        protected readonly IMemberSynchronization _synchronization;
        /// <summary>
        /// Symbol types offered for the member's IEC type; built lazily and reset after a sync.
        /// </summary>
        private readonly ResettableLazy<IecTypeComboBoxItem[]> _availableSymbolTypeItems;

        public VariableMappingNode(MemberDataTypeEntry memberEntry, IecDataTypeSet dataTypeSet, IVariableMappingViewListener viewListener, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer, IMemberSynchronization synchronization, bool bIsValid, bool bIsFunctionBlock, IAPEnvironmentFacade apEnvironmentFacade)
        {
            MemberDataTypeEntry = memberEntry;
            _dataTypeSet = dataTypeSet;
            _viewListener = viewListener;
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
            _synchronization = synchronization;
            _bIsValid = bIsValid;
            _bIsFunctionBlock = bIsFunctionBlock;
            _apEnvironmentFacade = apEnvironmentFacade;
            _availableSymbolTypeItems = new ResettableLazy<IecTypeComboBoxItem[]>(() => _dataTypeSet.GetAllMatchingDataTypeEntries(MemberDataTypeEntry.IecType).Select(t => new IecTypeComboBoxItem(true, t.SymbolType)).ToArray());
        }

        public MemberDataTypeEntry MemberDataTypeEntry { get; }

        public int Id => MemberDataTypeEntry.Id;

        /// <summary>
        /// An invalid node becomes valid once its synchronization has been performed.
        /// </summary>
        internal bool IsValid => _bIsValid || _synchronization?.Performed == true;

        /// <summary>
        /// Called after the members were synchronized, because the entry's IEC type and symbol
        /// type may have changed and the synchronization may be performed now.
        /// </summary>
        internal void RefreshDataTypeAfterSync()
        {
            _availableSymbolTypeItems.Reset();
            ResetSynchronizations();
        }

        /// <summary>
        /// The current symbol type is taken from the offered items so the combo box selects it;
        /// a user defined, non-enum type missing in the set is marked as not available.
        /// </summary>
        private IecTypeComboBoxItem CurrentSymbolTypeItem
        {
            get
            {
                string stSymbolType = MemberDataTypeEntry.SymbolType;
                return _availableSymbolTypeItems.Value.FirstOrDefault(item => item.Name.Equals(stSymbolType))
                       ?? new IecTypeComboBoxItem(!RequiresSymbolTypeEntry || _dataTypeSet.ContainsDataType(stSymbolType), stSymbolType);
            }
        }

        /// <summary>
        /// Enums are published without a symbol type of their own, like in
        /// IecDataTypeSetValidatorService.AreAllReferencedSymbolTypesAvailable.
        /// </summary>
        private bool RequiresSymbolTypeEntry => MemberDataTypeEntry.IsUserDefType && !MemberDataTypeEntry.IecType.IsEnum;

        /// <summary>
        /// A symbol type not available may be replaced by any offered one; otherwise there must be
        /// another one to choose.
        /// </summary>
        private bool SupportsSelectionOfSymbolType()
        {
            if (!RequiresSymbolTypeEntry)
                return false;
            var items = _availableSymbolTypeItems.Value;
            return CurrentSymbolTypeItem.IsValid ? 1 < items.Length : items.Any();
        }

        #region ITreeTableNode Members

        public ITreeTableNode Parent => null;

        public int ChildCount => 0;

        public bool HasChildren => false;

        public ITreeTableNode GetChild(int nIndex)
        {
            return null;
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case VariableMappingTreeTableModel.COLUMNIDX_CHECKED:
                    return MemberDataTypeEntry.Checked;
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDNAME:
                    return MemberDataTypeEntry.NameExported;
                case VariableMappingTreeTableModel.COLUMNIDX_IECNAME:
                    return new IconLabelTreeTableViewCellData(GetImage(nColumnIndex), MemberDataTypeEntry.Name);
                case VariableMappingTreeTableModel.COLUMNIDX_IECTYPE:
                    return new IconLabelTreeTableViewCellData(GetImage(nColumnIndex), MemberDataTypeEntry.IecType.UserReadableName);
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE:
                    return new EditableComboBoxValue(GetImage(nColumnIndex), _availableSymbolTypeItems.Value, CurrentSymbolTypeItem);
                case VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    return new AccessRightComboBoxValue(AccessRightComboBoxItem.AllItems, AccessRightComboBoxItem.CreateInstance(MemberDataTypeEntry.AccessRights));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The action is created before the entry changes, because it reads the old value from
        /// the node; it is only collected and runs when the dialog's changes are applied.
        /// </summary>
        public void SetValue(int nColumnIndex, object value)
        {
            IUndoableAction action = null;
            int iParentId = MemberDataTypeEntry.ParentId;
            switch (nColumnIndex)
            {
                case VariableMappingTreeTableModel.COLUMNIDX_CHECKED:
                    if (value is bool bChecked && bChecked != MemberDataTypeEntry.Checked)
                    {
                        action = new ChangeDataTypeMembersCheckedAction(iParentId, new[] { this }, bChecked, _dataTypeUndoRedoPerformer);
                        MemberDataTypeEntry.Checked = bChecked;
                    }
                    break;
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDNAME:
                    string stOldName = MemberDataTypeEntry.NameExported;
                    string stNewName = (string)value;
                    if (stOldName.Equals(stNewName))
                        return;

                    // The new name must be an identifier unique among the other members; the
                    // member's own name does not count as used.
                    HashSet<string> usedIdentifiers = _dataTypeSet.FindEntryById(iParentId).AllMemberIdentifiers(_dataTypeSet);
                    usedIdentifiers.Remove(stOldName);
                    stNewName = Utilities.CheckIdentifier(stNewName, usedIdentifiers, out string stErrorMessage) ?? stOldName;
                    if (!string.IsNullOrEmpty(stErrorMessage))
                        _apEnvironmentFacade.ShowErrorMessage(stErrorMessage, "Information_NameIsNotAValidIdentifier");
                    if (stNewName.Equals(stOldName))
                        return;

                    action = new ChangeDataTypeMemberExportedNameAction(iParentId, MemberDataTypeEntry, stOldName, stNewName, _dataTypeUndoRedoPerformer);
                    MemberDataTypeEntry.NameExported = stNewName;
                    break;
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE:
                    if (value is IecTypeComboBoxItem newType && !newType.Name.Equals(MemberDataTypeEntry.SymbolType))
                    {
                        action = new ChangeDataTypeMemberExportedTypeAction(iParentId, MemberDataTypeEntry, MemberDataTypeEntry.SymbolType, newType.Name, _dataTypeUndoRedoPerformer);
                        MemberDataTypeEntry.SymbolType = newType.Name;
                    }
                    break;
                case VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    if (value is AccessRightComboBoxItem item && item.AccessRight != MemberDataTypeEntry.AccessRights)
                    {
                        action = new ChangeDataTypeMembersAccessRightAction(iParentId, new[] { this }, item.AccessRight, _dataTypeUndoRedoPerformer);
                        MemberDataTypeEntry.AccessRights = item.AccessRight;
                    }
                    break;
            }

            // Unchanged values and read-only columns record nothing and raise no event.
            if (action == null)
                return;
            _viewListener.AddAction(action);
            Model.RaiseChanged(new TreeTableModelEventArgs(Parent, -1, this));
        }

        /// <summary>
        /// Nothing can be edited before the node is valid; the IEC name and type never.
        /// </summary>
        public bool IsEditable(int nColumnIndex)
        {
            if (!IsValid)
                return false;
            switch (nColumnIndex)
            {
                case VariableMappingTreeTableModel.COLUMNIDX_CHECKED:
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDNAME:
                case VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    return true;
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE:
                    return SupportsSelectionOfSymbolType();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Leaf nodes have no children, so there is nothing to swap.
        /// </summary>
        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }

        public ITreeTableModel Model { get; set; }

        #endregion

        #region ITreeTableNodeSupportsFilter Members

        public uint GetTextualFilter(int iColumnIndex)
        {
            switch (iColumnIndex)
            {
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDNAME:
                    return (uint)EVariableMappingFilter.ExportedName;
                case VariableMappingTreeTableModel.COLUMNIDX_IECNAME:
                    return (uint)EVariableMappingFilter.IecName;
                case VariableMappingTreeTableModel.COLUMNIDX_IECTYPE:
                    return (uint)EVariableMappingFilter.DataType;
                case VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE:
                    return (uint)EVariableMappingFilter.ExportedType;
                default:
                    return (uint)EVariableMappingFilter.None;
            }
        }

        #endregion

        #region ITreeTableNodeProvidesIcon Members

        public virtual Image GetImage(int nColumnIndex)
        {
            var severity = HintSeverity;
            if (HintSeverityHelper.IsToDisplayTooltip(severity, Synchronizations, nColumnIndex))
            {
                return severity == Severity.Error ? IMAGE_PROBLEM : IMAGE_WARNING;
            }
            return null;
        }

        /// <summary>
        /// A hint tooltip takes priority; the access rights column otherwise names the right, and
        /// for members of a structure explains where their access rights are set.
        /// </summary>
        public string GetToolTipText(int nColumnIndex)
        {
            if (HintSeverityHelper.IsToDisplayTooltip(HintSeverity, Synchronizations, nColumnIndex))
            {
                return HintSeverityHelper.BuildTooltipText(Synchronizations, _synchronization.CanCreateAction ? Strings.ExecuteSyncHint : string.Empty, nColumnIndex);
            }
            if (VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS == nColumnIndex)
            {
                string stAccessRight = AccessRightComboBoxItem.CreateInstance(MemberDataTypeEntry.AccessRights).Text;
                return _bIsFunctionBlock ? stAccessRight : stAccessRight + Environment.NewLine + Strings.StructureComponentsAccessRightsHint;
            }
            return string.Empty;
        }

        #endregion

        #region DetermineSynchronizations implementation

        /// <summary>
        /// Only the node's own synchronization counts, and only as long as it is not performed.
        /// </summary>
        public override Severity DetermineSynchronizations()
        {
            Synchronizations = _synchronization == null || _synchronization.Performed ? Array.Empty<ISynchronization>() : new ISynchronization[] { _synchronization };
            return HintSeverityHelper.DetermineMaximumSeverity(Synchronizations);
        }

        #endregion

        #region ITreeTableNodeSupportsAdditionalSymbol Members

        /// <summary>
        /// The dropdown symbol marks a symbol type that can be chosen.
        /// </summary>
        public bool IsToDrawAdditionalSymbol(int nColumnIndex)
        {
            return VariableMappingTreeTableModel.COLUMNIDX_EXPORTEDTYPE == nColumnIndex && IsEditable(nColumnIndex);
        }

        #endregion
    }
}
