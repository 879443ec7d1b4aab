/*
 * Wizard page that offers a name text box for a new PubSub object, exposed as NameControl, with
 * its texts and layout loaded from resources. Validate always reports success and leaves the
 * message and failed control untouched.
 */
using System.ComponentModel;
using System.Windows.Forms;
using _3S.ElreVia.Core.Views;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.View
{
    public class PubSubCommunicationObjectWizardPage : UserControl, IValidateableControl
    {
        private Label label1;
        private TextBox _tbName;
        private IContainer components;
        private ErrorProvider _errorProvider;

        public PubSubCommunicationObjectWizardPage()
        {
            InitializeComponent();
        }

        #region IValidateableControl implementation
        
        public Control NameControl => _tbName;
        
        public bool Validate(ref string stMessage, ref Control failedControl)
        {
            return true;
        }
        #endregion
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and the error icon padding of the name box come from the resource file
        /// through ComponentResourceManager, not from code.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PubSubCommunicationObjectWizardPage));
            label1         = new Label();
            _tbName        = new TextBox();
            _errorProvider = new ErrorProvider(components);
            ((ISupportInitialize)_errorProvider).BeginInit();
            SuspendLayout();

            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            resources.ApplyResources(_tbName, "_tbName");
            _errorProvider.SetIconPadding(_tbName, (int)resources.GetObject("_tbName.IconPadding"));
            _tbName.Name = "_tbName";

            _errorProvider.ContainerControl = this;

            Controls.Add(_tbName);
            Controls.Add(label1);
            resources.ApplyResources(this, "$this");
            Name = "PubSubCommunicationObjectWizardPage";

            ((ISupportInitialize)_errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
