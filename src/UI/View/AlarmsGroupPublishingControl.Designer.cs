namespace ELREVIA.IecSymbolPublishing.UI.View
{
	partial class AlarmsGroupPublishingControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlarmsGroupPublishingControl));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.SymbolsSplitContainer = new _3S.ElreVia.Controls.Controls.SplitContainerDpiAware();
            this.hintPanel1 = new ELREVIA.IecSymbolPublishing.UI.Controls.HintPanel();
            this._ttvAlarmGroupBrowser = new _3S.ElreVia.Controls.Controls.TreeTableView();
            this._filterControl = new ELREVIA.IecSymbolPublishing.UI.Controls.FilterControl();
            this._ttvAlarmGroupSet = new ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._SyncToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._ExportConditionIdsButton = new System.Windows.Forms.ToolStripButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SymbolsSplitContainer)).BeginInit();
            this.SymbolsSplitContainer.Panel1.SuspendLayout();
            this.SymbolsSplitContainer.Panel2.SuspendLayout();
            this.SymbolsSplitContainer.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.SymbolsSplitContainer);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // SymbolsSplitContainer
            // 
            resources.ApplyResources(this.SymbolsSplitContainer, "SymbolsSplitContainer");
            this.SymbolsSplitContainer.Name = "SymbolsSplitContainer";
            // 
            // SymbolsSplitContainer.Panel1
            // 
            this.SymbolsSplitContainer.Panel1.Controls.Add(this.hintPanel1);
            this.SymbolsSplitContainer.Panel1.Controls.Add(this._ttvAlarmGroupBrowser);
            // 
            // SymbolsSplitContainer.Panel2
            // 
            this.SymbolsSplitContainer.Panel2.Controls.Add(this._filterControl);
            this.SymbolsSplitContainer.Panel2.Controls.Add(this._ttvAlarmGroupSet);
            this.SymbolsSplitContainer.Panel2.Controls.Add(this.toolStrip1);
            // 
            // hintPanel1
            // 
            resources.ApplyResources(this.hintPanel1, "hintPanel1");
            this.hintPanel1.Name = "hintPanel1";
            // 
            // _ttvAlarmGroupBrowser
            // 
            this._ttvAlarmGroupBrowser.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvAlarmGroupBrowser, "_ttvAlarmGroupBrowser");
            this._ttvAlarmGroupBrowser.AutoRestoreSelection = false;
            this._ttvAlarmGroupBrowser.BackColor = System.Drawing.SystemColors.Window;
            this._ttvAlarmGroupBrowser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ttvAlarmGroupBrowser.DoNotShrinkColumnsAutomatically = true;
            this._ttvAlarmGroupBrowser.ForceFocusOnClick = false;
            this._ttvAlarmGroupBrowser.GridLines = false;
            this._ttvAlarmGroupBrowser.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this._ttvAlarmGroupBrowser.HideSelection = false;
            this._ttvAlarmGroupBrowser.ImmediateEdit = false;
            this._ttvAlarmGroupBrowser.Indent = 20;
            this._ttvAlarmGroupBrowser.KeepColumnWidthsAdjusted = true;
            this._ttvAlarmGroupBrowser.Model = null;
            this._ttvAlarmGroupBrowser.MultiSelect = true;
            this._ttvAlarmGroupBrowser.Name = "_ttvAlarmGroupBrowser";
            this._ttvAlarmGroupBrowser.NoSearchStrings = false;
            this._ttvAlarmGroupBrowser.OnlyWhenFocused = false;
            this._ttvAlarmGroupBrowser.OpenEditOnDblClk = false;
            this._ttvAlarmGroupBrowser.ReadOnly = false;
            this._ttvAlarmGroupBrowser.Scrollable = true;
            this._ttvAlarmGroupBrowser.ShowLines = true;
            this._ttvAlarmGroupBrowser.ShowPlusMinus = true;
            this._ttvAlarmGroupBrowser.ShowRootLines = true;
            this._ttvAlarmGroupBrowser.SmallImageList = null;
            this._ttvAlarmGroupBrowser.ToggleOnDblClk = false;
            // 
            // _filterControl
            // 
            resources.ApplyResources(this._filterControl, "_filterControl");
            this._filterControl.BackColor = System.Drawing.SystemColors.Control;
            this._filterControl.Name = "_filterControl";
            // 
            // _ttvAlarmGroupSet
            // 
            this._ttvAlarmGroupSet.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvAlarmGroupSet, "_ttvAlarmGroupSet");
            this._ttvAlarmGroupSet.AutoRestoreSelection = false;
            this._ttvAlarmGroupSet.BackColor = System.Drawing.SystemColors.Window;
            this._ttvAlarmGroupSet.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ttvAlarmGroupSet.DoNotShrinkColumnsAutomatically = true;
            this._ttvAlarmGroupSet.ForceFocusOnClick = true;
            this._ttvAlarmGroupSet.GridLines = true;
            this._ttvAlarmGroupSet.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this._ttvAlarmGroupSet.HideSelection = false;
            this._ttvAlarmGroupSet.ImmediateEdit = true;
            this._ttvAlarmGroupSet.Indent = 20;
            this._ttvAlarmGroupSet.KeepColumnWidthsAdjusted = false;
            this._ttvAlarmGroupSet.Model = null;
            this._ttvAlarmGroupSet.MultiSelect = true;
            this._ttvAlarmGroupSet.Name = "_ttvAlarmGroupSet";
            this._ttvAlarmGroupSet.NoSearchStrings = false;
            this._ttvAlarmGroupSet.OnlyWhenFocused = false;
            this._ttvAlarmGroupSet.OpenEditOnDblClk = true;
            this._ttvAlarmGroupSet.ReadOnly = false;
            this._ttvAlarmGroupSet.Scrollable = true;
            this._ttvAlarmGroupSet.ShowLines = false;
            this._ttvAlarmGroupSet.ShowPlusMinus = false;
            this._ttvAlarmGroupSet.ShowRootLines = false;
            this._ttvAlarmGroupSet.SmallImageList = null;
            this._ttvAlarmGroupSet.ToggleOnDblClk = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SyncToolStripButton,
            this._ExportConditionIdsButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // _SyncToolStripButton
            // 
            resources.ApplyResources(this._SyncToolStripButton, "_SyncToolStripButton");
            this._SyncToolStripButton.Name = "_SyncToolStripButton";
            this._SyncToolStripButton.Click += new System.EventHandler(this.OnSyncToolStripButton_Click);
            // 
            // _ExportConditionIdsButton
            // 
            resources.ApplyResources(this._ExportConditionIdsButton, "_ExportConditionIdsButton");
            this._ExportConditionIdsButton.Name = "_ExportConditionIdsButton";
            this._ExportConditionIdsButton.Click += new System.EventHandler(this._ExportConditionIdsButton_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 20000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // AlarmsGroupPublishingControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Name = "AlarmsGroupPublishingControl";
            this.groupBox.ResumeLayout(false);
            this.SymbolsSplitContainer.Panel1.ResumeLayout(false);
            this.SymbolsSplitContainer.Panel1.PerformLayout();
            this.SymbolsSplitContainer.Panel2.ResumeLayout(false);
            this.SymbolsSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SymbolsSplitContainer)).EndInit();
            this.SymbolsSplitContainer.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

		}
        #endregion
        private System.Windows.Forms.GroupBox groupBox;
        private _3S.ElreVia.Controls.Controls.SplitContainerDpiAware SymbolsSplitContainer;
        private _3S.ElreVia.Controls.Controls.TreeTableView _ttvAlarmGroupBrowser;
        private ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView _ttvAlarmGroupSet;
        private ELREVIA.IecSymbolPublishing.UI.Controls.FilterControl _filterControl;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _SyncToolStripButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private UI.Controls.HintPanel hintPanel1;
        private System.Windows.Forms.ToolStripButton _ExportConditionIdsButton;
    }
}
