/*
 * A modal dialog that edits a variable mapping in a sortable tree table view, with a filter
 * control and a Sync toolbar button. The constructor builds a VariableMappingPresenter and gives
 * it this dialog as its model listener. Through that listener the presenter can set the table
 * model, the Sync button's state and tooltip, and the filter settings. User actions are forwarded
 * to the presenter: Sync, OK, selection changes and non-left mouse releases that open the context
 * menu. Any open cell edit is committed before changes are applied and again on dispose.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Collections;
using _3S.ElreVia.Controls.Common;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Application;
using _3S.ElreVia.Core.Object;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    /// <summary>
    /// Class for a dialog containing a tree table view to edit the variable mapping of a prepublish node.
    /// </summary>
    public class VariableMappingDialog : Form, IVariableMappingModelListener, IModelListenerSupportsFilter
    {
        #region IModelListenerSupportsFilter-Implementation
        
        /// <summary>
        /// Passes the listener straight to the filter control; the constructor already gave it the
        /// presenter.
        /// </summary>
        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _filterControl.SetViewListener(viewListenerSupportsFilter);
        }

        #endregion

        #region IVariableMappingModelListener-Implementation
        /// <summary>
        /// Set table model of the table view.
        /// </summary>
        /// <param name="tableModel">A <see cref="VariableMappingTreeTableModel"/>.</param>
        public void SetTableModel(VariableMappingTreeTableModel tableModel)
        {
            // The model is assigned to the view first and is then given the view, so the two refer
            // to each other after this call.
            _ttvVariableMapping.Model = tableModel;
            tableModel.SetTreeTableView(_ttvVariableMapping);
        }

        /// <summary>
        /// Enables/Disables buttons in dialog's toolstrip, based on the passed editor position.
        /// </summary>
        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            // Only the Sync position maps to a control in this dialog; other positions are ignored
            // here and in SetTooltip.
            if (EEditorPosition.Sync == eEditorPosition)
            {
                _SyncToolStripButton.Enabled = bEnable;
            }
        }
        
        public void SetTooltip(EEditorPosition eEditorPosition, string stTooltipText)
        {
            if (EEditorPosition.Sync == eEditorPosition)
            {
                _SyncToolStripButton.ToolTipText = stTooltipText;
            }
        }

        /// <summary>
        /// This method and the next three forward unchanged to the filter control, which does the
        /// work.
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
        /// Kept so that ShowDialogAndStoreState can open the dialog modally over this window.
        /// </summary>
        private readonly IWin32Window _owner;
        /// <summary>
        /// The presenter created in the constructor; every event handler below routes its action
        /// through it.
        /// </summary>
        private readonly IVariableMappingViewListener _viewListener;
        
        /// <summary>
        /// Flag in order to recognize if we are currently in this dialog's contextmenu, in order to prevent
        /// opening it multiple times.
        /// </summary>
        private bool _bInContextMenu;

        /// <summary>
        /// The designer creates this container for components such as the tooltip; Dispose only
        /// cleans up when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner of the dialog.</param>
        /// <param name="dataTypeSet">Data Type Set.</param>
        /// <param name="dataTypeSetNode">Parent node of the mapping.</param>
        /// <param name="dataTypeUndoRedoPerformer">A DataTypeUndoRedoPerformer.</param>
        // ReSharper disable once TooManyDependencies
        public VariableMappingDialog(IWin32Window owner, IecDataTypeSet dataTypeSet,
            IecDataTypeSetNode dataTypeSetNode, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
            IAPEnvironmentFacade apEnvironmentFacade)
        {
            // The controls must exist before the event handlers below are attached and before the
            // filter control is initialized.
            InitializeComponent();
            _btnOk.Click += OnOk_Click;
            _ttvVariableMapping.MouseUp += OnTreeTableView_MouseUp;
            _ttvVariableMapping.SelectionChanged += OnTtvVariableMapping_SelectionChanged;
            
            _owner = owner;
            // The presenter receives this dialog, which implements the listener interfaces it can
            // call back on.
            _viewListener = new VariableMappingPresenter(this, dataTypeUndoRedoPerformer, dataTypeSet, dataTypeSetNode, apEnvironmentFacade);

            // The filter control is bound to the table view before it gets its listener.
            _filterControl.Initialize(_ttvVariableMapping);
            _filterControl.SetViewListener(_viewListener);
        }

        internal void ShowDialogAndStoreState(string parentName)
        {
            // The fixed GUID is the key under which every instance of this dialog restores and
            // stores its window state.
            Guid guid = new Guid("{63CC8F77-A08D-45C8-88BD-D493E329A696}");
            DialogHelper.RestoreStateWithPosition(this, guid);
            Text = string.Format(Strings.DialogTitle_VariableMappingDialog, parentName);
            // ShowDialog blocks until the dialog closes, so the state stored afterwards is the
            // size and position at closing time.
            ShowDialog(_owner);

            DialogHelper.StoreState(this, guid);
        }

        private void FinishCurrentEditingProcess()
        {
            int iColumn;
            TreeTableViewNode node = _ttvVariableMapping.GetFocusedNode(out iColumn);
            // The edit is ended only when a focused node exists and its focused column is in edit
            // mode; EndEdit with true commits the typed value.
            if (null != node && node.IsEditing(iColumn))
            {
                node.EndEdit(iColumn, true);
            }
        }

        #region EventHandlers

        private void OnSyncToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The update pair sits in try/finally, so the view resumes painting even if
                // synchronizing throws.
                _ttvVariableMapping.BeginUpdate();
                _viewListener.SynchronizeMembers();
            }
            finally
            {
                _ttvVariableMapping.EndUpdate();
            }
        }

        private void OnOk_Click(object sender, EventArgs e)
        {
            // The pending edit must be committed first, or a value still in the editor would be
            // left out of the applied changes. The button's DialogResult then closes the dialog.
            FinishCurrentEditingProcess();
            _viewListener.ApplyChanges();
        }

        private void OnTtvVariableMapping_SelectionChanged(object sender, EventArgs e)
        {
            // The set gives fast membership tests while the loop walks the rows in view order. If
            // rows 3 and 1 are selected, the list is built as (1, node) and then (3, node), which
            // keeps display order with row indices.
            HashSet<TreeTableViewNode> selectedNodes = new HashSet<TreeTableViewNode>();
            selectedNodes.AddRange(_ttvVariableMapping.SelectedNodes);
            List<IndexedVariableMappingNode> selectedNodeList = new List<IndexedVariableMappingNode>();
            for (int i = 0; i < _ttvVariableMapping.GetNodeCount(false); ++i)
            {
                if (selectedNodes.Contains(_ttvVariableMapping.Nodes[i]))
                {
                    // The cast throws InvalidCastException if a model node is not a
                    // VariableMappingNode.
                    selectedNodeList.Add(new IndexedVariableMappingNode(i, 
                        (VariableMappingNode) _ttvVariableMapping.GetModelNode(_ttvVariableMapping.Nodes[i])));
                }
            }
            _viewListener.NodeSelectionChanged(selectedNodeList);
        }

        private void OnTreeTableView_MouseUp(object sender, MouseEventArgs e)
        {
            // Left-button releases, an empty selection or a menu that is already open all return
            // early, so only other buttons open the menu.
            if (MouseButtons.Left == e.Button || _ttvVariableMapping.SelectedNodes.Count <= 0 || _bInContextMenu)
            {
                return;
            }
            try
            {
                // The flag is set before the menu is shown and cleared in finally, so a MouseUp
                // arriving while the menu is open exits at the check above.
                _bInContextMenu = true;
                if (_viewListener.CanDisplayContextMenu(EEditorPosition.Undefined))
                {
                    AccessRightsContextMenuBuilder builder = new AccessRightsContextMenuBuilder();
                    TD.SandBar.ToolbarItemBase[] extraItems = null;
                    // The export toggle is added as an extra item only when the presenter supplies
                    // one; otherwise extraItems stays null.
                    TD.SandBar.ToolbarItemBase toggleExportMenuButton = _viewListener.CreateToggleExportMenuButtonItem();
                    if (toggleExportMenuButton != null)
                    {
                        extraItems = new TD.SandBar.ToolbarItemBase[] { toggleExportMenuButton };
                    }
                    TD.SandBar.MenuButtonItem clickedMenuItem = builder.DisplayContextMenu(_ttvVariableMapping,
                        new Point(e.X, e.Y), _viewListener, extraItems);
                    // View updates are suspended while the presenter runs the chosen command, so
                    // its changes are shown together afterwards.
                    _ttvVariableMapping.BeginUpdate();
                    _viewListener.Execute(clickedMenuItem);
                    _ttvVariableMapping.EndUpdate();
                }
            }
            finally
            {
                _bInContextMenu = false;
            }
        }
        #endregion
        
        #region Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal with a container present is any open edit committed before
            // the components are disposed.
            if (disposing && (components != null))
            {
                FinishCurrentEditingProcess();

                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VariableMappingDialog));
            this._btnOk = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._SyncToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._btnCancel = new System.Windows.Forms.Button();
            this._filterControl = new FilterControl();
            this._ttvVariableMapping = new SortableTreeTableView();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnOk
            // 
            resources.ApplyResources(this._btnOk, "_btnOk");
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.Name = "_btnOk";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SyncToolStripButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // _SyncToolStripButton
            // 
            resources.ApplyResources(this._SyncToolStripButton, "_SyncToolStripButton");
            this._SyncToolStripButton.Name = "_SyncToolStripButton";
            this._SyncToolStripButton.Click += OnSyncToolStripButton_Click;
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            // 
            // _filterControl
            // 
            resources.ApplyResources(this._filterControl, "_filterControl");
            this._filterControl.BackColor = System.Drawing.SystemColors.Control;
            this._filterControl.Name = "_filterControl";
            // 
            // _ttvVariableMapping
            // 
            this._ttvVariableMapping.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvVariableMapping, "_ttvVariableMapping");
            this._ttvVariableMapping.AutoRestoreSelection = false;
            this._ttvVariableMapping.BackColor = System.Drawing.SystemColors.Window;
            this._ttvVariableMapping.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ttvVariableMapping.DoNotShrinkColumnsAutomatically = false;
            this._ttvVariableMapping.ForceFocusOnClick = false;
            this._ttvVariableMapping.GridLines = true;
            this._ttvVariableMapping.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this._ttvVariableMapping.HideSelection = false;
            this._ttvVariableMapping.ImmediateEdit = true;
            this._ttvVariableMapping.Indent = 20;
            this._ttvVariableMapping.KeepColumnWidthsAdjusted = true;
            this._ttvVariableMapping.Model = null;
            this._ttvVariableMapping.MultiSelect = true;
            this._ttvVariableMapping.Name = "_ttvVariableMapping";
            this._ttvVariableMapping.NoSearchStrings = false;
            this._ttvVariableMapping.OnlyWhenFocused = false;
            this._ttvVariableMapping.OpenEditOnDblClk = true;
            this._ttvVariableMapping.ReadOnly = false;
            this._ttvVariableMapping.Scrollable = true;
            this._ttvVariableMapping.ShowLines = true;
            this._ttvVariableMapping.ShowPlusMinus = false;
            this._ttvVariableMapping.ShowRootLines = false;
            this._ttvVariableMapping.ToggleOnDblClk = false;
            // 
            // VariableMappingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._filterControl);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this._ttvVariableMapping);
            this.Controls.Add(this._btnOk);
            this.Name = "VariableMappingDialog";
            this.ShowIcon = false;
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.ToolTip _toolTip;
        /// <summary>
        /// Its Model starts as null in InitializeComponent and is set later by SetTableModel.
        /// </summary>
        private SortableTreeTableView _ttvVariableMapping;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private FilterControl _filterControl;
        private ToolStripButton _SyncToolStripButton;
        private Button _btnCancel;
    }
}
