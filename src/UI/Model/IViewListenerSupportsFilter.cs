namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	/// <summary>
	/// Listener for <see cref="ITreeTableModelSupportsFilter"/>.
	/// </summary>
	public interface IViewListenerSupportsFilter
	{
		/// <summary>
		/// Opens the view.
		/// </summary>
		void Open();

		/// <summary>
		/// Refreshes all nodes.
		/// </summary>
		void RefreshAll();

		/// <summary>
		/// Called after a filter menu click with the new column mask, which is already stored in
		/// the model.
		/// </summary>
		void FilterColumnsChanged(uint columnsToFilter);
	}
}
