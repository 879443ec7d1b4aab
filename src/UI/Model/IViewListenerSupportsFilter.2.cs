/*
 * Calls from a view about filtering: new filter text, a request to choose columns, and a new
 * column mask.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   public interface IViewListenerSupportsFilter
   {
      void FilterChanged(string stNewFilter);

      void SelectFilterColumns();

      void FilterColumnsChanged(uint uiFilterColumns);
   }
}
