/*
 * Menu entry for one variable mapping filter value, feeding a new mask to the model on click. None
 * and All replace the mask and are the only entries that can be disabled. ExportedName, IecName,
 * DataType and ExportedType flip their bit and show a check mark while it is set.
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	[DebuggerDisplay("Column: {_eFilter}, Checked = {Checked}")]
	internal class VariableMappingFilterMenuCommand : FilterMenuCommand
	{
		private readonly EVariableMappingFilter _eFilter;

		internal VariableMappingFilterMenuCommand(string stText, EVariableMappingFilter eFilter, IViewListenerSupportsFilter viewListener, ITreeTableModelSupportsFilter model)
			: base(stText, viewListener, model)
		{
			_eFilter = eFilter;
			// Needs _eFilter, so it runs after the assignment instead of in the base constructor.
			ApplyCheckedAndEnabledState();
		}

		internal override uint Filter => (uint)_eFilter;

		protected override uint GetCombinedFilterColumnsAfterClick()
		{
			EVariableMappingFilter eFilter;
			switch (_eFilter)
			{
				case EVariableMappingFilter.None:
					eFilter = EVariableMappingFilter.None;
					break;
				case EVariableMappingFilter.All:
					eFilter = EVariableMappingFilter.All;
					break;
				default:
					eFilter = (EVariableMappingFilter)(_model.FilterColumns ^ (uint)_eFilter);
					break;
			}
			return (uint)eFilter;
		}

		protected override bool CanBeDisabled()
		{
			return EVariableMappingFilter.None == _eFilter || EVariableMappingFilter.All == _eFilter;
		}

		protected override bool HasCheckedState()
		{
			switch (_eFilter)
			{
				case EVariableMappingFilter.ExportedName:
				case EVariableMappingFilter.IecName:
				case EVariableMappingFilter.DataType:
				case EVariableMappingFilter.ExportedType:
					return true;
				default:
					return false;
			}
		}

		protected override void HandleEnableDisable()
		{
			if (EVariableMappingFilter.All == _eFilter)
			{
				// Tests the literal 15 rather than the All value; None is disabled only when the
				// mask is 0.
				Enabled = 15u != _model.FilterColumns;
			}
			else if (EVariableMappingFilter.None == _eFilter)
			{
				Enabled = 0 != _model.FilterColumns;
			}
		}
	}
}
