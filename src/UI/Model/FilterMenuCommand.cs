/*
 * Base for menu entries that edit a filter column mask held by a model. A click, real or through
 * SimulateClick, asks the subclass for the new mask and writes it to the model. It then tells the
 * view listener and refreshes Checked and Enabled from the updated mask.
 */
using System;
using _3S.ElreVia.ControlsContrib.Menus;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	public abstract class FilterMenuCommand : MenuCommand
	{
		protected readonly ITreeTableModelSupportsFilter _model;
		private readonly IViewListenerSupportsFilter _viewListener;

		internal abstract uint Filter { get; }

		protected FilterMenuCommand(string stText, IViewListenerSupportsFilter viewListener, ITreeTableModelSupportsFilter model) : base(stText)
		{
			_model = model;
			_viewListener = viewListener;
			Click += ClickHandler;
		}

		internal void SimulateClick()
		{
			ClickHandler(null, null);
		}

		protected abstract uint GetCombinedFilterColumnsAfterClick();

		protected abstract bool CanBeDisabled();

		protected abstract bool HasCheckedState();

		protected abstract void HandleEnableDisable();

		protected void ApplyCheckedAndEnabledState()
		{
			// Without a model, Checked and Enabled are left exactly as they were.
			if (null != _model)
			{
				if (HasCheckedState())
				{
					var eFilterColumns = _model.FilterColumns;
					Checked = (eFilterColumns & Filter) != 0;
				}
				if (CanBeDisabled())
				{
					HandleEnableDisable();
				}
			}
		}

		private void ClickHandler(object sender, EventArgs e)
		{
			var eFilterColumns = GetCombinedFilterColumnsAfterClick();
			_model.FilterColumns = eFilterColumns;
			_viewListener.FilterColumnsChanged(eFilterColumns);
			ApplyCheckedAndEnabledState();
		}
	}
}
