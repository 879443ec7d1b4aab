/*
 * Lets a tree-table model expose to the filter helpers its filter column mask, None and All
 * values, per-bit names, menu commands and mask storage.
 */
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	public interface ITreeTableModelSupportsFilter
	{
		string GetFilterColumnName(uint filter);

		FilterMenuCommand CreateFilterCommand(uint columnToFilter, string text);

		uint FilterColumns { get; set; }

		uint NoneValue { get; }

		uint AllValue { get; }

		IEnumerable<uint> FilterValues { get; }

		int MaxColumnIndex { get; }

		uint GetDefaultFilterColumns();

		void StoreFilterColumns(uint filterColumns);
	}
}
