/*
 * Dialog that shows a variable path read-only and lets the user pick one of the given symbol sets
 * from a drop-down list. Publish closes it with OK and Cancel with Cancel, after which the caller
 * reads SelectedSymbolConfig for the chosen set's stub.
 */
using _3S.ElreVia.Core.Objects;
using System.ComponentModel;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Commands
{
    public class PublishSymbolForm : Form
    {
        private IContainer components;
        private Button Publish;
        private Button Cancel;
        private TextBox Variable;
        private ComboBox Symbolsets;

        public PublishSymbolForm(string fullVariablePath, SymbolSet[] symbolSets)
        {
            InitializeComponent();
            Variable.Text = fullVariablePath;
            Symbolsets.Items.AddRange(symbolSets);
            // Setting index 0 throws if symbolSets is empty, so callers must pass at least one
            // set.
            Symbolsets.SelectedIndex = 0;
        }

        public IMetaObjectStub SelectedSymbolConfig
        {
            // The cast holds because only SymbolSet instances are added to the list.
            get { return ((SymbolSet)Symbolsets.SelectedItem).Mos; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PublishSymbolForm));
            Publish = new Button();
            Cancel = new Button();
            Variable = new TextBox();
            Symbolsets = new ComboBox();
            Label symbolLabel = new Label();
            Label labelSymbolset = new Label();
            SuspendLayout();
            // 
            // SymbolLabel
            // 
            resources.ApplyResources(symbolLabel, "SymbolLabel");
            symbolLabel.Name = "SymbolLabel";
            // 
            // LabelSymbolset
            // 
            resources.ApplyResources(labelSymbolset, "LabelSymbolset");
            labelSymbolset.Name = "LabelSymbolset";
            // 
            // Publish
            // 
            resources.ApplyResources(Publish, "Publish");
            Publish.DialogResult = DialogResult.OK;
            Publish.Name = "Publish";
            Publish.UseVisualStyleBackColor = true;
            // 
            // Cancel
            // 
            resources.ApplyResources(Cancel, "Cancel");
            Cancel.DialogResult = DialogResult.Cancel;
            Cancel.Name = "Cancel";
            Cancel.UseVisualStyleBackColor = true;
            // 
            // Variable
            // 
            resources.ApplyResources(Variable, "Variable");
            Variable.Name = "Variable";
            Variable.ReadOnly = true;
            // 
            // Symbolsets
            // 
            resources.ApplyResources(Symbolsets, "Symbolsets");
            Symbolsets.DropDownStyle = ComboBoxStyle.DropDownList;
            Symbolsets.FormattingEnabled = true;
            Symbolsets.Name = "Symbolsets";
            // 
            // PublishSymbolForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelSymbolset);
            Controls.Add(Symbolsets);
            Controls.Add(Variable);
            Controls.Add(symbolLabel);
            Controls.Add(Cancel);
            Controls.Add(Publish);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PublishSymbolForm";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Wraps a stub so the combo box can list it.
        /// </summary>
        public class SymbolSet
        {
            public readonly IMetaObjectStub Mos;

            public SymbolSet(IMetaObjectStub mos)
            {
                Mos = mos;
            }

            public override string ToString()
            {
                // The combo box shows each entry by this text, which is the stub's name.
                return Mos.Name;
            }
        }
    }
}
