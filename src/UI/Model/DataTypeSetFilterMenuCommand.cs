/*
 * Builds the menu entry for one data type set filter value and maps its click onto a new column
 * mask. None and All replace the mask, and every other value XORs its bit into the current mask,
 * so mask 2 with bit 2 gives 0. Enabled state is tracked only for None and All.
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	[DebuggerDisplay("Column: {_eFilter}, Checked = {Checked}")]
	internal class DataTypeSetFilterMenuCommand : FilterMenuCommand
	{
		private readonly EDataTypeSetFilter _eFilter;

		internal DataTypeSetFilterMenuCommand(string stText, EDataTypeSetFilter eFilter, IViewListenerSupportsFilter viewListener, ITreeTableModelSupportsFilter model)
			: base(stText, viewListener, model)
		{
			_eFilter = eFilter;
			// The overridden members consult _eFilter, so the state is applied only after it is
			// assigned, not from the base constructor.
			ApplyCheckedAndEnabledState();
		}

		internal override uint Filter => (uint)_eFilter;

		protected override uint GetCombinedFilterColumnsAfterClick()
		{
			EDataTypeSetFilter eFilter;
			switch (_eFilter)
			{
				case EDataTypeSetFilter.None:
					eFilter = EDataTypeSetFilter.None;
					break;
				case EDataTypeSetFilter.All:
					eFilter = EDataTypeSetFilter.All;
					break;
				default:
					// XOR makes a repeated click undo the previous one.
					eFilter = (EDataTypeSetFilter)(_model.FilterColumns ^ (uint)_eFilter);
					break;
			}
			return (uint)eFilter;
		}

		protected override bool CanBeDisabled()
		{
			return EDataTypeSetFilter.None == _eFilter || EDataTypeSetFilter.All == _eFilter;
		}

		/// <summary>
		/// Only IecType and SymbolType show a check mark reflecting their bit.
		/// </summary>
		protected override bool HasCheckedState()
		{
			switch (_eFilter)
			{
				case EDataTypeSetFilter.IecType:
				case EDataTypeSetFilter.SymbolType:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// All is disabled at mask All (3), None at mask 0, since clicking would change nothing.
		/// </summary>
		protected override void HandleEnableDisable()
		{
			if (EDataTypeSetFilter.All == _eFilter)
			{
				Enabled = (uint)EDataTypeSetFilter.All != _model.FilterColumns;
			}
			else if (EDataTypeSetFilter.None == _eFilter)
			{
				Enabled = 0 != _model.FilterColumns;
			}
		}
	}
}
