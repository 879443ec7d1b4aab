namespace ELREVIA.IecSymbolPublishing.UI.View
{
    partial class DataTypeControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataTypeControl));
            this.groupBoxDataTypes = new System.Windows.Forms.GroupBox();
            this.DataTypesSplitContainer = new _3S.ElreVia.Controls.Controls.SplitContainerDpiAware();
            this.hintPanel1 = new ELREVIA.IecSymbolPublishing.UI.Controls.HintPanel();
            this._ttvDataTypeBrowser = new _3S.ElreVia.Controls.Controls.TreeTableView();
            this._filterControl = new ELREVIA.IecSymbolPublishing.UI.Controls.FilterControl();
            this._ttvDataTypeSet = new ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView();
            this.groupBoxDataTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataTypesSplitContainer)).BeginInit();
            this.DataTypesSplitContainer.Panel1.SuspendLayout();
            this.DataTypesSplitContainer.Panel2.SuspendLayout();
            this.DataTypesSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDataTypes
            // 
            resources.ApplyResources(this.groupBoxDataTypes, "groupBoxDataTypes");
            this.groupBoxDataTypes.Controls.Add(this.DataTypesSplitContainer);
            this.groupBoxDataTypes.Name = "groupBoxDataTypes";
            this.groupBoxDataTypes.TabStop = false;
            // 
            // DataTypesSplitContainer
            // 
            resources.ApplyResources(this.DataTypesSplitContainer, "DataTypesSplitContainer");
            this.DataTypesSplitContainer.Name = "DataTypesSplitContainer";
            // 
            // DataTypesSplitContainer.Panel1
            // 
            this.DataTypesSplitContainer.Panel1.Controls.Add(this.hintPanel1);
            this.DataTypesSplitContainer.Panel1.Controls.Add(this._ttvDataTypeBrowser);
            // 
            // DataTypesSplitContainer.Panel2
            // 
            this.DataTypesSplitContainer.Panel2.Controls.Add(this._filterControl);
            this.DataTypesSplitContainer.Panel2.Controls.Add(this._ttvDataTypeSet);
            // 
            // hintPanel1
            // 
            resources.ApplyResources(this.hintPanel1, "hintPanel1");
            this.hintPanel1.Name = "hintPanel1";
            // 
            // _ttvDataTypeBrowser
            // 
            this._ttvDataTypeBrowser.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvDataTypeBrowser, "_ttvDataTypeBrowser");
            this._ttvDataTypeBrowser.AutoRestoreSelection = false;
            this._ttvDataTypeBrowser.BackColor = System.Drawing.SystemColors.Window;
            this._ttvDataTypeBrowser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ttvDataTypeBrowser.DoNotShrinkColumnsAutomatically = true;
            this._ttvDataTypeBrowser.ForceFocusOnClick = false;
            this._ttvDataTypeBrowser.GridLines = false;
            this._ttvDataTypeBrowser.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this._ttvDataTypeBrowser.HideSelection = false;
            this._ttvDataTypeBrowser.ImmediateEdit = false;
            this._ttvDataTypeBrowser.Indent = 20;
            this._ttvDataTypeBrowser.KeepColumnWidthsAdjusted = true;
            this._ttvDataTypeBrowser.Model = null;
            this._ttvDataTypeBrowser.MultiSelect = true;
            this._ttvDataTypeBrowser.Name = "_ttvDataTypeBrowser";
            this._ttvDataTypeBrowser.NoSearchStrings = false;
            this._ttvDataTypeBrowser.OnlyWhenFocused = false;
            this._ttvDataTypeBrowser.OpenEditOnDblClk = false;
            this._ttvDataTypeBrowser.ReadOnly = false;
            this._ttvDataTypeBrowser.Scrollable = true;
            this._ttvDataTypeBrowser.ShowLines = true;
            this._ttvDataTypeBrowser.ShowPlusMinus = true;
            this._ttvDataTypeBrowser.ShowRootLines = true;
            this._ttvDataTypeBrowser.SmallImageList = null;
            this._ttvDataTypeBrowser.ToggleOnDblClk = false;
            // 
            // _filterControl
            // 
            resources.ApplyResources(this._filterControl, "_filterControl");
            this._filterControl.BackColor = System.Drawing.SystemColors.Control;
            this._filterControl.Name = "_filterControl";
            // 
            // _ttvDataTypeSet
            // 
            this._ttvDataTypeSet.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvDataTypeSet, "_ttvDataTypeSet");
            this._ttvDataTypeSet.AutoRestoreSelection = false;
            this._ttvDataTypeSet.BackColor = System.Drawing.SystemColors.Window;
            this._ttvDataTypeSet.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ttvDataTypeSet.DoNotShrinkColumnsAutomatically = true;
            this._ttvDataTypeSet.ForceFocusOnClick = true;
            this._ttvDataTypeSet.GridLines = true;
            this._ttvDataTypeSet.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this._ttvDataTypeSet.HideSelection = false;
            this._ttvDataTypeSet.ImmediateEdit = true;
            this._ttvDataTypeSet.Indent = 20;
            this._ttvDataTypeSet.KeepColumnWidthsAdjusted = true;
            this._ttvDataTypeSet.Model = null;
            this._ttvDataTypeSet.MultiSelect = true;
            this._ttvDataTypeSet.Name = "_ttvDataTypeSet";
            this._ttvDataTypeSet.NoSearchStrings = false;
            this._ttvDataTypeSet.OnlyWhenFocused = false;
            this._ttvDataTypeSet.OpenEditOnDblClk = true;
            this._ttvDataTypeSet.ReadOnly = false;
            this._ttvDataTypeSet.Scrollable = true;
            this._ttvDataTypeSet.ShowLines = false;
            this._ttvDataTypeSet.ShowPlusMinus = false;
            this._ttvDataTypeSet.ShowRootLines = false;
            this._ttvDataTypeSet.SmallImageList = null;
            this._ttvDataTypeSet.ToggleOnDblClk = false;
            // 
            // DataTypeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxDataTypes);
            this.Name = "DataTypeControl";
            this.groupBoxDataTypes.ResumeLayout(false);
            this.DataTypesSplitContainer.Panel1.ResumeLayout(false);
            this.DataTypesSplitContainer.Panel1.PerformLayout();
            this.DataTypesSplitContainer.Panel2.ResumeLayout(false);
            this.DataTypesSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataTypesSplitContainer)).EndInit();
            this.DataTypesSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBoxDataTypes;
        private _3S.ElreVia.Controls.Controls.SplitContainerDpiAware DataTypesSplitContainer;
        private _3S.ElreVia.Controls.Controls.TreeTableView _ttvDataTypeBrowser;
        private ELREVIA.IecSymbolPublishing.UI.Controls.FilterControl _filterControl;
        private ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView _ttvDataTypeSet;
        private ELREVIA.IecSymbolPublishing.UI.Controls.HintPanel hintPanel1;
    }
}
