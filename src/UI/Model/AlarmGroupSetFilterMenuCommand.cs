/*
 * Turns one alarm group filter value into a menu entry that edits the model's filter mask. Picking
 * None or All sets the mask to that value outright, while any other entry flips its own bit: a
 * mask of 3 with bit 1 becomes 2, and a second click restores 3. Only the Name and FullPath
 * entries carry a check mark, and only None and All can be disabled.
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	[DebuggerDisplay("Column: {_eFilter}, Checked = {Checked}")]
	internal class AlarmGroupSetFilterMenuCommand : FilterMenuCommand
	{
		private readonly EAlarmGroupSetFilter _eFilter;

		internal AlarmGroupSetFilterMenuCommand(string stText, EAlarmGroupSetFilter eFilter, IViewListenerSupportsFilter viewListener, ITreeTableModelSupportsFilter model)
			: base(stText, viewListener, model)
		{
			_eFilter = eFilter;
			// Run here rather than in the base constructor because it reads _eFilter, which is
			// unset until the line above.
			ApplyCheckedAndEnabledState();
		}

		internal override uint Filter => (uint)_eFilter;

		protected override uint GetCombinedFilterColumnsAfterClick()
		{
			EAlarmGroupSetFilter eFilter;
			switch (_eFilter)
			{
				case EAlarmGroupSetFilter.None:
					eFilter = EAlarmGroupSetFilter.None;
					break;
				case EAlarmGroupSetFilter.All:
					eFilter = EAlarmGroupSetFilter.All;
					break;
				default:
					eFilter = (EAlarmGroupSetFilter)(_model.FilterColumns ^ (uint)_eFilter);
					break;
			}
			return (uint)eFilter;
		}

		protected override bool CanBeDisabled()
		{
			return EAlarmGroupSetFilter.None == _eFilter || EAlarmGroupSetFilter.All == _eFilter;
		}

		protected override bool HasCheckedState()
		{
			switch (_eFilter)
			{
				case EAlarmGroupSetFilter.Name:
				case EAlarmGroupSetFilter.FullPath:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// All is disabled when the mask already equals All (3), None when it is already 0.
		/// </summary>
		protected override void HandleEnableDisable()
		{
			if (EAlarmGroupSetFilter.All == _eFilter)
			{
				Enabled = (uint)EAlarmGroupSetFilter.All != _model.FilterColumns;
			}
			else if (EAlarmGroupSetFilter.None == _eFilter)
			{
				Enabled = 0 != _model.FilterColumns;
			}
		}
	}
}
