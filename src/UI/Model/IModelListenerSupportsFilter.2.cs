/*
 * View-side filtering contract: receives the listener to report to, the column description with
 * its values, and the filter menu commands; filtering itself is handed over as a parameterless
 * ApplyFilterAction delegate.
 */
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   public delegate void ApplyFilterAction();

   public interface IModelListenerSupportsFilter
   {
      void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter);

      void SetFilterColumnsDescription(string stDescription, IEnumerable<uint> uiFilterValues);

      void DisplayFilterMenuCommands(IEnumerable<FilterMenuCommand> filterCommands);

      void ApplyFilter(ApplyFilterAction action);

      void ResetFilterText();
   }
}
