using System;
using _3S.ElreVia.Core.Objects;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
	partial class IecSymbolPublishingEditorView
	{
		private IContainer components;
		private ToolStrip _toolStrip;
		private ToolStripButton _NavigateForwardButton;
		private ToolStripButton _NavigateBackButton;
		private ToolStripButton _RefreshToolStripButton;
		private UI.Controls.ToolStripCheckBox _userMgmtForAccessRightsCheckBox;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripLabel _userMgmtForAccessRightsLabel;
		private ToolTip _toolTip;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripLabel _nodeIdAsStringLabel;
		private UI.Controls.ToolStripCheckBox _nodeIdAsStringCheckBox;
		private TabControl _tabControlEditor;
		private TabPage _tabPageSymbolEditor;
		SymbolPublishingControl _iecSymbolPublishingControl;
		private TabPage _tabPageDataTypeEditor;
		DataTypeControl _dataTypeControl;
		private TabPage _tabPageAlarmsAndConditionsEditor;
		AlarmsGroupPublishingControl _alarmsAndConditionsPublishingControl;
		private TabPage _tabPageResults;
		ResultControl _resultControl;

		public IecSymbolPublishingEditorView()
		{
			this.InitializeComponent();
			_toolStrip.RenderMode = ToolStripRenderMode.System;
			_userMgmtForAccessRightsCheckBox.CheckBox.CheckedChanged += UserMgmtForAccessRightsCheckBox_Click;
			_nodeIdAsStringCheckBox.CheckBox.CheckedChanged += NodeIdAsStringCheckBox_Click;
			//Order of MVP objects is given here: the IecSymbolPublishingEditor constructor creates all other MVP objects which need a reference to the IecSymbolPublishingEditor,
			//and we initialize complementary properties of them here:
			_iecSymbolPublishingEditor = new IecSymbolPublishingEditor(this);
			IAPEnvironmentFacade apEnvironmentFacade = new APEnvironmentFacade(_iecSymbolPublishingEditor);
			_iecSymbolPublishingEditor.APEnvironmentFacade = apEnvironmentFacade;
			this.Editor = _iecSymbolPublishingEditor;

			DataTypePresenter dataTypePresenter = new DataTypePresenter(_dataTypeControl, _iecSymbolPublishingEditor);
			_dataTypeControl.SetViewListener(dataTypePresenter);   // ViewListener zum DataTypeEditorControl hinzufuegen
			_dataTypeControl.SetEditor( _iecSymbolPublishingEditor );
			_iecSymbolPublishingEditor.DataTypePresenter = dataTypePresenter;
			
			SymbolPublishingPresenter symbolPublishingPresenter = new SymbolPublishingPresenter(_iecSymbolPublishingControl, _iecSymbolPublishingEditor);
			_iecSymbolPublishingControl.SetViewListener( symbolPublishingPresenter );   // ViewListener zum EditorControl hinzufuegen
			_iecSymbolPublishingControl.SetEditor( _iecSymbolPublishingEditor );
			_iecSymbolPublishingEditor.SymbolPublishingPresenter = symbolPublishingPresenter;
			_symbolPublishingViewListener = symbolPublishingPresenter;
			_dataTypeViewListener = dataTypePresenter;

			Presenter.AlarmGroup.AlarmGroupPresenter alarmGroupPresenter = new Presenter.AlarmGroup.AlarmGroupPresenter(_alarmsAndConditionsPublishingControl, _iecSymbolPublishingEditor);
			_alarmsAndConditionsPublishingControl.SetViewListener( alarmGroupPresenter );   // ViewListener zum EditorControl hinzufuegen
			_alarmsAndConditionsPublishingControl.SetEditor( _iecSymbolPublishingEditor );
			_alarmsAndConditionsPublishingControl.Visible = Infrastructure.SupportedFeatures.Instance.AlarmsAndConditions;
			_iecSymbolPublishingEditor.AlarmGroupPresenter = alarmGroupPresenter;

			ResultPresenter resultPresenter = new ResultPresenter( _resultControl, _iecSymbolPublishingEditor );
			_iecSymbolPublishingEditor.ResultPresenter = resultPresenter;
			_resultViewListener = resultPresenter;
			_resultControl.SetViewListener( resultPresenter );
			resultPresenter.Initialize();

			_navigationViewListener = _iecSymbolPublishingEditor.Navigator;

			//Setup visual indicatiors:
			ImageList imageList = new ImageList();
			_tabControlEditor.ImageList = imageList;
			
			imageList.Images.Add( Icons.Information );
			imageList.Images.Add( Icons.Problem );
			imageList.Images.Add( Icons.Warning );

            _dataTypeControl.OwningEditorView = this;
            _iecSymbolPublishingControl.OwningEditorView = this;
		}


		#region IEditorView members

		public string Caption
		{
			get
			{
				return this.Editor.GetObjectToRead().Name;
			}
		}

		public Control Control
		{
			get
			{
				return this;
			}
		}

		public _3S.ElreVia.Core.Views.DockingPosition DefaultDockingPosition
		{
			get
			{
				return _3S.ElreVia.Core.Views.DockingPosition.Document;
			}
		}

		public _3S.ElreVia.Core.Views.DockingPosition PossibleDockingPositions
		{
			get
			{
				return _3S.ElreVia.Core.Views.DockingPosition.Document;
			}
		}

		public string Description
		{
			get
			{
				return this.Caption;
			}
		}

		public IEditor Editor { get; private set;}

		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}

		public Control[] Panes
		{
			get
			{
				return new Control[0];
			}
		}

		public Icon SmallIcon
		{
			get
			{
				return Icons.IecSymbolPublisher;
			}
		}

		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return _iecSymbolPublishingControl == null ? false : _iecSymbolPublishingControl.CanExecuteStandardCommand(commandGuid)
						? true
						: false;
		}

		public int ComparePositions(long nPosition1, long nPosition2)
		{
			return 0;
		}

		public void ExecuteStandardCommand(Guid commandGuid)
		{
			if (_iecSymbolPublishingControl != null && _iecSymbolPublishingControl.CanExecuteStandardCommand(commandGuid))
			{
				_iecSymbolPublishingControl.ExecuteStandardCommand(commandGuid);
			}
		}

		public void GetSelection(out long nPosition, out int nLength)
		{
			nPosition = -1L;
			nLength = -1;
		}

		public void Mark(long nPosition, int nLength, object tag)
		{ }

		public void Select(long nPosition, int nLength)
		{
			if (_symbolPublishingViewListener.Select(nPosition))
			{
				_tabControlEditor.SelectedTab = _tabPageSymbolEditor;
			}
			else if(_dataTypeViewListener.Select(nPosition))
			{
				_tabControlEditor.SelectedTab = _tabPageDataTypeEditor;
			}
		}

		public void UnmarkAll(object tag)
		{ }

		#endregion

		#region Event handler

		private void _tabControlEditor_Selected(object sender, TabControlEventArgs e)
		{
			if (e.TabPage == _tabPageSymbolEditor)
			{
				_symbolPublishingViewListener.RefreshDataTypes();
				_iecSymbolPublishingControl.SetColumnWidths();
			}
			else if (e.TabPage == _tabPageAlarmsAndConditionsEditor)
			{
				_alarmsAndConditionsPublishingControl.SetColumnWidths();
			}
			else if( e.TabPage == _tabPageResults )
			{
				_resultViewListener.DetermineAllPublishedVariables();
			}
		}

		private void _RefreshToolStripButton_Click(object sender, EventArgs e)
		{
			_dataTypeViewListener.RefreshPrecompileSet();
		}

		private void _NavigateBackButton_Click(object sender, EventArgs e)
		{
			_navigationViewListener.NavigateBack();
		}

		private void _NavigateForwardButton_Click(object sender, EventArgs e)
		{
			_navigationViewListener.NavigateForward();
		}

		private void UserMgmtForAccessRightsCheckBox_Click(object sender, EventArgs e)
		{
			if(!_bFromController)
			{
				_iecSymbolPublishingEditor.UseUserMgmtForAccessRightsChanged(_userMgmtForAccessRightsCheckBox.CheckBox.Checked);
			}
		}

		private void NodeIdAsStringCheckBox_Click(object sender, EventArgs e)
		{
			if(!_bFromController)
			{
				_iecSymbolPublishingEditor.NodeIdAsStringChanged(_nodeIdAsStringCheckBox.CheckBox.Checked);
			}
		}

		#endregion Event handler

		#region Presenter communication
		
		internal void NavigateTo(Infrastructure.Messages.EEditorPosition eNavigationTarget)
		{
			if (_symbolPublishingViewListener.IsRelevantPosition(eNavigationTarget))
			{
				_tabControlEditor.SelectedTab = _tabPageSymbolEditor;
			}
			else if( _dataTypeViewListener.IsRelevantPosition(eNavigationTarget) )
			{
				_tabControlEditor.SelectedTab = _tabPageDataTypeEditor;
			}
		}

		public void SetEnabled(Infrastructure.Messages.EEditorPosition eEditorPosition, bool bEnable)
		{
			switch (eEditorPosition)
			{
				case Infrastructure.Messages.EEditorPosition.NavigateBack:
					_NavigateBackButton.Enabled = bEnable;
					break;

				case Infrastructure.Messages.EEditorPosition.NavigateForward:
					_NavigateForwardButton.Enabled = bEnable;
					break;

				case Infrastructure.Messages.EEditorPosition.UseUsermanagmentForAccessRights:
					_userMgmtForAccessRightsLabel.Enabled = bEnable;
					_userMgmtForAccessRightsCheckBox.CheckBox.Enabled = bEnable;
					string sTooltipText = bEnable ? string.Empty : Strings.UserMgmtForAccessRightsDisabledTooltipText;
					_userMgmtForAccessRightsLabel.ToolTipText = sTooltipText;
					_userMgmtForAccessRightsCheckBox.ToolTipText = sTooltipText;
					break;
			}
		}

		internal TabPage DetermineTabPage(Infrastructure.Messages.EEditorPosition eEditorPosition)
		{
			TabPage tabPage = null;

			switch (eEditorPosition)
			{
				case Infrastructure.Messages.EEditorPosition.PrecompileSet:
				case Infrastructure.Messages.EEditorPosition.SymbolSet:
					tabPage = _tabPageSymbolEditor;
					break;

				case Infrastructure.Messages.EEditorPosition.DataTypeBrowser:
				case Infrastructure.Messages.EEditorPosition.DataTypeSet:
					tabPage = _tabPageDataTypeEditor;
					break;
			}

			return tabPage;
		}

		internal void ShowConfigurationHint(_3S.ElreVia.Core.Messages.Severity eSeverity, Infrastructure.Messages.EEditorPosition eForWhichControl)
		{
			int iIndex;

			switch (eSeverity)
			{
				case _3S.ElreVia.Core.Messages.Severity.Error:
					iIndex = 1;
					break;

				case _3S.ElreVia.Core.Messages.Severity.Warning:
					iIndex = 2;
					break;

				case _3S.ElreVia.Core.Messages.Severity.Information:
					iIndex = 0;
					break;

				default:
					iIndex = -1;
					break;
			}

			TabPage tabPage = DetermineTabPage(eForWhichControl);
			if (tabPage != null)
			{
				tabPage.ImageIndex = iIndex;
			}
		}

		internal void EnsureVisible(Infrastructure.Messages.EEditorPosition eEditorPosition)
		{
			TabPage tabPage = DetermineTabPage(eEditorPosition);
			if (tabPage != null)
			{
				_tabControlEditor.SelectedTab = tabPage;
			}
		}

		internal void ShowUseUserMgmtForAccessRights(bool bUseUserMgmtForAccessRights)
		{
			try
			{
				_bFromController = true;
				_userMgmtForAccessRightsCheckBox.CheckBox.Checked = bUseUserMgmtForAccessRights;
			}
			finally
			{
				_bFromController = false;
			}
		}

		internal void ShowNodeIdAsString(bool nodeIdAsString)
		{
			try
			{
				_bFromController = true;
				_nodeIdAsStringCheckBox.CheckBox.Checked = nodeIdAsString;
			}
			finally
			{
				_bFromController = false;
			}
		}

		#endregion Presenter communication

		#region Code generated by Visual Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}

		internal bool AlarmsAndConditionsPublishingControlVisible
		{
            get { return _alarmsAndConditionsPublishingControl.Visible; }
			set
			{
				_alarmsAndConditionsPublishingControl.Visible = value;
				if (value)
				{
					_tabControlEditor.Controls.Remove( _tabPageAlarmsAndConditionsEditor );						// Ggf. bestehenden Eintrag entfernen
					_tabControlEditor.Controls.Remove( _tabPageResults );											// Ggf. bestehenden Eintrag entfernen

					_tabControlEditor.Controls.Add( _tabPageAlarmsAndConditionsEditor );
                    _tabControlEditor.Controls.Add( _tabPageResults );
                }
				else
				{
					_tabControlEditor.Controls.Remove( _tabPageAlarmsAndConditionsEditor );
				}
            }
		}

		internal bool AlarmsAndConditionsPublishingControlEnabled
		{
			get { return _alarmsAndConditionsPublishingControl.Enabled; }
			set { _alarmsAndConditionsPublishingControl.Enabled = value; }
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IecSymbolPublishingEditorView));
			this._toolStrip = new System.Windows.Forms.ToolStrip();
			this._NavigateForwardButton = new System.Windows.Forms.ToolStripButton();
			this._NavigateBackButton = new System.Windows.Forms.ToolStripButton();
			this._RefreshToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._userMgmtForAccessRightsLabel = new System.Windows.Forms.ToolStripLabel();
			this._userMgmtForAccessRightsCheckBox = new ELREVIA.IecSymbolPublishing.UI.Controls.ToolStripCheckBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this._nodeIdAsStringLabel = new System.Windows.Forms.ToolStripLabel();
			this._nodeIdAsStringCheckBox = new ELREVIA.IecSymbolPublishing.UI.Controls.ToolStripCheckBox();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._tabControlEditor = new System.Windows.Forms.TabControl();
			this._tabPageSymbolEditor = new System.Windows.Forms.TabPage();
			this._iecSymbolPublishingControl = new ELREVIA.IecSymbolPublishing.UI.View.SymbolPublishingControl();
			this._tabPageDataTypeEditor = new System.Windows.Forms.TabPage();
			this._dataTypeControl = new ELREVIA.IecSymbolPublishing.UI.View.DataTypeControl();
			this._tabPageAlarmsAndConditionsEditor = new System.Windows.Forms.TabPage();
			this._alarmsAndConditionsPublishingControl = new ELREVIA.IecSymbolPublishing.UI.View.AlarmsGroupPublishingControl();
			this._tabPageResults = new System.Windows.Forms.TabPage();
			this._resultControl = new ELREVIA.IecSymbolPublishing.UI.View.ResultControl();
			this._toolStrip.SuspendLayout();
			this._tabControlEditor.SuspendLayout();
			this._tabPageSymbolEditor.SuspendLayout();
			this._tabPageDataTypeEditor.SuspendLayout();
			this._tabPageAlarmsAndConditionsEditor.SuspendLayout();
			this._tabPageResults.SuspendLayout();
			this.SuspendLayout();
			// 
			// _toolStrip
			// 
			resources.ApplyResources(this._toolStrip, "_toolStrip");
			this._toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._NavigateForwardButton,
            this._NavigateBackButton,
            this._RefreshToolStripButton,
            this.toolStripSeparator1,
            this._userMgmtForAccessRightsLabel,
            this._userMgmtForAccessRightsCheckBox,
            this.toolStripSeparator2,
            this._nodeIdAsStringLabel,
            this._nodeIdAsStringCheckBox});
			this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this._toolStrip.Name = "_toolStrip";
			this._toolStrip.Stretch = true;
			// 
			// _NavigateForwardButton
			// 
			this._NavigateForwardButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._NavigateForwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._NavigateForwardButton, "_NavigateForwardButton");
			this._NavigateForwardButton.Name = "_NavigateForwardButton";
			this._NavigateForwardButton.Click += new System.EventHandler(this._NavigateForwardButton_Click);
			// 
			// _NavigateBackButton
			// 
			this._NavigateBackButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._NavigateBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._NavigateBackButton, "_NavigateBackButton");
			this._NavigateBackButton.Name = "_NavigateBackButton";
			this._NavigateBackButton.Click += new System.EventHandler(this._NavigateBackButton_Click);
			// 
			// _RefreshToolStripButton
			// 
			resources.ApplyResources(this._RefreshToolStripButton, "_RefreshToolStripButton");
			this._RefreshToolStripButton.Name = "_RefreshToolStripButton";
			this._RefreshToolStripButton.Click += new System.EventHandler(this._RefreshToolStripButton_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// _userMgmtForAccessRightsLabel
			// 
			this._userMgmtForAccessRightsLabel.Name = "_userMgmtForAccessRightsLabel";
			resources.ApplyResources(this._userMgmtForAccessRightsLabel, "_userMgmtForAccessRightsLabel");
			// 
			// _userMgmtForAccessRightsCheckBox
			// 
			this._userMgmtForAccessRightsCheckBox.Name = "_userMgmtForAccessRightsCheckBox";
			resources.ApplyResources(this._userMgmtForAccessRightsCheckBox, "_userMgmtForAccessRightsCheckBox");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// _nodeIdAsStringLabel
			// 
			this._nodeIdAsStringLabel.Name = "_nodeIdAsStringLabel";
			resources.ApplyResources(this._nodeIdAsStringLabel, "_nodeIdAsStringLabel");
			// 
			// _nodeIdAsStringCheckBox
			// 
			this._nodeIdAsStringCheckBox.Name = "_nodeIdAsStringCheckBox";
			resources.ApplyResources(this._nodeIdAsStringCheckBox, "_nodeIdAsStringCheckBox");
			// 
			// _tabControlEditor
			// 
			this._tabControlEditor.Controls.Add(this._tabPageSymbolEditor);
			this._tabControlEditor.Controls.Add(this._tabPageDataTypeEditor);
			this._tabControlEditor.Controls.Add(this._tabPageAlarmsAndConditionsEditor);
			this._tabControlEditor.Controls.Add(this._tabPageResults);
			resources.ApplyResources(this._tabControlEditor, "_tabControlEditor");
			this._tabControlEditor.Name = "_tabControlEditor";
			this._tabControlEditor.SelectedIndex = 0;
			this._tabControlEditor.Selected += new System.Windows.Forms.TabControlEventHandler(this._tabControlEditor_Selected);
			// 
			// _tabPageSymbolEditor
			// 
			this._tabPageSymbolEditor.Controls.Add(this._iecSymbolPublishingControl);
			resources.ApplyResources(this._tabPageSymbolEditor, "_tabPageSymbolEditor");
			this._tabPageSymbolEditor.Name = "_tabPageSymbolEditor";
			this._tabPageSymbolEditor.UseVisualStyleBackColor = true;
			// 
			// _iecSymbolPublishingControl
			// 
			resources.ApplyResources(this._iecSymbolPublishingControl, "_iecSymbolPublishingControl");
			this._iecSymbolPublishingControl.Name = "_iecSymbolPublishingControl";
			// 
			// _tabPageDataTypeEditor
			// 
			this._tabPageDataTypeEditor.Controls.Add(this._dataTypeControl);
			resources.ApplyResources(this._tabPageDataTypeEditor, "_tabPageDataTypeEditor");
			this._tabPageDataTypeEditor.Name = "_tabPageDataTypeEditor";
			this._tabPageDataTypeEditor.UseVisualStyleBackColor = true;
			// 
			// _dataTypeControl
			// 
			resources.ApplyResources(this._dataTypeControl, "_dataTypeControl");
			this._dataTypeControl.Name = "_dataTypeControl";
			// 
			// _tabPageAlarmsAndConditionsEditor
			// 
			this._tabPageAlarmsAndConditionsEditor.Controls.Add(this._alarmsAndConditionsPublishingControl);
			resources.ApplyResources(this._tabPageAlarmsAndConditionsEditor, "_tabPageAlarmsAndConditionsEditor");
			this._tabPageAlarmsAndConditionsEditor.Name = "_tabPageAlarmsAndConditionsEditor";
			this._tabPageAlarmsAndConditionsEditor.UseVisualStyleBackColor = true;
			// 
			// _alarmsAndConditionsPublishingControl
			// 
			resources.ApplyResources(this._alarmsAndConditionsPublishingControl, "_alarmsAndConditionsPublishingControl");
			this._alarmsAndConditionsPublishingControl.Name = "_alarmsAndConditionsPublishingControl";
			// 
			// _tabPageResults
			// 
			this._tabPageResults.Controls.Add(this._resultControl);
			resources.ApplyResources(this._tabPageResults, "_tabPageResults");
			this._tabPageResults.Name = "_tabPageResults";
			this._tabPageResults.UseVisualStyleBackColor = true;
			// 
			// _resultControl
			// 
			resources.ApplyResources(this._resultControl, "_resultControl");
			this._resultControl.Name = "_resultControl";
			// 
			// IecSymbolPublishingEditorView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this._tabControlEditor);
			this.Controls.Add(this._toolStrip);
			this.Name = "IecSymbolPublishingEditorView";
			this._toolStrip.ResumeLayout(false);
			this._toolStrip.PerformLayout();
			this._tabControlEditor.ResumeLayout(false);
			this._tabPageSymbolEditor.ResumeLayout(false);
			this._tabPageSymbolEditor.PerformLayout();
			this._tabPageDataTypeEditor.ResumeLayout(false);
			this._tabPageDataTypeEditor.PerformLayout();
			this._tabPageAlarmsAndConditionsEditor.ResumeLayout(false);
			this._tabPageAlarmsAndConditionsEditor.PerformLayout();
			this._tabPageResults.ResumeLayout(false);
			this._tabPageResults.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
