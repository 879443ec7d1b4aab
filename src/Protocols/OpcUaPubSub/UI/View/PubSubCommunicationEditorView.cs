/*
 * WinForms editor for the PubSub settings: a receiver IP field, port and publisher ID fields, a
 * task drop-down, and a toolbar button that exports a NodeSet XML file. SetCurrentConfiguration
 * fills the controls from the model while change events are suppressed. Each user edit is
 * validated and, if no control shows an error, raises ConfigurationChanged, which the presenter
 * answers by calling WriteSettingsTo. The _controlsWithError set mirrors the ErrorProvider and
 * holds back events while any field is invalid. Destroying and recreating the window handle
 * detaches and reattaches the presenter's subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.Presenter;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.View
{
    public class PubSubCommunicationEditorView : UserControl, IEditorView
    {
        /// <summary>
        /// Settings last shown by SetCurrentConfiguration. SetAvailableTasks reads the stored task
        /// name from this field, so it must be assigned before that call.
        /// </summary>
        private PubSubSettings _settings;
        /// <summary>
        /// True while the model is being copied into the controls, so the TextChanged and
        /// SelectedIndexChanged events raised by that copying aren't written back to the model.
        /// </summary>
        private bool _bInUpdateOfConfig;
        /// <summary>
        /// Set only after a handle is destroyed, so OnHandleCreated resubscribes after a real
        /// detach and never adds a second subscription on first creation.
        /// </summary>
        private bool _bViewClosed = false;

        private IContainer components;
        private GroupBox _networkSettings;
        private Label label1;
        private TextBox _txtReceiverIP;
        private TextBox _txtPort;
        private Label label2;
        private TextBox _txtPublisherId;
        private Label label3;
        private ComboBox _comboBoxTasks;
        private Label _labelTask;
        private ErrorProvider _errorProvider;
        private ToolStrip toolStrip1;
        private ToolStripButton _btnGenNodeSet;

        public PubSubCommunicationEditorView()
        {
            InitializeComponent();

            // The view builds its own presenter, and that presenter subscribes to
            // ConfigurationChanged in its constructor.
            Editor = new PubSubCommunicationPresenter(this);
        }

        #region Methods

        internal void SetCurrentConfiguration(PubSubSettings settings, IEnumerable<string> availableTasks)
        {
            // Setting the text boxes raises TextChanged. The port and publisher ID handlers still
            // validate, but OnConfigurationChanged returns early while this flag is true.
            _bInUpdateOfConfig = true;

            _settings = settings;

            _txtReceiverIP.Text    = settings.IPAddressMulticastReceiver;
            // For example, a Port of 4840 becomes the text "4840", which passes the UInt32 check
            // in its TextChanged handler.
            _txtPort.Text          = settings.Port.ToString();
            _txtPublisherId.Text   = settings.PublisherId.ToString();
            SetAvailableTasks(availableTasks);

            _bInUpdateOfConfig = false;
        }

        /// <summary>
        /// Convert.ToUInt32 throws on non-numeric or out-of-range text. On the event path this is
        /// reached only while no control is in the error set, so port and publisher ID have already
        /// parsed. The task name is null when nothing is selected.
        /// </summary>
        internal void WriteSettingsTo(PubSubSettings settings)
        {
            settings.IPAddressMulticastReceiver = _txtReceiverIP.Text;
            settings.Port                       = Convert.ToUInt32(_txtPort.Text);
            settings.PublisherId                = Convert.ToUInt32(_txtPublisherId.Text);
            settings.CommunicationTaskName      = (string)_comboBoxTasks.SelectedItem;
        }

        private void SetAvailableTasks(IEnumerable<string> availableTasks)
        {
            // After the list is rebuilt, SelectedItem is null, and assigning a name that isn't in
            // the list leaves it null.
            _comboBoxTasks.Items.Clear();
            foreach (string taskName in availableTasks)
            {
                _comboBoxTasks.Items.Add(taskName);
            }

            _comboBoxTasks.SelectedItem = _settings.CommunicationTaskName;
            // The error is set after the selection on purpose: the selection raises
            // SelectedIndexChanged, whose handler clears the combo box error. A missing or unknown
            // task therefore stays flagged and holds back change events until the user picks one.
            if (string.IsNullOrEmpty(_settings.CommunicationTaskName) || _comboBoxTasks.SelectedItem == null)
            {
                SetError(_comboBoxTasks, StringsPubSub.InputValidation_SelectTask);
            }
        }

        /// <summary>
        /// Unsubscribes the presenter and records that it did, so the matching OnHandleCreated
        /// resubscribes exactly once.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            ((PubSubCommunicationPresenter)Editor).ViewClosing();
            _bViewClosed = true;

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Attaches the presenter again when the window handle is made again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // On the first creation the constructor's subscription is already in place, so only a
            // recreation after a destroy resubscribes.
            if (_bViewClosed)
            {
                ((PubSubCommunicationPresenter)Editor).ViewReopened();
                _bViewClosed = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region IEditorView implementation

        public IEditor Editor { get; }
        public Control Control => this;
        public Control[] Panes => Array.Empty<Control>();
        /// <summary>
        /// Requires SetObject to have run with a real guid, since GetObjectToRead returns null for
        /// an empty guid.
        /// </summary>
        public string Caption => Editor.GetObjectToRead().Name;
        public string Description => string.Empty;
        public Icon SmallIcon => Icons.PubSubComm;
        public Icon LargeIcon => SmallIcon;
        public DockingPosition DefaultDockingPosition => DockingPosition.Float;
        public DockingPosition PossibleDockingPositions => DockingPosition.Float;

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public int ComparePositions(long nPosition1, long nPosition2)
        {
            return 0;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        public void GetSelection(out long nPosition, out int nLength)
        {
            // The view has no text positions, so both values report -1.
            nPosition = -1;
            nLength   = -1;
        }

        public void Mark(long nPosition, int nLength, object tag)
        {
        }

        public void Select(long nPosition, int nLength)
        {
        }

        public void UnmarkAll(object tag)
        {
        }

        /// <summary>
        /// Views compare through their presenters, which compare by project handle and object guid,
        /// so two views of the same object are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var view = obj as PubSubCommunicationEditorView;
            return view != null &&
                   EqualityComparer<IEditor>.Default.Equals(Editor, view.Editor);
        }

        public override int GetHashCode()
        {
            return 517744472 + EqualityComparer<IEditor>.Default.GetHashCode(Editor);
        }

        #endregion

        #region EventsHandling

        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Events are dropped while the model loads or while any control holds an error. The edit
        /// that clears the last error raises the event itself, and the presenter then writes every
        /// field at once.
        /// </summary>
        private void OnConfigurationChanged()
        {
            if (_bInUpdateOfConfig || _controlsWithError.Any())
            {
                return;
            }

            ConfigurationChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// For example, "65536" passes. "-1" and "4294967296" throw OverflowException, while "abc"
        /// or an empty box throws FormatException. A failure marks the box with the NaN message; a
        /// success clears its error.
        /// </summary>
        private bool CheckInputIsUInt(TextBox input)
        {
            bool parseError = false;
            try
            {
                Convert.ToUInt32(input.Text);
            }
            catch (FormatException)
            {
                parseError = true;
            }
            catch (OverflowException)
            {
                parseError = true;
            }

            if (parseError)
            {
                SetError(input, StringsPubSub.InputValidation_NaN);
            }
            else
            {
                SetError(input, string.Empty);
            }

            return !parseError;
        }

        /// <summary>
        /// Controls currently showing a validation message. SetError adds a control on a non-empty
        /// message and removes it on an empty one, keeping this set in step with the ErrorProvider.
        /// </summary>
        private readonly HashSet<Control> _controlsWithError = new HashSet<Control>();
        private void SetError(Control ctrl, string error)
        {
            _errorProvider.SetError(ctrl, error);
            if (!string.IsNullOrEmpty(error))
            {
                _controlsWithError.Add(ctrl);
            }
            else
            {
                _controlsWithError.Remove(ctrl);
            }
        }

        /// <summary>
        /// Propagates a change of the receiver IP field
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments of the event</param>
        private void TxtReceiverIP_TextChanged(object sender, EventArgs e)
        {
            // The IP text isn't validated, so any text reaches the settings once no other control
            // has an error.
            OnConfigurationChanged();
        }

        /// <summary>
        /// Validates and propagates a change of the port field
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments of the event</param>
        private void TxtPort_TextChanged(object sender, EventArgs e)
        {
            if (CheckInputIsUInt(_txtPort))
            {
                OnConfigurationChanged();
            }
        }

        /// <summary>
        /// Validates and propagates a change of the publisher id field
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments of the event</param>
        private void TxtPublisherId_TextChanged(object sender, EventArgs e)
        {
            if (CheckInputIsUInt(_txtPublisherId))
            {
                OnConfigurationChanged();
            }
        }

        /// <summary>
        /// Propagates a change of the selected task
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments of the event</param>
        private void ComboBoxTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of selection clears the combo box error before the event check, so
            // picking a task releases events that a missing task was holding back.
            SetError(_comboBoxTasks, string.Empty);

            OnConfigurationChanged();
        }

        /// <summary>
        /// Starts the NodeSet xml file generation
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments of the event</param>
        private void BtnGenNodeSet_Click(object sender, EventArgs e)
        {
            // The NodeSet2.xml filter is preselected, and RestoreDirectory resets the working
            // directory after the dialog closes. Nothing is exported if the user cancels.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "NodeSet files (*.NodeSet2.xml)|*.NodeSet2.xml|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                ((PubSubCommunicationPresenter)Editor).GenerateNodeSetXML(saveFileDialog.FileName);
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// The TextChanged and SelectedIndexChanged handlers are attached here, which is why the
        /// assignments in SetCurrentConfiguration fire them and need the _bInUpdateOfConfig guard.
        /// Layout stays suspended while properties are set and resumes at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components       = new Container();
            _networkSettings = new GroupBox();
            _comboBoxTasks   = new ComboBox();
            _labelTask       = new Label();
            _txtPublisherId  = new TextBox();
            label3           = new Label();
            _txtPort         = new TextBox();
            label2           = new Label();
            _txtReceiverIP   = new TextBox();
            label1           = new Label();
            _errorProvider   = new ErrorProvider(components);
            toolStrip1       = new ToolStrip();
            _btnGenNodeSet   = new ToolStripButton();

            _networkSettings.SuspendLayout();
            ((ISupportInitialize)_errorProvider).BeginInit();
            toolStrip1.SuspendLayout();
            SuspendLayout();

            // network settings group
            _networkSettings.Controls.Add(_comboBoxTasks);
            _networkSettings.Controls.Add(_labelTask);
            _networkSettings.Controls.Add(_txtPublisherId);
            _networkSettings.Controls.Add(label3);
            _networkSettings.Controls.Add(_txtPort);
            _networkSettings.Controls.Add(label2);
            _networkSettings.Controls.Add(_txtReceiverIP);
            _networkSettings.Controls.Add(label1);
            _networkSettings.Location = new Point(3, 34);
            _networkSettings.Name     = "_networkSettings";
            _networkSettings.Size     = new Size(230, 129);
            _networkSettings.TabIndex = 0;
            _networkSettings.TabStop  = false;
            _networkSettings.Text     = "Network Settings";

            // task selection
            _comboBoxTasks.DropDownStyle     = ComboBoxStyle.DropDownList;
            _comboBoxTasks.FormattingEnabled = true;
            _comboBoxTasks.Location          = new Point(76, 95);
            _comboBoxTasks.Name              = "_comboBoxTasks";
            _comboBoxTasks.Size              = new Size(140, 21);
            _comboBoxTasks.TabIndex          = 15;
            _comboBoxTasks.SelectedIndexChanged += ComboBoxTasks_SelectedIndexChanged;

            _labelTask.AutoSize = true;
            _labelTask.ImeMode  = ImeMode.NoControl;
            _labelTask.Location = new Point(7, 98);
            _labelTask.Name     = "_labelTask";
            _labelTask.Size     = new Size(31, 13);
            _labelTask.TabIndex = 14;
            _labelTask.Text     = "Task";

            // publisher id
            _txtPublisherId.Location = new Point(76, 69);
            _txtPublisherId.Name     = "_txtPublisherId";
            _txtPublisherId.Size     = new Size(140, 20);
            _txtPublisherId.TabIndex = 5;
            _txtPublisherId.TextChanged += TxtPublisherId_TextChanged;

            label3.AutoSize = true;
            label3.Location = new Point(7, 72);
            label3.Name     = "label3";
            label3.Size     = new Size(64, 13);
            label3.TabIndex = 4;
            label3.Text     = "Publisher ID";

            // port
            _txtPort.Location = new Point(76, 43);
            _txtPort.Name     = "_txtPort";
            _txtPort.Size     = new Size(140, 20);
            _txtPort.TabIndex = 3;
            _txtPort.TextChanged += TxtPort_TextChanged;

            label2.AutoSize = true;
            label2.Location = new Point(7, 46);
            label2.Name     = "label2";
            label2.Size     = new Size(26, 13);
            label2.TabIndex = 2;
            label2.Text     = "Port";

            // receiver ip
            _txtReceiverIP.Location = new Point(76, 17);
            _txtReceiverIP.Name     = "_txtReceiverIP";
            _txtReceiverIP.Size     = new Size(140, 20);
            _txtReceiverIP.TabIndex = 1;
            _txtReceiverIP.TextChanged += TxtReceiverIP_TextChanged;

            label1.AutoSize = true;
            label1.Location = new Point(7, 20);
            label1.Name     = "label1";
            label1.Size     = new Size(63, 13);
            label1.TabIndex = 0;
            label1.Text     = "Receiver IP";

            _errorProvider.ContainerControl = this;

            // tool strip
            toolStrip1.Items.AddRange(new ToolStripItem[] { _btnGenNodeSet });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name     = "toolStrip1";
            toolStrip1.Size     = new Size(488, 25);
            toolStrip1.TabIndex = 2;
            toolStrip1.Text     = "toolStrip1";

            _btnGenNodeSet.DisplayStyle          = ToolStripItemDisplayStyle.Text;
            _btnGenNodeSet.Font                  = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _btnGenNodeSet.ImageTransparentColor = Color.Magenta;
            _btnGenNodeSet.Name                  = "_btnGenNodeSet";
            _btnGenNodeSet.Size                  = new Size(120, 22);
            _btnGenNodeSet.Text                  = "Export NodeSet XML";
            _btnGenNodeSet.Click += BtnGenNodeSet_Click;

            // view
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode       = AutoScaleMode.Font;
            Controls.Add(toolStrip1);
            Controls.Add(_networkSettings);
            Name = "PubSubCommunicationEditorView";
            Size = new Size(488, 292);

            _networkSettings.ResumeLayout(false);
            _networkSettings.PerformLayout();
            ((ISupportInitialize)_errorProvider).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
