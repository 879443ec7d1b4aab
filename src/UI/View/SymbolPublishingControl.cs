/*
 * Hosts two tree-table views in a split container: a precompile set that serves as a drag source,
 * and a symbol set that serves as the drop target and also has a filter bar and a sync button.
 * User actions on the views are passed to ViewListener: dragging, dropping, selecting, pressing
 * Delete, right-clicking and clicking sync. The model side calls back through the listener
 * interfaces to install table models, wrap refreshes, select nodes and enable or retitle the sync
 * button. Focus and column-width changes are marshalled to the primary thread through
 * IEngine.InvokeInPrimaryThread. Event subscriptions are attached in the constructor, dropped when
 * the window handle is destroyed and re-attached when it is recreated.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    public class SymbolPublishingControl : UserControl, ISymbolPublishingModelListener, IModelListener, IModelListenerSupportsFilter
    {
        /// <summary>
        /// Guard for OnTreeTableView_MouseUp: while true, a further MouseUp returns at once instead
        /// of opening a second menu.
        /// </summary>
        private bool _bInContextMenu = false;
        /// <summary>
        /// Records whether AttachEventHandler has run without a matching DetachEventHandler. It
        /// lets OnHandleCreated skip subscribing a second time, which would make every handler fire
        /// twice.
        /// </summary>
        private bool _bEventHandlerAttached = false;
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox;
        private SplitContainerDpiAware SymbolsSplitContainer;
        private TreeTableView _ttvPrecompileSet;
        private SortableTreeTableView _ttvSymbolSet;
        private FilterControl _filterControl;
        private ToolStrip toolStrip1;
        private ToolStripButton _SyncToolStripButton;
        private ToolTip toolTip1;
        private HintPanel hintPanel1;

        /// <summary>
        /// Receives every user action from both views. The event handlers call it without a null
        /// check, so it must be set before the user interacts.
        /// </summary>
        internal ISymbolPublishingViewListener ViewListener { get; private set; }

        internal void SetViewListener(ISymbolPublishingViewListener viewListener)
        {
            ViewListener = viewListener;
        }

        /// <summary>
        /// May be null, in which case EnsureVisible and ShowConfigurationHint do nothing.
        /// </summary>
        internal IecSymbolPublishingEditorView OwningEditorView { get; set; }

        /// <summary>
        /// Routes SetColumnWidthsInPrimary through the engine's primary-thread invoker, so callers
        /// on any thread can request it.
        /// </summary>
        internal void SetColumnWidths()
        {
            ((IEngine)(APEnvironment.Engine)).InvokeInPrimaryThread(new SetColumnWidthsInPrimaryDelegate(SetColumnWidthsInPrimary), new object[0], true);
        }


        #region Constructor

        public SymbolPublishingControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the subscriptions need the views to exist.
            AttachEventHandler();
        }

        #endregion


        #region Event handling

        /// <summary>
        /// The precompile view only starts drags. The symbol view accepts drops and reports
        /// selection, Delete and right-clicks. Every line here must be mirrored in
        /// DetachEventHandler.
        /// </summary>
        private void AttachEventHandler()
        {
            _ttvPrecompileSet.NodeDrag += OnTreeTableView_NodeDrag;
            _ttvPrecompileSet.DragEnter += OnTreeTableView_DragEnterSource;

            _ttvSymbolSet.DragEnter += OnTreeTableView_DragOverOrEnterTarget;
            _ttvSymbolSet.DragOver += OnTreeTableView_DragOverOrEnterTarget;
            _ttvSymbolSet.DragDrop += OnTreeTableView_DragDrop;

            _ttvSymbolSet.SelectionChanged += OnTtvSymbolSet_SelectionChanged;
            _ttvSymbolSet.KeyUp += OnTreeTableView_KeyUp;
            _ttvSymbolSet.MouseUp += OnTreeTableView_MouseUp;

            LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvSymbolSet);
            _bEventHandlerAttached = true;
        }

        private void DetachEventHandler()
        {
            _ttvPrecompileSet.NodeDrag -= OnTreeTableView_NodeDrag;
            _ttvPrecompileSet.DragEnter -= OnTreeTableView_DragEnterSource;

            _ttvSymbolSet.DragEnter -= OnTreeTableView_DragOverOrEnterTarget;
            _ttvSymbolSet.DragOver -= OnTreeTableView_DragOverOrEnterTarget;
            _ttvSymbolSet.DragDrop -= OnTreeTableView_DragDrop;

            _ttvSymbolSet.SelectionChanged -= OnTtvSymbolSet_SelectionChanged;
            _ttvSymbolSet.KeyUp -= OnTreeTableView_KeyUp;
            _ttvSymbolSet.MouseUp -= OnTreeTableView_MouseUp;

            LinkLabelNavigationService.Instance.UnregisterTreeTableView(_ttvSymbolSet);
            _bEventHandlerAttached = false;
        }

        /// <summary>
        /// Maps an event sender to its editor position; any other sender yields Undefined.
        /// </summary>
        private EEditorPosition GetAffectedTreeTableView(object sender)
        {
            if (sender == _ttvPrecompileSet)
            {
                return EEditorPosition.PrecompileSet;
            }
            if (sender == _ttvSymbolSet)
            {
                return EEditorPosition.SymbolSet;
            }

            return EEditorPosition.Undefined;
        }

        /// <summary>
        /// Reverse mapping; positions without a view, such as Undefined or Sync, return null.
        /// </summary>
        private TreeTableView GetAffectedTreeTableView(EEditorPosition eWhichTable)
        {
            TreeTableView viewTreeTableView = null;

            switch (eWhichTable)
            {
                case EEditorPosition.PrecompileSet:
                    viewTreeTableView = _ttvPrecompileSet;
                    break;

                case EEditorPosition.SymbolSet:
                    viewTreeTableView = _ttvSymbolSet;
                    break;
            }

            return viewTreeTableView;
        }

        /// <summary>
        /// Lets any drag that enters the precompile view offer copy or move, without asking the
        /// listener.
        /// </summary>
        private void OnTreeTableView_DragEnterSource(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
        }

        /// <summary>
        /// The listener decides the effect from the target position and the dragged data; a None
        /// result blocks the drop.
        /// </summary>
        private void OnTreeTableView_DragOverOrEnterTarget(object sender, DragEventArgs e)
        {
            var eWhichTableToDragFrom = GetAffectedTreeTableView(sender);
            e.Effect = ViewListener.GetDragDropEffects(eWhichTableToDragFrom, e.Data);
        }

        /// <summary>
        /// Collects the model nodes behind the selected rows and asks the listener for drag data.
        /// The as-cast puts null in the list for any node that is not a TreeNodeWithName.
        /// </summary>
        private void OnTreeTableView_NodeDrag(object sender, TreeTableViewDragEventArgs e)
        {
            var viewTreeTableView = sender as TreeTableView;
            if (viewTreeTableView != null)
            {
                DragDropEffects eDragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;

                var selectedModelNodes = new List<TreeNodeWithName>();
                foreach (TreeTableViewNode viewNode in viewTreeTableView.SelectedNodes)
                {
                    var modelNode = viewTreeTableView.GetModelNode(viewNode);
                    selectedModelNodes.Add(modelNode as TreeNodeWithName);
                }

                // The out parameter replaces the initial copy-or-move value; null drag data
                // cancels the drag.
                var dragData = ViewListener.BeginDrag(selectedModelNodes, out eDragDropEffects);
                if (dragData != null)
                {
                    viewTreeTableView.DoDragDrop(dragData, eDragDropEffects);
                }
            }
        }

        private void OnTreeTableView_DragDrop(object sender, DragEventArgs e)
        {
            var eWhichTableToDropIn = GetAffectedTreeTableView(sender);
            // Passes the effect negotiated during DragOver, so the listener knows whether to copy
            // or move.
            ViewListener.EndDragDrop(eWhichTableToDropIn, e.Data, e.Effect);
        }

        /// <summary>
        /// Reports the selection in row order, together with each row's index. For example, with
        /// rows 0 to 4 and rows 1 and 3 selected, the listener gets (1, node1) and (3, node3).
        /// </summary>
        private void OnTtvSymbolSet_SelectionChanged(object sender, EventArgs e)
        {
            // A hash set keeps the per-row membership test constant-time while the loop walks
            // every row.
            var setSelectedTreeTableViewNodes = new HashSet<TreeTableViewNode>();
            setSelectedTreeTableViewNodes.AddRange(_ttvSymbolSet.SelectedNodes);

            var viewSelectionNodes = new List<IndexedIecSymbolSetNode>();

            for (int i=0; i < _ttvSymbolSet.GetNodeCount(false); ++i)
            {
                if (setSelectedTreeTableViewNodes.Contains(_ttvSymbolSet.Nodes[i]))
                {
                    // Direct cast: a model node that is not an IecSymbolSetNode throws
                    // InvalidCastException.
                    var modelNode = ((IecSymbolSetNode)(_ttvSymbolSet.GetModelNode(_ttvSymbolSet.Nodes[i])));
                    viewSelectionNodes.Add(new IndexedIecSymbolSetNode(i, modelNode));
                }
            }

            ViewListener.NodeSelectionChanged(viewSelectionNodes);
        }

        /// <summary>
        /// Only the Delete key acts. BeginUpdate and EndUpdate make the view repaint once after
        /// removal, and the finally block ends the update even if removal throws.
        /// </summary>
        private void OnTreeTableView_KeyUp(object sender, KeyEventArgs e)
        {
            var viewTreeTableView = sender as TreeTableView;
            if (viewTreeTableView != null && Keys.Delete == e.KeyCode)
            {
                viewTreeTableView.BeginUpdate();
                try
                {
                    ViewListener.RemoveSelectedNodes();
                }
                finally
                {
                    viewTreeTableView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Opens the access-rights context menu for right or middle clicks, and only when rows are
        /// selected. The handler is only subscribed on the symbol view, so the lookups resolve to
        /// that view.
        /// </summary>
        private void OnTreeTableView_MouseUp(object sender, MouseEventArgs e)
        {
            var eWhichTableToDisplayContextMenu = GetAffectedTreeTableView(sender);
            var viewTreeTableView = GetAffectedTreeTableView(eWhichTableToDisplayContextMenu);
            if (MouseButtons.Left == e.Button || viewTreeTableView.SelectedNodes.Count <= 0 || _bInContextMenu)
            {
                return;
            }

            try
            {
                _bInContextMenu = true;
                if (ViewListener.CanDisplayContextMenu(eWhichTableToDisplayContextMenu) && viewTreeTableView != null)
                {
                    var builder = new AccessRightsContextMenuBuilder();
                    // The point is in the view's client coordinates, taken straight from the mouse
                    // event.
                    builder.DisplayContextMenu(viewTreeTableView, new Point(e.X, e.Y), ViewListener, null);
                }
            }
            finally
            {
                // Prevent to show context menu twice, because the event MouseUp occurs more than once!
                _bInContextMenu = false;
            }
        }

        /// <summary>
        /// Wired in InitializeComponent rather than AttachEventHandler, so it survives handle
        /// recreation.
        /// </summary>
        private void OnSyncToolStripButton_Click(object sender, EventArgs e)
        {
            ViewListener.Synchronize();
        }
 
        /// <summary>
        /// On first creation the constructor has already subscribed. After OnHandleDestroyed has
        /// detached, a recreated handle subscribes again here.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!_bEventHandlerAttached)
            {
                AttachEventHandler();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Detach runs before the base call, while the views are still intact.
            DetachEventHandler();
            base.OnHandleDestroyed(e);
        }

        internal void SetEditor(IecSymbolPublishingEditor editor)
        {
            ViewListener.SetOwningEditor(editor);
        }
        #endregion

        #region Methods to be called within the primary thread (using IEngine.InvokeInPrimaryThread())
        /// <summary>
        /// Signature must match SetFocusInPrimary, because InvokeInPrimaryThread passes the
        /// arguments as an object array.
        /// </summary>
        private delegate void SetFocusInPrimaryDelegate(EEditorPosition eInWhichTable, ITreeTableNode node, byte byColumnIndex);

        /// <summary>
        /// Clears every selected row, then selects and focuses the row for node in the given column
        /// and scrolls it into view. If the node has no view row, the view ends with nothing
        /// selected.
        /// </summary>
        private void SetFocusInPrimary(EEditorPosition eInWhichTable, ITreeTableNode node, byte byColumnIndex)
        {
            var viewTreeTableView = GetAffectedTreeTableView(eInWhichTable);
            if (viewTreeTableView != null)
            {
                foreach (TreeTableViewNode viewNode in viewTreeTableView.SelectedNodes)
                {
                    viewNode.Selected = false;
                }

                var viewNodeToSetFocus = viewTreeTableView.GetViewNode(node);
                if (viewNodeToSetFocus != null)
                {
                    viewNodeToSetFocus.Selected = true;
                    viewNodeToSetFocus.Focus((int)byColumnIndex, true);
                    viewNodeToSetFocus.EnsureVisible((int)byColumnIndex);
                }
            }
        }
        private delegate void SetColumnWidthsInPrimaryDelegate();

        /// <summary>
        /// Does nothing when the symbol model cannot adjust column widths.
        /// </summary>
        private void SetColumnWidthsInPrimary()
        {
            ((_ttvSymbolSet.Model as ITableModelSupportsAdjustColumnWidths))?.SetColumnsWidths();
        }

        #endregion
        #region ISymbolPublishingModelListener

        /// <summary>
        /// Installs the model, then gives sortable and width-adjusting models a reference back to
        /// the view. Unknown positions are ignored.
        /// </summary>
        public void SetTableModel(EEditorPosition eForWhichTable, AbstractTreeTableModel tableModel)
        {
            var viewTreeTableView = GetAffectedTreeTableView(eForWhichTable);
            if (viewTreeTableView != null)
            {
                viewTreeTableView.Model = tableModel;
                (tableModel as SortableTreeTableModel)?.SetTreeTableView(viewTreeTableView);
                (tableModel as ITableModelSupportsAdjustColumnWidths)?.SetTreeTableView(viewTreeTableView);
            }
        }

        /// <summary>
        /// Runs the model rebuild inside BeginUpdate, storing expanded nodes before and restoring
        /// them after, so the tree's expansion survives. If the action throws, the restore is
        /// skipped but EndUpdate still runs.
        /// </summary>
        public void RefreshOfTableModelInProgress(EEditorPosition eForWhichTable, TableModelRefreshingAction action)
        {
            var viewTreeTableView = GetAffectedTreeTableView(eForWhichTable);
            if (viewTreeTableView != null)
            {
                try
                {
                    viewTreeTableView.BeginUpdate();
                    viewTreeTableView.StoreExpandedNodes();

                    action.Invoke();

                    viewTreeTableView.RestoreExpandedNodes();
                }
                finally
                {
                    viewTreeTableView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Queued to the primary thread, where SetFocusInPrimary focuses the given column of the
        /// symbol view.
        /// </summary>
        public void Select(IecSymbolSetNode node, byte byColumnIndex)
        {
            ((IEngine)(APEnvironment.Engine)).InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.SymbolSet, node, byColumnIndex }, true);
        }

        /// <summary>
        /// The precompile view always focuses column 0.
        /// </summary>
        public void Select(IecPrecompileSetNode node)
        {
            ((IEngine)(APEnvironment.Engine)).InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[] { EEditorPosition.PrecompileSet, node, (byte)0 }, true);
        }

        public void EnsureVisible()
        {
            OwningEditorView?.EnsureVisible(EEditorPosition.SymbolSet);
        }
        #endregion
        #region IModelListenerSupportsFilter

        /// <summary>
        /// A separate listener from ViewListener. The filter control is bound to the symbol view
        /// before it gets the listener.
        /// </summary>
        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _filterControl.Initialize(_ttvSymbolSet);
            _filterControl.SetViewListener(viewListenerSupportsFilter);
        }

        /// <summary>
        /// This method and the next three only forward to the filter control.
        /// </summary>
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


        #endregion

        /// <summary>
        /// Only the Sync position has an effect; other positions are ignored.
        /// </summary>
        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.Sync:
                    _SyncToolStripButton.Enabled = bEnable;
                    break;
            }
        }

        /// <summary>
        /// Like SetEnabled, only Sync changes; the text goes to the button's own tooltip.
        /// </summary>
        public void SetTooltip(EEditorPosition eEditorPosition, string stTooltipText)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.Sync:
                    _SyncToolStripButton.ToolTipText = stTooltipText;
                    break;
            }
        }

        public void ShowConfigurationHint(Severity eSeverity)
        {
            OwningEditorView?.ShowConfigurationHint(eSeverity, EEditorPosition.SymbolSet);
        }

        /// <summary>
        /// Returns false until a listener exists, so the command stays disabled.
        /// </summary>
        internal bool CanExecuteStandardCommand(Guid commandGuid)
        {
            if (ViewListener == null)
            {
                return false;
            }

            return ViewListener.UndoRedoPerformer.CanExecuteStandardCommand(commandGuid);
        }

        /// <summary>
        /// Without a listener the command is silently skipped.
        /// </summary>
        internal void ExecuteStandardCommand(Guid commandGuid)
        {
            if (ViewListener != null)
            {
                ViewListener.UndoRedoPerformer.ExecuteStandardCommand(commandGuid);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// components holds the tooltip; the child controls are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Panel1 holds the hint panel and the precompile view; Panel2 holds the filter, the symbol
        /// view and the toolbar. Only the symbol view edits on double-click, edits immediately,
        /// draws grid lines and hides tree lines.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolPublishingControl));
            groupBox = new GroupBox();
            SymbolsSplitContainer = new SplitContainerDpiAware();
            _ttvPrecompileSet = new TreeTableView();
            toolStrip1 = new ToolStrip();
            _SyncToolStripButton = new ToolStripButton();
            toolTip1 = new ToolTip(components);
            hintPanel1 = new HintPanel();
            _filterControl = new FilterControl();
            _ttvSymbolSet = new SortableTreeTableView();
            groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)SymbolsSplitContainer).BeginInit();
            SymbolsSplitContainer.Panel1.SuspendLayout();
            SymbolsSplitContainer.Panel2.SuspendLayout();
            SymbolsSplitContainer.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox
            // 
            groupBox.Controls.Add(SymbolsSplitContainer);
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // SymbolsSplitContainer
            // 
            resources.ApplyResources(SymbolsSplitContainer, "SymbolsSplitContainer");
            SymbolsSplitContainer.Name = "SymbolsSplitContainer";
            SymbolsSplitContainer.Panel1.Controls.Add(hintPanel1);
            SymbolsSplitContainer.Panel1.Controls.Add(_ttvPrecompileSet);
            SymbolsSplitContainer.Panel2.Controls.Add(_filterControl);
            SymbolsSplitContainer.Panel2.Controls.Add(_ttvSymbolSet);
            SymbolsSplitContainer.Panel2.Controls.Add(toolStrip1);
            // 
            // _ttvPrecompileSet
            // 
            _ttvPrecompileSet.AllowColumnReorder = false;
            resources.ApplyResources(_ttvPrecompileSet, "_ttvPrecompileSet");
            _ttvPrecompileSet.AutoRestoreSelection = false;
            _ttvPrecompileSet.BackColor = SystemColors.Window;
            _ttvPrecompileSet.BorderStyle = BorderStyle.Fixed3D;
            _ttvPrecompileSet.DoNotShrinkColumnsAutomatically = true;
            _ttvPrecompileSet.ForceFocusOnClick = false;
            _ttvPrecompileSet.GridLines = false;
            _ttvPrecompileSet.HeaderStyle = ColumnHeaderStyle.Clickable;
            _ttvPrecompileSet.HideSelection = false;
            _ttvPrecompileSet.ImmediateEdit = false;
            _ttvPrecompileSet.Indent = 20;
            _ttvPrecompileSet.KeepColumnWidthsAdjusted = true;
            _ttvPrecompileSet.Model = null;
            _ttvPrecompileSet.MultiSelect = true;
            _ttvPrecompileSet.Name = "_ttvPrecompileSet";
            _ttvPrecompileSet.NoSearchStrings = false;
            _ttvPrecompileSet.OnlyWhenFocused = false;
            _ttvPrecompileSet.OpenEditOnDblClk = false;
            _ttvPrecompileSet.ReadOnly = false;
            _ttvPrecompileSet.Scrollable = true;
            _ttvPrecompileSet.ShowLines = true;
            _ttvPrecompileSet.ShowPlusMinus = true;
            _ttvPrecompileSet.ShowRootLines = true;
            _ttvPrecompileSet.SmallImageList = null;
            _ttvPrecompileSet.ToggleOnDblClk = false;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { _SyncToolStripButton });
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            // 
            // _SyncToolStripButton
            // 
            resources.ApplyResources(_SyncToolStripButton, "_SyncToolStripButton");
            _SyncToolStripButton.Name = "_SyncToolStripButton";
            _SyncToolStripButton.Click += OnSyncToolStripButton_Click;
            // 
            // toolTip1
            // 
            toolTip1.AutoPopDelay = 20000;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;
            // 
            // hintPanel1
            // 
            resources.ApplyResources(hintPanel1, "hintPanel1");
            hintPanel1.Name = "hintPanel1";
            // 
            // _filterControl
            // 
            resources.ApplyResources(_filterControl, "_filterControl");
            _filterControl.BackColor = SystemColors.Control;
            _filterControl.Name = "_filterControl";
            // 
            // _ttvSymbolSet
            // 
            _ttvSymbolSet.AllowColumnReorder = false;
            resources.ApplyResources(_ttvSymbolSet, "_ttvSymbolSet");
            _ttvSymbolSet.AutoRestoreSelection = false;
            _ttvSymbolSet.BackColor = SystemColors.Window;
            _ttvSymbolSet.BorderStyle = BorderStyle.Fixed3D;
            _ttvSymbolSet.DoNotShrinkColumnsAutomatically = true;
            _ttvSymbolSet.ForceFocusOnClick = true;
            _ttvSymbolSet.GridLines = true;
            _ttvSymbolSet.HeaderStyle = ColumnHeaderStyle.Clickable;
            _ttvSymbolSet.HideSelection = false;
            _ttvSymbolSet.ImmediateEdit = true;
            _ttvSymbolSet.Indent = 20;
            _ttvSymbolSet.KeepColumnWidthsAdjusted = false;
            _ttvSymbolSet.Model = null;
            _ttvSymbolSet.MultiSelect = true;
            _ttvSymbolSet.Name = "_ttvSymbolSet";
            _ttvSymbolSet.NoSearchStrings = false;
            _ttvSymbolSet.OnlyWhenFocused = false;
            _ttvSymbolSet.OpenEditOnDblClk = true;
            _ttvSymbolSet.ReadOnly = false;
            _ttvSymbolSet.Scrollable = true;
            _ttvSymbolSet.ShowLines = false;
            _ttvSymbolSet.ShowPlusMinus = false;
            _ttvSymbolSet.ShowRootLines = false;
            _ttvSymbolSet.SmallImageList = null;
            _ttvSymbolSet.ToggleOnDblClk = false;
            // 
            // SymbolPublishingControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox);
            Name = "SymbolPublishingControl";
            groupBox.ResumeLayout(false);
            SymbolsSplitContainer.Panel1.ResumeLayout(false);
            SymbolsSplitContainer.Panel1.PerformLayout();
            SymbolsSplitContainer.Panel2.ResumeLayout(false);
            SymbolsSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)SymbolsSplitContainer).EndInit();
            SymbolsSplitContainer.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
