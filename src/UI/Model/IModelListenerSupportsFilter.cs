using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	/// <summary>
	/// Listener for <see cref="TreeTableModelFilterHelper"/>.
	/// </summary>
	internal interface IModelListenerSupportsFilter
	{
		/// <summary>
		/// Applies the filter.
		/// </summary>
		/// <param name="action">The action.</param>
		void ApplyFilter(ApplyFilterAction action);
	}
}
