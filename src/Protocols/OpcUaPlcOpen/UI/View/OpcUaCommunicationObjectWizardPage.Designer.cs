namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
	partial class OpcUaCommunicationObjectWizardPage : System.Windows.Forms.UserControl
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
            if (disposing)
            {
				components?.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcUaCommunicationObjectWizardPage));
            this.label1 = new System.Windows.Forms.Label();
            this._tbName = new System.Windows.Forms.TextBox();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _tbName
            // 
            resources.ApplyResources(this._tbName, "_tbName");
            this._errorProvider.SetIconPadding(this._tbName, ((int)(resources.GetObject("_tbName.IconPadding"))));
            this._tbName.Name = "_tbName";
            this._tbName.ReadOnly = true;
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // OpcUaCommunicationObjectWizardPage
            // 
            this.Controls.Add(this._tbName);
            this.Controls.Add(this.label1);
            resources.ApplyResources(this, "$this");
            this.Name = "OpcUaCommunicationObjectWizardPage";
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _tbName;
        private System.Windows.Forms.ErrorProvider _errorProvider;
    }
}
