/*
 * Connects the alarm group view to two tree table models and an undo/redo performer through which
 * edits run. One model browses the available alarm groups and the other holds the chosen set.
 * Dropping browser nodes onto the set, and removing the selected set rows, become undoable actions
 * executed by the performer. The view reports its selection through NodeSelectionChanged, which
 * RemoveSelectedNodes later consumes. Each change in the set model is passed to the editor as a
 * modification. RefreshAlarmGroupSetView rebuilds the set from the editor's entries and then
 * updates the Sync tooltip, the Sync enabled state and the configuration hint. Undoing or redoing
 * an entry action reselects the affected node.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using System.Linq;
using System.IO;

using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.View;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup
{
    /// <summary>
    /// The AlarmGroupPresenter coordinates the view for all AlarmGroup nodes and its model interaction.
    /// </summary>
    internal class AlarmGroupPresenter : AbstractPresenter, IAlarmGroupViewListener, IViewListener, IViewListenerSupportsAccessRightsContextMenu
    {
        #region Private fields
        private readonly IAlarmGroupModelListener _alarmGroupModelListener;
        private readonly AlarmGroupBrowseTreeTableModel _alarmGroupTreeTableModel;
        private readonly AlarmGroupSetTreeTableModel _alarmGroupSetTreeTableModel;
        private readonly AlarmGroupUndoRedoPerformer _alarmGroupUndoRedoPerformer;
        /// <summary>
        /// Last selection reported by the view. It is null until a selection arrives and again
        /// after a removal, and in that state RemoveSelectedNodes does nothing.
        /// </summary>
        private IEnumerable<IndexedAlarmGroupSetTreeTableNode> _selectedAlarmGroupSetTreeTableNodes;
        #endregion

        internal AlarmGroupPresenter(IAlarmGroupModelListener view, IecSymbolPublishingEditor iecSymbolPublishingEditor)
        {
            _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
            _alarmGroupModelListener = view;
            _alarmGroupTreeTableModel = AlarmGroupBrowseTreeTableModel.CreateAlarmGroupBrowseTreeTableModel();
            _alarmGroupSetTreeTableModel = AlarmGroupSetTreeTableModel.CreateAlarmGroupSetTreeTableModel(view);
            // The handler must exist before the two SetViewListener calls below, which pass it on.
            // Filter requests from both the set model and the view then go to this handler, not to
            // the presenter.
            FilterHandler = AlarmGroupFilterHandler.CreateAlarmGroupFilterHandler(_alarmGroupModelListener, _alarmGroupSetTreeTableModel);

            _alarmGroupSetTreeTableModel.SetViewListener(FilterHandler);

            _alarmGroupModelListener.SetTableModel(EEditorPosition.AlarmGroupBrowser, _alarmGroupTreeTableModel);
            _alarmGroupModelListener.SetTableModel(EEditorPosition.AlarmGroupSet, _alarmGroupSetTreeTableModel);

            _alarmGroupModelListener.SetViewListener(FilterHandler);

            // OnActionUndoneOrRedone is handed to the performer as its callback.
            _alarmGroupUndoRedoPerformer = new AlarmGroupUndoRedoPerformer(iecSymbolPublishingEditor, OnActionUndoneOrRedone);
            // From here on, every change to the set model reaches AlarmGroupSetViewOnChanged,
            // which forwards it to the editor.
            _alarmGroupSetTreeTableModel.Changed += AlarmGroupSetViewOnChanged;
        }

        #region overrides

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override IUndoRedoPerformer UndoRedoPerformer => _alarmGroupUndoRedoPerformer;

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override IViewListenerSupportsNavigation NavigationHandler { get; }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override IViewListenerSupportsFilter FilterHandler { get; }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override void EndDragDrop(EEditorPosition eInWhichTable, IDataObject dataObject, DragDropEffects eDragDropEffects)
        {
            // Only drops into one of the two alarm group tables that carry a
            // List<AlarmGroupBrowseTreeTableNode> get past this check; anything else is ignored.
            if (!IsExpectedDataAvailable(eInWhichTable, dataObject))
                return;

            // A drop onto the browser passes the check but has no effect; only the set table takes
            // browser nodes.
            if (EEditorPosition.AlarmGroupSet == eInWhichTable)
            {
                var data = (List<AlarmGroupBrowseTreeTableNode>)dataObject.GetData(typeof(List<AlarmGroupBrowseTreeTableNode>));
                List<IUndoableAction> actions = new List<IUndoableAction>();
                // The whole drop becomes one undoable action, so a single undo reverts all dropped
                // nodes together.
                actions.Add(new DragAndDropAlarmGroupBrowserNodesAction(data, _alarmGroupSetTreeTableModel, _alarmGroupUndoRedoPerformer));
                _alarmGroupUndoRedoPerformer.ExecuteUndoableActions(actions);
            }
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override bool IsRelevantPosition(EEditorPosition eEditorPosition)
        {
            // Returns false for every position, including both alarm group tables.
            return false;
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override void PresentationLayerDestroyed()
        {
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override void RefreshPrecompileSet()
        {
            _iecSymbolPublishingEditor.CollectIecPrecompileSymbols();
            _iecSymbolPublishingEditor.CheckConfiguration();
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override void RemoveSelectedNodes()
        {
            // Null when the view has not reported a selection, or right after a removal.
            if (_selectedAlarmGroupSetTreeTableNodes != null)
            {
                List<IUndoableAction> actions = new List<IUndoableAction>();
                var indexedNodes = new List<IndexedAlarmGroupSetTreeTableNode>();
                foreach (var selectedAlarmGroupSetTreeTableNode in _selectedAlarmGroupSetTreeTableNodes)
                {
                    // Each Index/Node pair is copied into a list, so the action holds a filled
                    // list instead of the enumerable the view passed in.
                    indexedNodes.Add(new IndexedAlarmGroupSetTreeTableNode(selectedAlarmGroupSetTreeTableNode.Index, selectedAlarmGroupSetTreeTableNode.Node));
                }

                actions.Add(new RemoveEntriesFromAlarmGroupSetAction(indexedNodes, _alarmGroupSetTreeTableModel, _alarmGroupUndoRedoPerformer));
                _alarmGroupUndoRedoPerformer.ExecuteUndoableActions(actions);
                // Cleared so that a second call removes nothing until the view reports a new
                // selection.
                _selectedAlarmGroupSetTreeTableNodes = null;
            }
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override bool Select(long nPosition)
        {
            // Returns false for every position.
            return false;
        }

        /// <summary>
        /// Overridden from IViewListener.
        /// </summary>
        public override IEnumerable<IMessage> ValidateConfiguration(out Severity eMaxSeverity)
        {
            // The message list is always returned empty; results reach the caller only through
            // eMaxSeverity and the view's hint.
            var result = new List<IMessage>();
            eMaxSeverity = HintSeverityHelper.DetermineMostImportantSeverity(_alarmGroupSetTreeTableModel);
            // Updating the view's hint here is a side effect that RefreshAlarmGroupSetView relies
            // on.
            _alarmGroupModelListener.ShowConfigurationHint(eMaxSeverity);
            return result;
        }

        private static bool IsAlarmGrouRelatedControl(EEditorPosition eInWhichTable)
        {
            // True only for the browser and set positions.
            return eInWhichTable == EEditorPosition.AlarmGroupBrowser ||
                   eInWhichTable == EEditorPosition.AlarmGroupSet;
        }

        /// <summary>
        /// Overridden from AbstractPresenter.
        /// </summary>
        protected override bool IsExpectedDataAvailable(EEditorPosition eInWhichTable, IDataObject dataObject)
        {
            // Short-circuits, so the data object is queried only for alarm group tables.
            return IsAlarmGrouRelatedControl(eInWhichTable) &&
                   dataObject.GetDataPresent(typeof(List<AlarmGroupBrowseTreeTableNode>));
        }

        #endregion overrides

        #region IViewListenerSupportsAccessRightsContextMenu

        /// <summary>
        /// Implementation derived from IViewListenerSupportsAccessRightsContextMenu
        /// </summary>
        public bool CanDisplayContextMenu(EEditorPosition eForWhichControl)
        {
            // No context menu is displayed, for any control.
            return false;
        }

        /// <summary>
        /// Implementation derived from IViewListenerSupportsAccessRightsContextMenu - namely IAccessRightsProvider
        /// </summary>
        public EAccessRight GetUniqueAccessRight()
        {
            // Always ReadWrite, whatever value has been passed to SetAccessRights.
            return EAccessRight.ReadWrite;
        }

        /// <summary>
        /// Implementation derived from IAlarmGroupViewListener
        /// </summary>
        public void NodeSelectionChanged(IEnumerable<IndexedAlarmGroupSetTreeTableNode> selectedNodes)
        {
            // The enumerable is stored as given, not copied; RemoveSelectedNodes enumerates it
            // later.
            _selectedAlarmGroupSetTreeTableNodes = selectedNodes;
        }

        /// <summary>
        /// Implementation derived from IAlarmGroupViewListener - namely IViewListenerSupportsAccessRightsContextMenu
        /// </summary>
        public void SetAccessRights(EAccessRight eAccessRight)
        {
        }

        /// <summary>
        /// Implementation derived from IAlarmGroupViewListener
        /// </summary>
        public void Synchronize()
        {
            // Hands the set model to the undo/redo performer, which applies the synchronization
            // actions.
            _alarmGroupUndoRedoPerformer.ApplySynchronizationActions(_alarmGroupSetTreeTableModel);
        }

        /// <summary>
        /// Implementation derived from IAlarmGroupViewListener
        /// </summary>
        public void ExportConditionIds()
        {
            var saveFileDialog = new SaveFileDialog();
            // JSON is listed first and CSV second. The extension of the chosen file name, not the
            // selected filter, is what goes to the export service as the format.
            saveFileDialog.Filter = "json files (*.json)|*.json|csv file (*.csv)|*.csv";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The object passed is null when GetObjectToRead returns null, or when its
                    // Object is not an IecSymbolPublishingObject.
                    ConditionIdExportService.ExportConditionIds(
                        _iecSymbolPublishingEditor.GetObjectToRead()?.Object as IecSymbolPublishingObject,
                        saveFileDialog.FileName,
                        Path.GetExtension(saveFileDialog.FileName));
                }
                catch (Exception ex)
                {
                    // Each failure is reported twice, as an error in the message storage and in a
                    // modal box, and the exception is not rethrown.
                    var message = new IecSymbolPublishingMessage(EMessageId.ErrExportConditionIdsFailed, ex.Message, 0, Severity.Error);
                    APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, message);
                    MessageBox.Show(Strings.ExportConditionId_Error + "\n" + ex.Message, Strings.ExportConditionId_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Implementation specific from AlarmGroupPresenter
        /// </summary>
        internal void RefreshAlarmGroupBrowserView(Guid owningAppGuid)
        {
            // Clear and Fill run inside the callback for the browser position, so the table is
            // rebuilt for the given application within the refresh scope.
            _alarmGroupModelListener.RefreshOfTableModelInProgress(EEditorPosition.AlarmGroupBrowser,
                () =>
                {
                    _alarmGroupTreeTableModel.Clear();
                    _alarmGroupTreeTableModel.Fill(owningAppGuid);
                });
        }

        /// <summary>
        /// Implementation specific from AlarmGroupPresenter
        /// </summary>
        internal void RefreshAlarmGroupSetView()
        {
            // When the editor has no entry set to read, nothing is refreshed, and the tooltip,
            // Sync state and hint keep their previous values.
            var alarmGroupSetEntrySet = _iecSymbolPublishingEditor.AlarmGroupEntrySetToRead;
            if (alarmGroupSetEntrySet != null)
            {
                // The nodes are built before the refresh; only the swap into the model runs inside
                // the callback.
                var alarmGroupSetTreeTableNodeSet =
                    AlarmGroupSetTreeTableNode.CreateAlarmGroupSetTreeTableNodes(alarmGroupSetEntrySet, _alarmGroupSetTreeTableModel);

                _alarmGroupModelListener.RefreshOfTableModelInProgress(EEditorPosition.AlarmGroupSet,
                    () => { _alarmGroupSetTreeTableModel.Refresh(alarmGroupSetTreeTableNodeSet); });

                // Read after Refresh, so the synchronizations come from the new nodes.
                IEnumerable<ISynchronization> synchronizations = AlarmGroupSetTreeTableNodeSynchronizationsHelper.GetSynchronizations(_alarmGroupSetTreeTableModel);
                // Only synchronizations whose CanCreateAction is true contribute to the tooltip;
                // an empty string is passed as the second argument.
                var tooltip = HintSeverityHelper.BuildTooltipText(synchronizations, string.Empty, sync => sync.CanCreateAction);
                _alarmGroupModelListener.SetTooltip(EEditorPosition.Sync, tooltip);
                // Sync is enabled when at least one synchronization can create an action; an empty
                // set leaves it disabled.
                _alarmGroupModelListener.SetEnabled(EEditorPosition.Sync, synchronizations.Any(sync => sync.CanCreateAction));

                Severity severity;
                // Called so that the view's configuration hint is updated; the returned messages
                // and the severity are discarded.
                ValidateConfiguration(out severity);
            }
        }
        #endregion

        #region Private methods
        private void OnActionUndoneOrRedone(AbstractAction abstractAction)
        {
            // Only alarm group entry actions lead to a reselection; other undone or redone actions
            // are ignored.
            var alarmGroupEntryAction = abstractAction as AbstractAlarmGroupEntryAction;
            if (alarmGroupEntryAction != null)
            {
                // Searches the set model with the action's IsAffectedNode predicate.
                var node = _alarmGroupSetTreeTableModel.FindNode(alarmGroupEntryAction.IsAffectedNode);
                if (node != null)
                {
                    // The affected column is converted to a byte for the view's Select call.
                    _alarmGroupModelListener.Select(node, (byte)alarmGroupEntryAction.AffectedColumn);
                }

                // Runs even when no node was found.
                _alarmGroupModelListener.EnsureVisible();
            }
        }

        /// <summary>
        /// Eventhandler that catches the change-events from the alarm group set view.
        /// In particular, this handler creates a dummy modifier that does nothing to ensure the alarm group sets for online change
        /// mechanism is invoked. Novice users otherwise may except that it doesn't work as we don't triggers it when change don't
        /// affect the application. A new xml document will be created as soon as later any change is triggered by some other modifier.
        /// </summary>
        /// <param name="sender">The actual sender.</param>
        /// <param name="e">Contains info about the change.</param>
        private void AlarmGroupSetViewOnChanged(object sender, TreeTableModelEventArgs e)
        {
            // The parent is preferred. When the event has a parent that is not an
            // AlarmGroupSetTreeTableNode, the result is null and nothing happens; the child is
            // used only when there is no parent.
            AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode = e.Parent != null ? e.Parent as AlarmGroupSetTreeTableNode : e.Child as AlarmGroupSetTreeTableNode;
            if (alarmGroupSetTreeTableNode != null)
            {
                // The lambda checks whether an entry with the node's ObjectGuid exists and changes
                // no entry itself.
                _iecSymbolPublishingEditor.ModifyAlarmGroupSet(alarmGroupEntrySet => alarmGroupEntrySet.ExistsEntry(alarmGroupSetTreeTableNode.ObjectGuid));
            }
        }
        #endregion
    }
}
