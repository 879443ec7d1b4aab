/*
 * Menu entry for one symbol set filter value. None and All overwrite the mask, and other values
 * toggle their own bit by XOR, so mask 5 with bit 4 becomes 1. Symbol, FullPath, IecType,
 * SymbolType and Comment show a check mark, while None and All only change their enabled state.
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	[DebuggerDisplay("Column: {_eFilter}, Checked = {Checked}")]
	internal class SymbolSetFilterMenuCommand : FilterMenuCommand
	{
		private readonly ESymbolSetFilter _eFilter;

		internal SymbolSetFilterMenuCommand(string stText, ESymbolSetFilter eFilter, IViewListenerSupportsFilter viewListener, ITreeTableModelSupportsFilter model)
			: base(stText, viewListener, model)
		{
			_eFilter = eFilter;
			// Applied only now, since the overrides read _eFilter and the base constructor runs
			// before it is set.
			ApplyCheckedAndEnabledState();
		}

		internal override uint Filter => (uint)_eFilter;

		protected override uint GetCombinedFilterColumnsAfterClick()
		{
			ESymbolSetFilter eFilter;
			switch (_eFilter)
			{
				case ESymbolSetFilter.None:
					eFilter = ESymbolSetFilter.None;
					break;
				case ESymbolSetFilter.All:
					eFilter = ESymbolSetFilter.All;
					break;
				default:
					eFilter = (ESymbolSetFilter)(_model.FilterColumns ^ (uint)_eFilter);
					break;
			}
			return (uint)eFilter;
		}

		protected override bool CanBeDisabled()
		{
			return ESymbolSetFilter.None == _eFilter || ESymbolSetFilter.All == _eFilter;
		}

		protected override bool HasCheckedState()
		{
			switch (_eFilter)
			{
				case ESymbolSetFilter.Symbol:
				case ESymbolSetFilter.FullPath:
				case ESymbolSetFilter.IecType:
				case ESymbolSetFilter.SymbolType:
				case ESymbolSetFilter.Comment:
					return true;
				default:
					return false;
			}
		}

		protected override void HandleEnableDisable()
		{
			if (ESymbolSetFilter.All == _eFilter)
			{
				// Compared against the literal 31, not the All value, so All stays enabled for any
				// other mask.
				Enabled = 31u != _model.FilterColumns;
			}
			else if (ESymbolSetFilter.None == _eFilter)
			{
				Enabled = 0 != _model.FilterColumns;
			}
		}
	}
}
