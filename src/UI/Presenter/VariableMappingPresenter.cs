/*
 * Builds the variable-mapping tree-table model for one user-defined data type entry, registers
 * itself as view listener with both that model and the mediator, and obtains the member
 * synchronizations at construction. User edits (member synchronization, access-right changes,
 * export toggling) are queued as undoable actions in a list and handed to the undo/redo performer
 * only when ApplyChanges runs. Meanwhile the tree-table nodes are changed directly, so the view
 * already shows the pending state. The selection reported through NodeSelectionChanged is the
 * shared state that the context-menu methods read. The Sync button's enabled state and tooltip are
 * computed in the constructor and cleared after SynchronizeMembers.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AccessRights;
    using Actions;
    using Domain;
    using Domain.IecApplicationData.Sync;
    using Domain.IecApplicationData.Sync.DataType;
    using Domain.IecDataTypeEditing;
    using Infrastructure.Messages;
    using _3S.ElreVia.Core.LanguageModel;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;
    using _3S.ElreVia.Utilities;
    using _3S.ElreVia.Utilities.SandBar.MenuItems;
    using Model;
    using TD.SandBar;
    using View;

    /// <summary>
    /// Presenter for the VariableMapping View
    /// </summary>
    internal class VariableMappingPresenter : IVariableMappingViewListener, IViewListenerSupportsFilter, IViewListenerSupportsAccessRightsContextMenu
    {
        private readonly IAPEnvironmentFacade _apEnvironmentFacade;
        private readonly IVariableMappingModelListener _modelListener;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;
        private readonly VariableMappingTreeTableModel _vmttModel;
        private readonly IecDataTypeSet _dataTypeSetToRead;
        private readonly UserDefDataTypeEntry _dataTypeEntryToRead;
        private readonly IecDataTypeSetNode _dataTypeSetNode;
        private readonly IEnumerable<IMemberSynchronization> _synchronizations;
        /// <summary>
        /// Pending undoable actions in the order they were queued. Nothing in this class removes
        /// entries, so each ApplyChanges call passes every action queued since construction.
        /// </summary>
        private readonly List<IUndoableAction> _lstActions;
        /// <summary>
        /// Stays null until the view first reports a selection. CanDisplayContextMenu and
        /// GetUniqueAccessRight check for null. SetAccessRights, CreateToggleExportMenuButtonItem
        /// and Execute dereference it directly, so they rely on the context menu being shown only
        /// when CanDisplayContextMenu returned true.
        /// </summary>
        private IEnumerable<IndexedVariableMappingNode> _selectedVariableMappingNodes;

        /// <summary/>
        /// <param name="modelListener">Related model (Mediator objekt)</param>
        /// <param name="dataTypeUndoRedoPerformer">allows to add Actions to PELTELOR transaction concept</param>
        /// <param name="dataTypeSet">the datatype set with the data type definition</param>
        /// <param name="apEnvironmentFacade">Provides access to environment services</param>
        /// <param name="dataTypeSetNode">User selected data type</param>
        internal VariableMappingPresenter(IVariableMappingModelListener modelListener, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer, IecDataTypeSet dataTypeSet, IecDataTypeSetNode dataTypeSetNode, IAPEnvironmentFacade apEnvironmentFacade)
        {
            this._apEnvironmentFacade = apEnvironmentFacade;
            this._modelListener = modelListener;
            this._dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
            // The model is flagged global only when the node has an IEC sign and that sign's POU
            // type is a global variable list. A node without a sign gives false.
            bool global = (dataTypeSetNode.IecSign != null) && (Operator.GlobalVariableList == dataTypeSetNode.IecSign.POUType);
            this._vmttModel = new VariableMappingTreeTableModel(modelListener, global);
            this._vmttModel.SetViewListener(this);
            this._dataTypeSetNode = dataTypeSetNode;
            this._dataTypeSetToRead = dataTypeSet;
            // The entry is looked up by id in the given set, so later reads and the
            // synchronizations work on the set's entry rather than on the node's own DataTypeEntry
            // object.
            this._dataTypeEntryToRead = dataTypeSet.FindEntryById(dataTypeSetNode.DataTypeEntry.Id);
            this._lstActions = new List<IUndoableAction>();
            // OfType keeps only the member-level synchronizations. This same sequence feeds node
            // creation, the Sync tooltip and SynchronizeMembers.
            this._synchronizations = DataTypeSetSynchronizingService.Instance.Synchronize(this._dataTypeSetToRead, this._dataTypeEntryToRead, this._dataTypeSetNode.IecSign, this, dataTypeUndoRedoPerformer).OfType<IMemberSynchronization>();
            IEnumerable<VariableMappingNode> nodes = VariableMappingNodeCreatorService.Instance.CreateMemberNodes(dataTypeSet, this._dataTypeEntryToRead, this, dataTypeUndoRedoPerformer, this._synchronizations, apEnvironmentFacade);
            this._vmttModel.Refresh(nodes);
            // The table model is handed to the mediator before the view listener and filter
            // description are set, so the filter description refers to a model the view already
            // holds.
            this._modelListener.SetTableModel(this._vmttModel);
            this._modelListener.SetViewListener(this);
            this._modelListener.SetFilterColumnsDescription(this._vmttModel.GetFilterColumnsDescription(this._vmttModel.FilterColumns), this._vmttModel.GetFilterColumns(this._vmttModel.FilterColumns));

            // The node's hint severity is determined only from synchronizations that can create an
            // action. The Sync button is enabled only when that severity counts as available.
            Severity severity = dataTypeSetNode.DetermineHintSeverity(new GenericSynchronizationCheckingAction(sync => sync.CanCreateAction));
            this._modelListener.SetEnabled(EEditorPosition.Sync, HintSeverityHelper.IsSeverityAvailable(severity));

            // The tooltip is built from the same filtered synchronizations and the same
            // CanCreateAction check, with the hint text formatted using the entry's symbol type.
            string toolTipText = HintSeverityHelper.BuildTooltipText(this._synchronizations, string.Format(Strings.SyncMembers_Hint2, this._dataTypeEntryToRead.SymbolType), new GenericSynchronizationCheckingAction(sync => sync.CanCreateAction));
            this._modelListener.SetTooltip(EEditorPosition.Sync, toolTipText);
        }

        /// <summary/>
        /// <param name="stNewFilter">Changed filter</param>
        public void FilterChanged(string stNewFilter)
        {
            this._vmttModel.SetFilter(stNewFilter);
        }

        /// <summary>
        /// Select Filter Columns
        /// </summary>
        public void SelectFilterColumns()
        {
            // Offers None, each single column and All. Each enum value is cast to uint, the form
            // in which filter columns reach FilterColumnsChanged.
            EVariableMappingFilter[] filterColumns = { EVariableMappingFilter.None, EVariableMappingFilter.ExportedName, EVariableMappingFilter.IecName, EVariableMappingFilter.DataType, EVariableMappingFilter.ExportedType, EVariableMappingFilter.All };
            var filterCommands = this._vmttModel.CreateFilterCommands(filterColumns.Select(f => (uint)f));
            this._modelListener.DisplayFilterMenuCommands(filterCommands);
        }

        /// <summary/>
        /// <param name="uiFilterColumns">Changed filter Columns</param>
        public void FilterColumnsChanged(uint uiFilterColumns)
        {
            this._modelListener.SetFilterColumnsDescription(this._vmttModel.GetFilterColumnsDescription(uiFilterColumns), this._vmttModel.GetFilterColumns(uiFilterColumns));
        }

        #region Synchronize Members

        /// <summary>
        /// Synchronize the Firmware-Members  with the IEC Datatype-Members
        /// </summary>
        public void SynchronizeMembers()
        {
            // The first pass collects member entries to add or remove and any new tree nodes; the
            // data is changed only later, through queued actions.
            List<VariableMappingNode> memberNodesToAdd = new List<VariableMappingNode>();
            List<MemberDataTypeEntry> memberDataTypeEntriesToAdd = new List<MemberDataTypeEntry>();
            List<MemberDataTypeEntry> memberDataTypeEntriesToRemove = new List<MemberDataTypeEntry>();

            foreach (var currSynchronization in this._synchronizations)
            {
                // Must run before the add/remove entries and CreateMemberNode are read, because
                // those results are read straight after it.
                currSynchronization.PerformSynchronization(this._dataTypeSetToRead, this._dataTypeEntryToRead);

                if (currSynchronization.MemberDataTypeEntryToAdd != null)
                {
                    memberDataTypeEntriesToAdd.Add(currSynchronization.MemberDataTypeEntryToAdd);
                }

                if (currSynchronization.MemberDataTypeEntryToRemove != null)
                {
                    memberDataTypeEntriesToRemove.Add(currSynchronization.MemberDataTypeEntryToRemove);
                }

                var mappingNode = currSynchronization.CreateMemberNode(this._dataTypeSetToRead, this._apEnvironmentFacade);

                if (mappingNode != null)
                {
                    memberNodesToAdd.Add(mappingNode);
                }
            }

            // All added members go into one action and all removed members into another, so each
            // batch is undone as a unit. Both actions are only queued here, not executed.
            if (memberDataTypeEntriesToAdd.Any())
            {
                var actionAddDataTypeMembers = new AddMissingDataTypeMembersAction(this._dataTypeSetNode.DataTypeEntry.Id, memberDataTypeEntriesToAdd, this._dataTypeUndoRedoPerformer);
                this.AddAction(actionAddDataTypeMembers);
            }

            if (memberDataTypeEntriesToRemove.Any())
            {
                var actionRemoveDataTypeMembers = new RemoveDataTypeMembersAction(this._dataTypeSetNode.DataTypeEntry.Id, memberDataTypeEntriesToRemove, this._dataTypeUndoRedoPerformer);
                this.AddAction(actionRemoveDataTypeMembers);
            }

            // A second pass queues the per-synchronization actions after the add/remove actions.
            // Only synchronizations marked Performed contribute, and a null action is skipped.
            foreach (var currSynchronization in this._synchronizations)
            {
                if (currSynchronization.Performed)
                {
                    var synchronizationAction = currSynchronization.CreateAction(this._dataTypeUndoRedoPerformer);

                    if (synchronizationAction != null)
                    {
                        this.AddAction(synchronizationAction);
                    }
                }
            }

            // The completion action is queued last on every call, even when no synchronization
            // produced a change.
            this.AddAction(new UserDefDataTypeEntrySynchronizedCompletedAction(this._dataTypeEntryToRead, this._dataTypeUndoRedoPerformer));

            // Removed members leave the tree model before new nodes are added, and data types are
            // refreshed afterwards so they reflect the synchronized members.
            this._vmttModel.RemoveNodes(memberDataTypeEntriesToRemove);
            this._vmttModel.AddNodes(memberNodesToAdd);
            this._vmttModel.RefreshDataTypesAfterSync();

            this._modelListener.SetTableModel(this._vmttModel);
            // After a sync the button is disabled and the tooltip emptied directly, without
            // recomputing the hint severity.
            this._modelListener.SetEnabled(EEditorPosition.Sync, false);
            this._modelListener.SetTooltip(EEditorPosition.Sync, string.Empty);
        }
        #endregion

        #region IVariableMappingViewListener implementation

        /// <summary>
        /// Adds an action to a list
        /// </summary>
        /// <param name="action">an action</param>
        public void AddAction(IUndoableAction action)
        {
            this._lstActions.Add(action);
        }

        /// <summary>
        /// performs a list of actions for undo/redo
        /// </summary>
        public void ApplyChanges()
        {
            // Passes the whole queued list in insertion order, so actions queued by
            // SynchronizeMembers and the context menu run in the order the user triggered them.
            this._dataTypeUndoRedoPerformer.ExecuteUndoableActions(this._lstActions);
        }

        #endregion

        #region IViewListenerSupportsAccessRightsContextMenu implementation

        /// <summary>
        /// Information about the current selected VariableMappingNode
        /// </summary>
        /// <param name="selectedNodes">Row of the selected node</param>
        public void NodeSelectionChanged(IEnumerable<IndexedVariableMappingNode> selectedNodes)
        {
            this._selectedVariableMappingNodes = selectedNodes;
        }

        /// <summary/>
        /// <param name="eForWhichControl">Control for which the context menu should be displayed.</param>
        public bool CanDisplayContextMenu(EEditorPosition eForWhichControl)
        {
            // A context menu is offered only when at least one node is selected; both a null and
            // an empty selection give false.
            return (this._selectedVariableMappingNodes != null) && this._selectedVariableMappingNodes.Any();
        }

        /// <summary>
        /// Gets the unique access of all selected <see cref="VariableMappingNode"/>s or None if there are nodes with different access rights selected. 
        /// </summary>
        /// <returns>Unique access right.</returns>
        public EAccessRight GetUniqueAccessRight()
        {
            if (this._selectedVariableMappingNodes == null)
            {
                return EAccessRight.None;
            }

            // Four scans over the selection. A single right is returned only when it is the only
            // one of these four present. Example: one Read node and one Write node set existsRead
            // and existsWrite, so none of the three branches match and None is returned. An empty
            // selection also yields None.
            bool existsNone = this._selectedVariableMappingNodes.Any(vmn => vmn.MappingNode.MemberDataTypeEntry.AccessRights == EAccessRight.None);
            bool existsRead = this._selectedVariableMappingNodes.Any(vmn => EAccessRight.Read == vmn.MappingNode.MemberDataTypeEntry.AccessRights);
            bool existsWrite = this._selectedVariableMappingNodes.Any(vmn => EAccessRight.Write == vmn.MappingNode.MemberDataTypeEntry.AccessRights);
            bool existsReadWrite = this._selectedVariableMappingNodes.Any(vmn => EAccessRight.ReadWrite == vmn.MappingNode.MemberDataTypeEntry.AccessRights);

            if (!existsNone && existsRead && !existsWrite && !existsReadWrite)
            {
                return EAccessRight.Read;
            }

            if (!existsNone && !existsRead && existsWrite && !existsReadWrite)
            {
                return EAccessRight.Write;
            }

            if (!existsNone && !existsRead && !existsWrite && existsReadWrite)
            {
                return EAccessRight.ReadWrite;
            }

            return EAccessRight.None;
        }

        /// <summary>
        /// Sets new access rights on selected <see cref="VariableMappingNode"/>.
        /// </summary>
        /// <param name="eAccessRight">New access right</param>
        public void SetAccessRights(EAccessRight eAccessRight)
        {
            // The data change is queued as an undoable action, then the selected nodes are updated
            // at once so the view shows the new right before ApplyChanges.
            var actionChangeDataTypeMembersAccessRight = new ChangeDataTypeMembersAccessRightAction(this._dataTypeEntryToRead.Id, this._selectedVariableMappingNodes.Select<IndexedVariableMappingNode, VariableMappingNode>(x => x.MappingNode), eAccessRight, this._dataTypeUndoRedoPerformer);
            this.AddAction(actionChangeDataTypeMembersAccessRight);
            this.ModifyAllSelectedVariableMappingNode(variableMappingNode => variableMappingNode.MemberDataTypeEntry.AccessRights = eAccessRight);
        }

        /// <summary>
        /// Create ToolbarMenuItem 'Export' for context menu
        /// </summary>
        public ToolbarItemBase CreateToggleExportMenuButtonItem()
        {
            // The description is built from the current selection and travels as the menu item's
            // tag, which Execute later recognizes.
            ToggleExportFlagDescription toggleExportFlagDescription = new ToggleExportFlagDescription(this._selectedVariableMappingNodes.Select<IndexedVariableMappingNode, VariableMappingNode>(x => x.MappingNode));
            return toggleExportFlagDescription.CreateMenuItem();
        }

        /// <summary>
        /// Handles click on a toolbar menu item
        /// </summary>
        /// <param name="contextMenuItem">Clicked menu item</param>
        public void Execute(ToolbarItemBase contextMenuItem)
        {
            // Menu items whose tag is not a ToggleExportFlagDescription, and a null item, are
            // ignored.
            if (contextMenuItem?.Tag is ToggleExportFlagDescription)
            {
                ToggleExportFlagDescription toggleExportFlagDescription = (ToggleExportFlagDescription)contextMenuItem?.Tag;
                var actionChangeDataTypeMembersChecked = new ChangeDataTypeMembersCheckedAction(this._dataTypeEntryToRead.Id, this._selectedVariableMappingNodes.Select<IndexedVariableMappingNode, VariableMappingNode>(x => x.MappingNode), toggleExportFlagDescription.NewCheckedState, this._dataTypeUndoRedoPerformer);
                this.AddAction(actionChangeDataTypeMembersChecked);

                // The new state is copied into a local so the lambda captures a plain value.
                var newCheckedState = toggleExportFlagDescription.NewCheckedState;
                this.ModifyAllSelectedVariableMappingNode(variableMappingNode => variableMappingNode.MemberDataTypeEntry.Checked = newCheckedState);
            }
        }
        #endregion

        /// <summary>
        /// Delegate for a VariableMappingNode generic modifying action. 
        /// </summary>
        /// <param name="action"><see cref="VariableMappingNode"/> to modify by this delegate.</param>
        private delegate void GenericVariableMappingNodeModifyingAction(VariableMappingNode action);

        /// <summary>
        /// Execute a modifying action on all selected <see cref="VariableMappingNode"/>.
        /// </summary>
        /// <param name="action">The modifying action to execute for each selected node.</param>
        private void ModifyAllSelectedVariableMappingNode(GenericVariableMappingNodeModifyingAction action)
        {
            // Each selected node is modified and then reported to the tree model one at a time, so
            // every changed row is refreshed. A null selection would throw here.
            foreach (var variableMappingNode in this._selectedVariableMappingNodes)
            {
                action(variableMappingNode.MappingNode);
                this._vmttModel.RaiseChanged(variableMappingNode);
            }
        }
    }
}
