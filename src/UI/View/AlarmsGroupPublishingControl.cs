/*
 * A user control that shows a split pane: an alarm group browser tree on the left, and on the
 * right a filter bar, an alarm group set tree and a toolbar with sync and export buttons.
 * Presenters drive it through the model-listener methods, which push table models, selections,
 * filter state and the sync button's state and tooltip into the views. User actions go back
 * through ViewListener. The internal SetViewListener must run before the toolbar buttons or
 * SetEditor are used, because those calls dereference ViewListener without a null check. Selection
 * and column-width changes are marshalled to the engine's primary thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.UI.Model;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    public partial class AlarmsGroupPublishingControl : UserControl, IAlarmGroupModelListener, IModelListenerSupportsFilter
    {
        /// <summary>
        /// The set view is registered with the navigation service here, once. OnHandleDestroyed
        /// unregisters it and OnHandleCreated registers it again only after a destroy, so the
        /// registrations stay paired.
        /// </summary>
        public AlarmsGroupPublishingControl()
        {
            InitializeComponent();

            LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvAlarmGroupSet);
        }

        #region IAlarmGroupModelListener Members

        /// <summary>
        /// Null until the internal SetViewListener assigns it; only the standard-command methods
        /// below check for null.
        /// </summary>
        internal IAlarmGroupViewListener ViewListener { get; private set; }
        
        /// <summary>
        /// Binds the filter control to the set view before giving it the listener, so the filter
        /// knows which view it acts on when the listener starts calling.
        /// </summary>
        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _filterControl.Initialize(_ttvAlarmGroupSet);
            _filterControl.SetViewListener(viewListenerSupportsFilter);
        }

        /// <summary>
        /// The event listener built here wires both tree views to the given listener. It is the
        /// instance that the handle destroy and create overrides detach and reattach.
        /// </summary>
        internal void SetViewListener(IAlarmGroupViewListener viewListener)
        {
            ViewListener = viewListener;
            _eventListener = new AlarmGroupPublishingControlEventListener(_ttvAlarmGroupBrowser, _ttvAlarmGroupSet, ViewListener);
        }
        
        internal IecSymbolPublishingEditorView OwningEditorView { get; set; }

        private delegate void SetColumnWidthsInPrimaryDelegate();
        /// <summary>
        /// Runs SetColumnWidthsInPrimary through the engine on its primary thread, passing an empty
        /// argument array.
        /// </summary>
        internal void SetColumnWidths()
        {
            ((IEngine)APEnvironment.Engine).InvokeInPrimaryThread(new SetColumnWidthsInPrimaryDelegate(SetColumnWidthsInPrimary), new object[0], true);
        }

        /// <summary>
        /// Maps a sender control back to its position; any other sender gives Undefined.
        /// </summary>
        private EEditorPosition GetAffectedTreeTableView(object sender)
        {
            if (sender == _ttvAlarmGroupBrowser)
            {
                return EEditorPosition.AlarmGroupBrowser;
            }
            else if (sender == _ttvAlarmGroupSet)
            {
                return EEditorPosition.AlarmGroupSet;
            }
            return EEditorPosition.Undefined;
        }
        /// <summary>
        /// Only the browser and set positions map to a view; any other value, such as Undefined or
        /// Sync, yields null, and callers then do nothing.
        /// </summary>
        private TreeTableView GetAffectedTreeTableView(EEditorPosition eWhichTable)
        {
            TreeTableView ttViewAffected = null;

            switch (eWhichTable)
            {
                case EEditorPosition.AlarmGroupBrowser:
                    ttViewAffected = _ttvAlarmGroupBrowser;
                    break;
                case EEditorPosition.AlarmGroupSet:
                    ttViewAffected = _ttvAlarmGroupSet;
                    break;
            }
            return ttViewAffected;
        }

        private void OnSyncToolStripButton_Click(object sender, EventArgs e)
        {
            ViewListener.Synchronize();
        }

        private void OnExportToolStipButton_Click(object sender, EventArgs e)
        {
            ViewListener.ExportConditionIds();
        }

        AlarmGroupPublishingControlEventListener _eventListener;
        /// <summary>
        /// Set only when handle destruction has released the event handlers and the navigation
        /// registration. Because of it, OnHandleCreated re-adds them only after a destroy and not
        /// on first creation, when the constructor has already registered the view.
        /// </summary>
        private bool _bEventHandlerDetached = false;

        /// <summary>
        /// Handlers are detached and the view unregistered before the base call tears the handle
        /// down.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            _eventListener?.DetachEventHandler();
            LinkLabelNavigationService.Instance.UnregisterTreeTableView(_ttvAlarmGroupSet);
            _bEventHandlerDetached = true;

            base.OnHandleDestroyed(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A handle that is made again gets back what OnHandleDestroyed released.
            if (_bEventHandlerDetached)
            {
                _eventListener?.AttachEventHandler();
                LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvAlarmGroupSet);
                _bEventHandlerDetached = false;
            }
        }

        internal void SetEditor(IecSymbolPublishingEditor editor)
        {
            ViewListener.SetOwningEditor(editor);
        }

        private delegate void SetFocusInPrimaryDelegate(EEditorPosition eInWhichTable, ITreeTableNode node, byte byColumnIndex);
        /// <summary>
        /// Clears every current selection first, so that only the target stays selected even though
        /// both views allow multi-select. For example, Select(node, 2) on the set deselects all
        /// nodes, selects node, focuses column 2 and scrolls to it. If the node has no view node,
        /// the selection is left empty.
        /// </summary>
        private void SetFocusInPrimary(EEditorPosition eInWhichTable, ITreeTableNode node, byte byColumnIndex)
        {
            TreeTableView ttViewAffected = GetAffectedTreeTableView(eInWhichTable);
            if (ttViewAffected != null)
            {
                foreach (TreeTableViewNode ttvn in ttViewAffected.SelectedNodes)
                {
                    ttvn.Selected = false;
                }
                TreeTableViewNode nowSelect = ttViewAffected.GetViewNode(node);
                if (nowSelect != null)
                {
                    nowSelect.Selected = true;
                    nowSelect.Focus(byColumnIndex, true);
                    nowSelect.EnsureVisible(byColumnIndex);
                }
            }
        }
        /// <summary>
        /// Only the browser's model is asked to adjust widths; a model without that interface is
        /// skipped.
        /// </summary>
        private void SetColumnWidthsInPrimary()
        {
            (_ttvAlarmGroupBrowser.Model as ITableModelSupportsAdjustColumnWidths)?.SetColumnsWidths();
        }

        /// <summary>
        /// The view gets the model first, then the model gets the view; a model implementing both
        /// interfaces receives the view twice, once per role.
        /// </summary>
        public void SetTableModel(EEditorPosition eForWhichTable, AbstractTreeTableModel tableModel)
        {
            TreeTableView ttViewAffected = GetAffectedTreeTableView(eForWhichTable);
            if (ttViewAffected != null)
            {
                ttViewAffected.Model = tableModel;
                (tableModel as SortableTreeTableModel)?.SetTreeTableView(ttViewAffected);
                (tableModel as ITableModelSupportsAdjustColumnWidths)?.SetTreeTableView(ttViewAffected);
            }
        }
        /// <summary>
        /// Updates are suspended while the action rebuilds the model, and the expanded state is
        /// saved before it and restored after it. ExpandAll then opens every node regardless. The
        /// finally block ends the update even if the action throws.
        /// </summary>
        public void RefreshOfTableModelInProgress(EEditorPosition eForWhichTable, TableModelRefreshingAction action)
        {
            TreeTableView ttViewAffected = GetAffectedTreeTableView(eForWhichTable);
            if (ttViewAffected != null)
            {
                try
                {
                    ttViewAffected.BeginUpdate();
                    ttViewAffected.StoreExpandedNodes();
                    action();
                    ttViewAffected.RestoreExpandedNodes();
                    ttViewAffected.ExpandAll();
                }
                finally
                {
                    ttViewAffected.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Queues focus on the set view at the given column, on the primary thread.
        /// </summary>
        public void Select(AlarmGroupSetTreeTableNode node, byte byColumnIndex)
        {
            ((IEngine)APEnvironment.Engine).InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.AlarmGroupSet, node, byColumnIndex }, true);
        }

        /// <summary>
        /// Browser nodes are always focused at column 0.
        /// </summary>
        public void Select(IecPrecompileSetNode node)
        {
            ((IEngine)APEnvironment.Engine).InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.AlarmGroupBrowser, node, (byte)0 }, true);
        }
     
        /// <summary>
        /// Does nothing when no owning editor view is set.
        /// </summary>
        public void EnsureVisible() 
        {
            OwningEditorView?.EnsureVisible(EEditorPosition.AlarmGroupSet);            
        }

        public void SetFilterColumnsDescription(string stDescription, IEnumerable<uint> uiFilterValues)
        {
            _filterControl.SetFilterColumnsDescription(stDescription, uiFilterValues);
        }

        public void DisplayFilterMenuCommands(IEnumerable<FilterMenuCommand> filterCommands)
        {
            _filterControl.DisplayFilterMenuCommands(filterCommands);
        }

        public void ApplyFilter(ApplyFilterAction action)
        {
            _filterControl.ApplyFilter(action);
        }

        public void ResetFilterText()
        {
            _filterControl.ResetFilterText();
        }

        /// <summary>
        /// Only the Sync position changes anything; all other positions are ignored.
        /// </summary>
        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            if (EEditorPosition.Sync == eEditorPosition)
            {
                _SyncToolStripButton.Enabled = bEnable;
            }
        }
        /// <summary>
        /// As with SetEnabled, only the sync button's tooltip can be set.
        /// </summary>
        public void SetTooltip(EEditorPosition eEditorPosition, string stTooltipText)
        {
            if (EEditorPosition.Sync == eEditorPosition)
            {
                _SyncToolStripButton.ToolTipText = stTooltipText;
            }
        }

        public void ShowConfigurationHint(Severity eSeverity)
        {
            OwningEditorView?.ShowConfigurationHint(eSeverity, EEditorPosition.AlarmGroupSet);
        }
        #endregion

        /// <summary>
        /// Returns false until a view listener exists.
        /// </summary>
        internal bool CanExecuteStandardCommand(Guid commandGuid)
        {
            if (ViewListener == null)
                return false;

            return ViewListener.UndoRedoPerformer.CanExecuteStandardCommand(commandGuid);
        }

        /// <summary>
        /// Silently does nothing when no view listener is set.
        /// </summary>
        internal void ExecuteStandardCommand(Guid commandGuid)
        {
            if (ViewListener != null)
                ViewListener.UndoRedoPerformer.ExecuteStandardCommand(commandGuid);
        }

        /// <summary>
        /// This is the handler the designer attaches to the export button's Click event.
        /// </summary>
        private void _ExportConditionIdsButton_Click(object sender, EventArgs e)
        {
            ViewListener.ExportConditionIds();
        }
    }
}
