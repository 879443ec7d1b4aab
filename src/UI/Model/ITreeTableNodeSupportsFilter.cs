using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	/// <summary>
	/// Node that can take part in the textual filter of a tree table.
	/// </summary>
	public interface ITreeTableNodeSupportsFilter
	{
		ITreeTableModel Model { get; set; }

		bool HasChildren { get; }

		int ChildCount { get; }

		ITreeTableNode GetChild(int nIndex);

		int GetIndex(ITreeTableNode node);


		/// <summary>
		/// Returns the value for the table column. The column index is referring to the array returned by 
		/// <see cref="ITreeTableModel.GetColumns"/> of the model returned by <see cref="Model"/> 
		/// </summary>
		/// <param name="nColumnIndex">The zero based column index.</param>
		/// <returns>The value for the column.</returns>
		object GetValue(int nColumnIndex);

		/// <summary>
		/// Sets a value into the table column. The column index is referring to the array returned by 
		/// <see cref="ITreeTableModel.GetColumns"/> of the model returned by <see cref="Model"/>
		/// </summary>
		/// <param name="nColumnIndex">The zero based column index.</param>
		/// <param name="value">The value for the column.</param>
		void SetValue(int nColumnIndex, object value);

		/// <summary>
		/// Returns whether it is possible to edit the given table column. The column index is 
		/// referring to the array returned by <see cref="ITreeTableModel.GetColumns"/> of the 
		/// model returned by <see cref="Model"/>.
		/// </summary>
		/// <param name="nColumnIndex">The zero based column index.</param>
		/// <returns>True if the column can be edited, false otherwise.</returns>
		bool IsEditable(int nColumnIndex);

		/// <summary>
		/// Swaps two child nodes with the given index. 
		/// </summary>
		/// <param name="nIndex1">The first node's index.</param>
		/// <param name="nIndex2">The second node's index.</param>
		void SwapChildren(int nIndex1, int nIndex2);

		/// <summary>
		/// Returns the filter flags of the column; a column is searched only when these flags share
		/// a bit with the active filter mask.
		/// </summary>
		uint GetTextualFilter(int columnIndex);
	}
}
