/*
 * Hosts two tree-table views, a browser of available data types and an editable data type set, and
 * routes model updates, selection and filter requests from its listener interfaces into them.
 * SetViewListener(IDataTypeViewListener) has to run before SetEditor, because SetEditor calls
 * through ViewListener. That same call builds the event listener which OnHandleDestroyed detaches
 * and OnHandleCreated attaches again. The set view is registered with the link label navigation
 * service in the constructor, unregistered when the handle is destroyed and registered again when
 * a new handle is made. Selection requests go through the primary thread before they touch a view,
 * and filter calls go to the filter control, which works on the set view.
 */
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Data type view.
/// </summary>
namespace ELREVIA.IecSymbolPublishing.UI.View
{
    public partial class DataTypeControl : UserControl, IDataTypeModelListener, IModelListener, IModelListenerSupportsFilter
    {
        private DataTypeControlEventListener _eventListener;
        /// <summary>
        /// Set only when the handle is destroyed, so OnHandleCreated reattaches and re-registers
        /// after a teardown but not on the first handle creation, when the constructor has already
        /// registered the set view.
        /// </summary>
        private bool _bEventHandlerDetached = false;

        public DataTypeControl()
        {
            InitializeComponent();

            LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvDataTypeSet);
        }

        internal IDataTypeViewListener ViewListener { get; private set; }

        internal void SetViewListener(IDataTypeViewListener viewListener)
        {
            ViewListener = viewListener;
            // The event listener keeps the views and the view listener it is given here, so a
            // later view listener only reaches it through another call to this method.
            _eventListener = new DataTypeControlEventListener(_ttvDataTypeBrowser, _ttvDataTypeSet, ViewListener);
        }

        internal IecSymbolPublishingEditorView OwningEditorView { get; set; }

        /// <summary>
        /// Maps an editor position to one of the two views; any other position yields null, and
        /// callers then do nothing.
        /// </summary>
        private TreeTableView GetAffectedTreeTableView(EEditorPosition eWhichTable)
        {
            TreeTableView ttvResult = null;

            switch (eWhichTable)
            {
                case EEditorPosition.DataTypeBrowser: ttvResult = _ttvDataTypeBrowser; break;
                case EEditorPosition.DataTypeSet: ttvResult = _ttvDataTypeSet; break;
            }
            return ttvResult;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Null-conditional because the handle can be destroyed before SetViewListener has
            // created the event listener.
            _eventListener?.DetachEventHandler();

            LinkLabelNavigationService.Instance.UnregisterTreeTableView(_ttvDataTypeSet);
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
                LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvDataTypeSet);
                _bEventHandlerDetached = false;
            }
        }

        internal void SetEditor(IecSymbolPublishingEditor editor)
        {
            ViewListener.SetOwningEditor(editor);
        }

        /// <summary>
        /// Clears every current selection in the chosen view, then selects, focuses and scrolls to
        /// the node's row at the given column; if the node has no view node, the view is left with
        /// nothing selected.
        /// </summary>
        private void SetFocusInPrimary(EEditorPosition eWhichTable, ITreeTableNode node, byte byColumnIndex)
        {
            TreeTableView ttvToSelect = GetAffectedTreeTableView(eWhichTable);
            if (ttvToSelect == null)
                return;

            foreach (TreeTableViewNode iterNode in ttvToSelect.SelectedNodes)
            {
                iterNode.Selected = false;
            }

            TreeTableViewNode viewNode = ttvToSelect.GetViewNode(node);
            if (viewNode != null)
            {
                viewNode.Selected = true;
                viewNode.Focus(byColumnIndex, true);
                viewNode.EnsureVisible(byColumnIndex);
            }
        }

        public void ShowVariableMappingDialog(IecDataTypeSet dataTypeSet,
            IecDataTypeSetNode dataTypeSetNode,
            IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
            IAPEnvironmentFacade apEnvironmentFacade)

        {
            // The dialog is disposed when the using block ends, after ShowDialogAndStoreState
            // returns for the symbol type of the node's entry.
            using (VariableMappingDialog dialog = new VariableMappingDialog(this, dataTypeSet, dataTypeSetNode, dataTypeUndoRedoPerformer, apEnvironmentFacade))
            {
                IecDataTypeEntry dataTypeEntry = dataTypeSetNode.DataTypeEntry;

                dialog.ShowDialogAndStoreState(dataTypeEntry.SymbolType);
            }
        }

        public void SetTableModel(EEditorPosition eForWhichTable, AbstractTreeTableModel tableModel)
        {
            TreeTableView ttvToChange = GetAffectedTreeTableView(eForWhichTable);
            if (ttvToChange != null)
            {
                // The model is assigned first and then given a reference back to this view, when
                // it is sortable or adjusts column widths, so it can act on the view it now feeds.
                ttvToChange.Model = tableModel;

                (tableModel as SortableTreeTableModel)?.SetTreeTableView(ttvToChange);
                (tableModel as ITableModelSupportsAdjustColumnWidths)?.SetTreeTableView(ttvToChange);
            }
        }

        /// <summary>
        /// Matches SetFocusInPrimary so it can be invoked with an object array; the array's order
        /// and types must match these parameters, hence the (byte)0 cast in Select.
        /// </summary>
        private delegate void SetFocusInPrimaryDelegate(EEditorPosition eWhichTable, ITreeTableNode node, byte byColumnIndex);

        /// <summary>
        /// Runs the refresh between BeginUpdate and EndUpdate with the expanded nodes stored before
        /// and restored after, so a rebuilt model keeps the user's expansion. If the action throws,
        /// restoring is skipped, but the finally block still ends the update.
        /// </summary>
        public void RefreshOfTableModelInProgress(EEditorPosition eForWhichTable, TableModelRefreshingAction action)
        {
            TreeTableView ttvToChange = GetAffectedTreeTableView(eForWhichTable);
            if (ttvToChange != null)
            {
                try
                {
                    ttvToChange.BeginUpdate();
                    ttvToChange.StoreExpandedNodes();

                    action.Invoke();

                    ttvToChange.RestoreExpandedNodes();
                }
                finally
                {
                    ttvToChange.EndUpdate();
                }
            }
        }

        public void Select(IecDataTypeNode node, byte byColumnIndex)
        {
            // A data type node is always selected in the set view, at the requested column.
            APEnvironment.Engine.InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.DataTypeSet, node, byColumnIndex }, true);
        }

        public void Select(IecPrecompileSetNode node)
        {
            // A precompile set node is always selected in the browser view, at column 0.
            APEnvironment.Engine.InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.DataTypeBrowser, node, (byte)0 }, true);
        }

        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            // The filter control is bound to the set view before it receives the listener.
            _filterControl.Initialize(_ttvDataTypeSet);
            _filterControl.SetViewListener(viewListenerSupportsFilter);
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

        public void ShowConfigurationHint(Severity eSeverity)
        {
            // Does nothing without an owning editor view; the hint is always shown for the set
            // position.
            OwningEditorView?.ShowConfigurationHint(eSeverity, EEditorPosition.DataTypeSet);
        }

        public void EnsureVisible()
        {
            // Does nothing without an owning editor view.
            OwningEditorView?.EnsureVisible(EEditorPosition.DataTypeSet);
        }
    }
}
