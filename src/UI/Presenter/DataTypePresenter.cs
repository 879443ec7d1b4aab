/*
 * Presents the data type page, which has a browser table of available types and a data type set
 * table of user-defined types chosen for publishing. The constructor creates both table models,
 * the filter handler and the navigation handler, binds them to the view and registers the
 * navigation handler with the editor. Drops into the set table and removals of selected set nodes
 * become undoable actions run through the data type undo/redo performer. After an undo or redo,
 * the affected node is selected again. Edits made in the set table are passed to the editor's data
 * type set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.View;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;

// ReSharper disable once CheckNamespace
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class DataTypePresenter : AbstractPresenter, IDataTypeViewListener
    {
        private readonly IDataTypeModelListener _dataTypeModelListener;
        private readonly IecDataTypeBrowserTreeTableModel _iecDataTypeBrowserTreeTableModel;
        private readonly IecDataTypeSetTreeTableModel _iecDataTypeSetTreeTableModel;
        /// <summary>
        /// Most recent selection reported by the view through NodeSelectionChanged;
        /// RemoveSelectedNodes consumes it and sets it back to null.
        /// </summary>
        private IEnumerable<IndexedIecDataTypeSetNode> _selectedDataTypeSetNodes;
        private readonly DataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;
        private readonly IViewListenerSupportsNavigation _dataTypeNavigationHandler;

        internal DataTypePresenter(IDataTypeModelListener view, IecSymbolPublishingEditor iecSymbolPublishingEditor)
        {
            _dataTypeModelListener = view;
            _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
            _dataTypeUndoRedoPerformer = new DataTypeUndoRedoPerformer(iecSymbolPublishingEditor, OnActionUndoneOrRedone);
            _iecDataTypeBrowserTreeTableModel = new IecDataTypeBrowserTreeTableModel();
            _iecDataTypeSetTreeTableModel = new IecDataTypeSetTreeTableModel(view);
            // The filter handler must exist before the next lines, because both the set model and
            // the view take it as their view listener.
            FilterHandler = new DataTypeFilterHandler(_dataTypeModelListener, _iecDataTypeSetTreeTableModel);
            _iecDataTypeSetTreeTableModel.SetViewListener(FilterHandler);
            _dataTypeModelListener.SetTableModel(EEditorPosition.DataTypeBrowser, _iecDataTypeBrowserTreeTableModel);
            _dataTypeModelListener.SetTableModel(EEditorPosition.DataTypeSet, _iecDataTypeSetTreeTableModel);
            _dataTypeModelListener.SetViewListener(FilterHandler);
            _dataTypeModelListener.SetFilterColumnsDescription(
                _iecDataTypeSetTreeTableModel.GetFilterColumnsDescription(_iecDataTypeSetTreeTableModel.FilterColumns),
                _iecDataTypeSetTreeTableModel.GetFilterColumns(_iecDataTypeSetTreeTableModel.FilterColumns));
            _dataTypeNavigationHandler = new DataTypeNavigationHandler(_dataTypeModelListener, _iecSymbolPublishingEditor, _iecDataTypeBrowserTreeTableModel,
                _iecDataTypeSetTreeTableModel);
            _iecSymbolPublishingEditor.RegisterNavigationHandler(_dataTypeNavigationHandler);

            // The handler added here is removed in PresentationLayerDestroyed, so that the view's
            // teardown detaches the model from this presenter.
            _iecDataTypeSetTreeTableModel.Changed += IecDataTypeSetViewOnChanged;
        }

        internal void RefreshDataTypeBrowserView(IEnumerable<PrecompileInfoItem> appItems, IEnumerable<PrecompileInfoItem> poolItems,
            List<KeyValuePair<string, List<PrecompileInfoItem>>> libItems, Guid owningAppGuid)
        {
            // Clear and Fill run inside the view's refresh callback, so the browser table is
            // rebuilt from scratch on each call and the rebuild happens through the view.
            _dataTypeModelListener.RefreshOfTableModelInProgress(EEditorPosition.DataTypeBrowser, () =>
            {
                _iecDataTypeBrowserTreeTableModel.Clear();
                _iecDataTypeBrowserTreeTableModel.Fill(appItems, poolItems, libItems, owningAppGuid);
            });
        }

        internal void RefreshDataTypeSetView()
        {
            // Get actual precompiled information
            IecDataTypeSet iecDataTypeSet = _iecSymbolPublishingEditor.IecDataTypeSetToRead;
            if (iecDataTypeSet == null)
            {
                // Empty because mapping is not yet precompiled
                return;
            }

            // Nodes are rebuilt from the editor's precompiled set. They get the undo/redo
            // performer and navigation handler so their own edits go through the same undo
            // history.
            IEnumerable<IecDataTypeNode> typeSet = IecDataTypeNode.CreateTypeNodesFrom(iecDataTypeSet, _iecSymbolPublishingEditor.APEnvironmentFacade,
                _dataTypeUndoRedoPerformer, _dataTypeNavigationHandler);
            _dataTypeModelListener.RefreshOfTableModelInProgress(EEditorPosition.DataTypeSet, () => _iecDataTypeSetTreeTableModel.Refresh(typeSet));

            Severity eMaxSeverity;
            // Runs only to refresh the view's configuration hint for the new nodes; the returned
            // message list is ignored.
            ValidateConfiguration(out eMaxSeverity);
        }

        private void IecDataTypeSetViewOnChanged(object sender, TreeTableModelEventArgs e)
        {
            // A change on a child is reported against its parent when there is one, so a member
            // edit is resolved to its owning data type node. A node that is not a set node is
            // ignored.
            IecDataTypeSetNode node = (e.Parent ?? e.Child) as IecDataTypeSetNode;
            if (node != null)
            {
                // The callback returns whether the node's id still exists in the data type set,
                // and that result goes back to ModifyDataTypeSet.
                _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet => dataTypeSet.ExistsEntry(node.Id));
            }
        }

        private bool IsDataTypeRelatedControl(EEditorPosition eInWhichTable)
        {
            return EEditorPosition.DataTypeBrowser == eInWhichTable || EEditorPosition.DataTypeSet == eInWhichTable;
        }

        protected override bool IsExpectedDataAvailable(EEditorPosition eInWhichTable, IDataObject dataObject)
        {
            // A drop is accepted only on one of the two data type tables and only when it carries
            // a List of TreeNodeWithName, the format the base class's BeginDrag produces.
            return IsDataTypeRelatedControl(eInWhichTable) &&
                   dataObject.GetDataPresent(typeof(List<TreeNodeWithName>));
        }

        /// <summary>
        /// Called by the undo/redo performer after each undo or redo. Only data type entry actions
        /// are handled: the affected node is searched with the action's own predicate and selected
        /// in the column the action touched. The view then scrolls to it, even when the node was
        /// not found.
        /// </summary>
        private void OnActionUndoneOrRedone(AbstractAction abstractAction)
        {
            AbstractDataTypeEntryAction action = abstractAction as AbstractDataTypeEntryAction;
            if (action != null)
            {
                IecDataTypeNode node = _iecDataTypeSetTreeTableModel.FindNode(new IecDataTypeSetTreeTableModel.GenericDataTypeNodeFindingAction(action.IsAffectedNode));
                if (node != null)
                {
                    _dataTypeModelListener.Select(node, (byte) action.AffectedColumn);
                }

                _dataTypeModelListener.EnsureVisible();
            }
        }

        public override void PresentationLayerDestroyed()
        {
            _iecDataTypeSetTreeTableModel.Changed -= IecDataTypeSetViewOnChanged;
        }

        public override void RefreshPrecompileSet()
        {
            _iecSymbolPublishingEditor.CollectIecPrecompileSymbols();
            _iecSymbolPublishingEditor.CheckConfiguration();
        }

        /// <summary>
        /// Severity comes from the set table model's hints and is also shown in the view. The
        /// returned list is always empty, so callers get the result only through eMaxSeverity.
        /// </summary>
        public override IEnumerable<IMessage> ValidateConfiguration(out Severity eMaxSeverity)
        {
            List<IMessage> messages = new List<IMessage>();
            eMaxSeverity = HintSeverityHelper.DetermineMostImportantSeverity(_iecDataTypeSetTreeTableModel);
            _dataTypeModelListener.ShowConfigurationHint(eMaxSeverity);
            return messages;
        }

        public override void EndDragDrop(EEditorPosition eInWhichTable, IDataObject dataObject, DragDropEffects eDragDropEffects)
        {
            if (IsExpectedDataAvailable(eInWhichTable, dataObject))
            {
                // Drops onto the browser table pass the check above but do nothing; only the set
                // table takes new types.
                if (EEditorPosition.DataTypeSet == eInWhichTable)
                {
                    // Adding new user-defined data type works only, if filter is empty, therefore clear the current filter.
                    FilterHandler.FilterChanged(string.Empty);
                    _dataTypeModelListener.ResetFilterText();
                    List<TreeNodeWithName> draggedTreeTableModels = (List<TreeNodeWithName>)dataObject.GetData(typeof(List<TreeNodeWithName>));
                    // ReSharper disable once UseObjectOrCollectionInitializer
                    List<IUndoableAction> actions = new List<IUndoableAction>();

                    // The cast assumes every dragged node is a browser node, which holds for drags
                    // that start in the browser table.
                    actions.Add(new DragAndDropDataTypeBrowserNodesAction(draggedTreeTableModels.Cast<IecDataTypeBrowserNode>(), _iecDataTypeSetTreeTableModel, _dataTypeUndoRedoPerformer));

                    _dataTypeUndoRedoPerformer.ExecuteUndoableActions(actions);
                }
            }
        }

        public void NodeSelectionChanged(IEnumerable<IndexedIecDataTypeSetNode> selectedNodes)
        {
            _selectedDataTypeSetNodes = selectedNodes;
        }

        public override void RemoveSelectedNodes()
        {
            // Without a selection reported since the last removal, nothing happens.
            if (_selectedDataTypeSetNodes != null)
            {
                // ReSharper disable once UseObjectOrCollectionInitializer
                List<IUndoableAction> actions = new List<IUndoableAction>();

                List<IndexedUserDefDataTypeEntry> dataTypeEntries = new List<IndexedUserDefDataTypeEntry>();
                foreach (IndexedIecDataTypeSetNode node in _selectedDataTypeSetNodes)
                {
                    // Each entry keeps the node's row index next to its user-defined entry, which
                    // lets undo put it back where it was.
                    dataTypeEntries.Add(new IndexedUserDefDataTypeEntry(node.Index, node.DataTypeSetNode.DataTypeEntry as UserDefDataTypeEntry));
                }

                // All selected entries go into one action, so a single undo restores the whole
                // removal.
                actions.Add(new RemoveEntriesFromDataTypeSetAction(dataTypeEntries, _dataTypeUndoRedoPerformer));
                _dataTypeUndoRedoPerformer.ExecuteUndoableActions(actions);

                // Clearing the selection stops a repeated call from removing the same entries
                // twice.
                _selectedDataTypeSetNodes = null;
            }
        }

        public void DisplayVariableMapping(IecDataTypeSetNode dataTypeSetNode)
        {
            if (dataTypeSetNode == null || dataTypeSetNode is InvalidDataTypeSetNode)
            {
                return;
            }

            // Types without members have no variable mapping to show, so no dialog opens for them.
            if ((dataTypeSetNode.DataTypeEntry as UserDefDataTypeEntry).HasChildren)
            {
                IecDataTypeSet iecDataTypeSet = _iecSymbolPublishingEditor.IecDataTypeSetToRead;
                if (iecDataTypeSet != null)
                {
                    // Create a duplicate of the actual precompiled information because the dialog may change it depending on the user actions,
                    // because that would also change the precompiled information of the mapping
                    iecDataTypeSet = _iecSymbolPublishingEditor.APEnvironmentFacade.DuplicateIecDataTypeSet(iecDataTypeSet);
                    _dataTypeModelListener.ShowVariableMappingDialog(iecDataTypeSet, dataTypeSetNode, _dataTypeUndoRedoPerformer,
                        _iecSymbolPublishingEditor.APEnvironmentFacade);
                }
            }
        }

        /// <summary>
        /// Decodes a packed position into configuration aspect, set entry id, editor table and
        /// sub-position, then maps the table and sub-position to a column index. It selects a node
        /// only for a data type set aspect on a data type table whose entry id is found. Every
        /// other case returns false, which lets callers try another presenter.
        /// </summary>
        public override bool Select(long nPosition)
        {
            EConfigurationAspect eConfigurationAspect;
            int iItemSetEntryId;
            EEditorPosition eEditorPosition;
            EEditorSubPosition eEditorSubPosition;
            PositionCalculator.Instance.EvaluatePosition(nPosition, out eConfigurationAspect, out iItemSetEntryId, out eEditorPosition, out eEditorSubPosition);
            byte iColumn = PositionToColumnMappingService.Instance.MapToColumnIndex(eEditorPosition, eEditorSubPosition);
            if (EConfigurationAspect.DataTypeSet == eConfigurationAspect)
            {
                if (IsDataTypeRelatedControl(eEditorPosition))
                {
                    IecDataTypeNode dataTypeNode = _iecDataTypeSetTreeTableModel.FindNode(iItemSetEntryId);
                    if (dataTypeNode != null)
                    {
                        _dataTypeModelListener.Select(dataTypeNode, iColumn);
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool IsRelevantPosition(EEditorPosition eEditorPosition)
        {
            return IsDataTypeRelatedControl(eEditorPosition);
        }

        public override IUndoRedoPerformer UndoRedoPerformer
        {
            get { return _dataTypeUndoRedoPerformer; }
        }

        public override IViewListenerSupportsNavigation NavigationHandler
        {
            get { return _dataTypeNavigationHandler; }
        }

        public override IViewListenerSupportsFilter FilterHandler { get; }
    }
}
