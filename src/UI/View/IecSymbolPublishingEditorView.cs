/*
 * Hosts the symbol, data type, alarm and result tabs as a docked editor view, holding the editor
 * and the presenters it wires in as view listeners. Checkbox changes are sent to the editor unless
 * _bFromController marks them as values the editor pushed back itself. Two views count as equal
 * when they wrap the same editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using _3S.ElreVia.Core.OnlineHelp;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
	[AssociatedOnlineHelpTopicAttribute("elrevia.chm::/_comm_obj_iec_symbol_publishing.html")]
	public partial class IecSymbolPublishingEditorView : UserControl, IEditorView, INavigationModelListener
	{
		readonly ISymbolPublishingViewListener _symbolPublishingViewListener;
		readonly IDataTypeViewListener _dataTypeViewListener;
		readonly IResultViewListener _resultViewListener;
		readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;
		readonly INavigationViewListener _navigationViewListener;
		/// <summary>
		/// True only while the editor sets a toolbar checkbox, so the CheckedChanged handlers skip
		/// reporting that value back.
		/// </summary>
		private bool _bFromController = false;

		#region Overrides of Control

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Lets the editor release its presentation state once the window handle is gone.
			_iecSymbolPublishingEditor.PresentationLayerDestroyed();
			base.OnHandleDestroyed(e);
		}

		#endregion

		#region Overrides of Object

		public override bool Equals(object obj)
		{
			IecSymbolPublishingEditorView other = obj as IecSymbolPublishingEditorView;
			return other != null && EqualityComparer<IEditor>.Default.Equals(this.Editor, other.Editor);
		}

		public override int GetHashCode()
		{
			// Built from Editor alone, matching Equals, so views over the same editor hash alike.
			return 517744472 + EqualityComparer<IEditor>.Default.GetHashCode(this.Editor);
		}

		#endregion
	}
}
