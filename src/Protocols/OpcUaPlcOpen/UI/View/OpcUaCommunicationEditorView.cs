/*
 * Shows the PLCopen symbol set selector for an OPC UA communication object as a floating editor
 * view. The constructor creates a presenter that acts both as the view's Editor and as the
 * listener for user actions. The presenter pushes state back through the model-listener methods,
 * which fill the combo box, select an entry and toggle visibility or enabling. Each push runs
 * inside ModifyPresentationLayer, which raises _bFromController so the combo box's change handler
 * does not report those programmatic changes back as user choices.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Presenter;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
	public partial class OpcUaCommunicationEditorView : UserControl, IEditorView, IOpcUaCommunicationModelListener
	{
		/// <summary>
		/// Parameterless callback type for the work that ModifyPresentationLayer wraps.
		/// </summary>
		private delegate void GenericPresentationLayerModifyingAction();

		public OpcUaCommunicationEditorView()
		{
			InitializeComponent();

			// The same presenter instance is stored twice: as the listener for user input and as
			// the IEditor exposed to the host.
			var presenter = new OpcUaCommunicationPresenter(this);
			_viewListener = presenter;
			Editor = presenter;
			// DropDownList prevents free text entry, so the user can only pick entries added by
			// ShowSymbolSets.
			_cmbPlcOpenSymbolSet.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// The presenter is notified before the base class handles the handle's destruction.
			_viewListener.PresentationLayerDestroyed();
			base.OnHandleDestroyed(e);
		}

		public IEditor Editor
		{
			get;
		}

		#region IEditorView

		public Control Control
		{
			get
			{
				return this;
			}
		}

		public Control[] Panes
		{
			get
			{
				return new Control[0];
			}
		}

		public string Caption
		{
			get
			{
				// The caption is the name of the object the editor reads.
				return Editor.GetObjectToRead().Name;
			}
		}

		public string Description
		{
			get
			{
				return string.Empty;
			}
		}

		public System.Drawing.Icon SmallIcon
		{
			get
			{
				return Icons.PubSubComm;
			}
		}

		public System.Drawing.Icon LargeIcon
		{
			get
			{
				return SmallIcon;
			}
		}

		public DockingPosition DefaultDockingPosition
		{
			get
			{
				return DockingPosition.Float;
			}
		}

		public DockingPosition PossibleDockingPositions
		{
			get
			{
				return DockingPosition.Float;
			}
		}

		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return _viewListener.CanExecuteStandardCommand(commandGuid);
		}

		public int ComparePositions(long nPosition1, long nPosition2)
		{
			// All positions compare equal, and GetSelection reports -1 for both position and
			// length; the view has no text positions.
			return 0;
		}

		public void ExecuteStandardCommand(Guid commandGuid)
		{
			_viewListener.ExecuteStandardCommand(commandGuid);
		}

		public void GetSelection(out long nPosition, out int nLength)
		{
			nPosition = -1;
			nLength = -1;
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

		#endregion
		#region Overrides

		/// <summary>
		/// Two views are equal when their editors are equal, and GetHashCode hashes that same
		/// Editor, so equal views share a hash code.
		/// </summary>
		public override bool Equals(object obj)
		{
			var view = obj as OpcUaCommunicationEditorView;
			return view != null &&
				   EqualityComparer<IEditor>.Default.Equals(Editor, view.Editor);
		}

		public override int GetHashCode()
		{
			return 517744472 + EqualityComparer<IEditor>.Default.GetHashCode(Editor);
		}
		#endregion
		#region Event Handler

		void _cmbPlcOpenSymbolSet_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changes made while the presenter fills or selects items are ignored here, so only
			// user selections reach the listener.
			if (_bFromController == false)
			{
				// With nothing selected, or with an item that is not an IconComboBoxItem, the
				// event is dropped.
				if (!(_cmbPlcOpenSymbolSet.SelectedItem is IconComboBoxItem comboBoxItem)) return;

				// The Tag holds the NameGuidObject stored by ShowSymbolSets; a Tag of any other
				// type reaches the listener as null.
				var selectedSymbolSet = comboBoxItem.Tag as NameGuidObject;
				_viewListener.SymbolSetChanged(selectedSymbolSet);
			}
		}
		#endregion
		#region IOpcUaCommunicationModelListener

		public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
		{
			// Only the PLCopen symbol set position is handled, and the label and combo box are
			// always switched together; other positions are ignored.
			if (EEditorPosition.PlcOpenSymbolSet == eEditorPosition)
			{
				_cmbPlcOpenSymbolSet.Visible = bVisible;
				_lblPlcOpenSymbolSet.Visible = bVisible;
			}
		}

		public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
		{
			if (EEditorPosition.PlcOpenSymbolSet == eEditorPosition)
			{
				_cmbPlcOpenSymbolSet.Enabled = bEnable;
				_lblPlcOpenSymbolSet.Enabled = bEnable;
			}
		}

		public void ShowSymbolSets(IEnumerable<NameGuidObject> symbolSets)
		{
			ModifyPresentationLayer(delegate ()
			{
				// Clearing first makes repeated calls replace the list instead of appending to it.
				_cmbPlcOpenSymbolSet.Items.Clear();

				foreach (var symbolSet in symbolSets)
				{
					// construct items to fill the ComboBoxes
					var text = NameGuidObject.Empty == symbolSet ? StringsOpcUa.None : symbolSet.Name;
					// NameGuidObject.Empty is shown under the localized None text above, and
					// GetIcon picks the matching icon, for example Icons.Problem for an invalid
					// set.
					var icon = GetIcon(symbolSet);

					// The symbol set itself is kept as the item's Tag, so the change handler and
					// SelectSymbolSet can map items back to sets.
					var item = new IconComboBoxItem(text, icon, symbolSet);

					_cmbPlcOpenSymbolSet.Items.Add(item);
				}
			});
		}

		public void SelectSymbolSet(NameGuidObject symbolSet)
		{	
			ModifyPresentationLayer(delegate ()
			{
				// Items are compared with NameGuidObject.AreEqual and the first match is selected;
				// if nothing matches, the current selection stays as it was.
				foreach (var item in _cmbPlcOpenSymbolSet.Items)
				{
					var comboBoxItem = item as IconComboBoxItem;

					if (comboBoxItem != null && NameGuidObject.AreEqual(comboBoxItem.Tag as NameGuidObject, symbolSet))
					{
						_cmbPlcOpenSymbolSet.SelectedItem = comboBoxItem;
						break;
					}
				}
			});
		}

		#endregion

		private void ModifyPresentationLayer(GenericPresentationLayerModifyingAction action)
		{
			try
			{
				// The flag is set before the action and cleared in finally, so it cannot stay
				// raised if the action throws, which would otherwise swallow every later user
				// selection.
				_bFromController = true;
				action();
			}
			finally
			{
				_bFromController = false;
			}
		}

		/// <summary>
		/// Null and Empty get the none icon before Invalid is checked, so Invalid is only read on a
		/// real set; a valid set gets the publisher icon.
		/// </summary>
		private System.Drawing.Icon GetIcon(NameGuidObject ngo)
		{
			// get corresponding icon
			if (ngo == null || NameGuidObject.Empty.Equals(ngo))
			{
				return Icons.None;
			}
			
			if (ngo.Invalid)
			{
				return Icons.Problem;
			}
			return Icons.IecSymbolPublisher;
		}
		
		private readonly IOpcUaCommunicationViewListener _viewListener;
		/// <summary>
		/// True only while ModifyPresentationLayer is running an action.
		/// </summary>
		private bool _bFromController;
	}
}
