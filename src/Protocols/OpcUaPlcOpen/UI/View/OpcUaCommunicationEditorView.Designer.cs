namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
	partial class OpcUaCommunicationEditorView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcUaCommunicationEditorView));
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._lblPlcOpenSymbolSet = new System.Windows.Forms.Label();
            this._cmbPlcOpenSymbolSet = new _3S.ElreVia.Controls.Controls.IconComboBox();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // _lblPlcOpenSymbolSet
            // 
            resources.ApplyResources(this._lblPlcOpenSymbolSet, "_lblPlcOpenSymbolSet");
            this._lblPlcOpenSymbolSet.Name = "_lblPlcOpenSymbolSet";
            // 
            // _cmbPlcOpenSymbolSet
            // 
            this._cmbPlcOpenSymbolSet.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._cmbPlcOpenSymbolSet.FormattingEnabled = true;
            resources.ApplyResources(this._cmbPlcOpenSymbolSet, "_cmbPlcOpenSymbolSet");
            this._cmbPlcOpenSymbolSet.Name = "_cmbPlcOpenSymbolSet";
            this._cmbPlcOpenSymbolSet.SelectedIndexChanged += new System.EventHandler(this._cmbPlcOpenSymbolSet_SelectedIndexChanged);
            // 
            // OpcUaCommunicationEditorView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._cmbPlcOpenSymbolSet);
            this.Controls.Add(this._lblPlcOpenSymbolSet);
            this.Name = "OpcUaCommunicationEditorView";
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.Label _lblPlcOpenSymbolSet;
        private _3S.ElreVia.Controls.Controls.IconComboBox _cmbPlcOpenSymbolSet;
    }
}
