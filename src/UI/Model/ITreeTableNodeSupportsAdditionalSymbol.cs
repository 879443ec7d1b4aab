namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	/// <summary>
	/// Is implemented upon nodes which can return if to draw an additional symbol in certain columns.
	/// </summary>
	public interface ITreeTableNodeSupportsAdditionalSymbol
	{
		/// <summary>
		/// Returns if it is to draw an additional symbol in the examined column.
		/// </summary>
		/// <param name="nColumnIndex">column index</param>
		/// <returns>true when it is to draw an additional symbol in the examined column, else otherwise</returns>
		bool IsToDrawAdditionalSymbol(int nColumnIndex);
	}
}
