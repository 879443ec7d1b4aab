namespace ELREVIA.IecSymbolPublishing.UI.View
{
    partial class IecSymbolPublishingEditorWizardPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IecSymbolPublishingEditorWizardPage));
            System.Windows.Forms.Label _nameLabel = new System.Windows.Forms.Label();
            this._tbName = new System.Windows.Forms.TextBox();
            System.Windows.Forms.ErrorProvider errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _nameLabel
            // 
            resources.ApplyResources(_nameLabel, "_nameLabel");
            _nameLabel.Name = "_nameLabel";
            // 
            // _tbName
            // 
            resources.ApplyResources(this._tbName, "_tbName");
            errorProvider.SetIconPadding(this._tbName, ((int)(resources.GetObject("_tbName.IconPadding"))));
            this._tbName.Name = "_tbName";
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // IecSymbolPublishingEditorWizardPage
            // 
            this.Controls.Add(this._tbName);
            this.Controls.Add(_nameLabel);
            resources.ApplyResources(this, "$this");
            this.Name = "IecSymbolPublishingEditorWizardPage";
            ((System.ComponentModel.ISupportInitialize)(errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox _tbName;
    }
}
