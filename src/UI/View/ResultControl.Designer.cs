namespace ELREVIA.IecSymbolPublishing.UI.View
{
    partial class ResultControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultControl));
            this._lblExportedSymbols = new System.Windows.Forms.Label();
            this._tbExportedSymbols = new System.Windows.Forms.TextBox();
            this._cbFlatList = new System.Windows.Forms.CheckBox();
            this._lnkGenerateCode = new System.Windows.Forms.LinkLabel();
            this._ttvResult = new ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView();
            this._flpLablesAndResult = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._flpLablesAndResult.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lblExportedSymbols
            // 
            resources.ApplyResources(this._lblExportedSymbols, "_lblExportedSymbols");
            this._lblExportedSymbols.Name = "_lblExportedSymbols";
            // 
            // _tbExportedSymbols
            // 
            resources.ApplyResources(this._tbExportedSymbols, "_tbExportedSymbols");
            this._tbExportedSymbols.Name = "_tbExportedSymbols";
            this._tbExportedSymbols.ReadOnly = true;
            // 
            // _cbFlatList
            // 
            resources.ApplyResources(this._cbFlatList, "_cbFlatList");
            this._cbFlatList.Name = "_cbFlatList";
            this._cbFlatList.UseVisualStyleBackColor = true;
            this._cbFlatList.CheckedChanged += new System.EventHandler(this._cbFlatList_CheckedChanged);
            // 
            // _lnkGenerateCode
            // 
            resources.ApplyResources(this._lnkGenerateCode, "_lnkGenerateCode");
            this._lnkGenerateCode.Name = "_lnkGenerateCode";
            this._lnkGenerateCode.TabStop = true;
            this._lnkGenerateCode.UseCompatibleTextRendering = true;
            // 
            // _ttvResult
            // 
            this._ttvResult.AllowColumnReorder = false;
            resources.ApplyResources(this._ttvResult, "_ttvResult");
            this._ttvResult.AutoRestoreSelection = false;
            this._ttvResult.BackColor = System.Drawing.SystemColors.Window;
            this._ttvResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ttvResult.DoNotShrinkColumnsAutomatically = true;
            this._ttvResult.ForceFocusOnClick = true;
            this._ttvResult.GridLines = true;
            this._ttvResult.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._ttvResult.HideSelection = false;
            this._ttvResult.ImmediateEdit = true;
            this._ttvResult.Indent = 20;
            this._ttvResult.KeepColumnWidthsAdjusted = true;
            this._ttvResult.Model = null;
            this._ttvResult.MultiSelect = true;
            this._ttvResult.Name = "_ttvResult";
            this._ttvResult.NoSearchStrings = false;
            this._ttvResult.OnlyWhenFocused = false;
            this._ttvResult.OpenEditOnDblClk = true;
            this._ttvResult.ReadOnly = false;
            this._ttvResult.Scrollable = true;
            this._ttvResult.ShowLines = false;
            this._ttvResult.ShowPlusMinus = true;
            this._ttvResult.ShowRootLines = true;
            this._ttvResult.SmallImageList = null;
            this._ttvResult.ToggleOnDblClk = false;
            // 
            // _flpLablesAndResult
            // 
            this._flpLablesAndResult.Controls.Add(this._lblExportedSymbols);
            this._flpLablesAndResult.Controls.Add(this._tbExportedSymbols);
            this._flpLablesAndResult.Controls.Add(this._lnkGenerateCode);
            this._flpLablesAndResult.Controls.Add(this._cbFlatList);
            resources.ApplyResources(this._flpLablesAndResult, "_flpLablesAndResult");
            this._flpLablesAndResult.Name = "_flpLablesAndResult";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._flpLablesAndResult);
            this.groupBox1.Controls.Add(this._ttvResult);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // ResultControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ResultControl";
            this._flpLablesAndResult.ResumeLayout(false);
            this._flpLablesAndResult.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private ELREVIA.IecSymbolPublishing.UI.Controls.SortableTreeTableView _ttvResult;
        private System.Windows.Forms.Label _lblExportedSymbols;
        private System.Windows.Forms.TextBox _tbExportedSymbols;
        private System.Windows.Forms.CheckBox _cbFlatList;
        private System.Windows.Forms.LinkLabel _lnkGenerateCode;
        private System.Windows.Forms.FlowLayoutPanel _flpLablesAndResult;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
