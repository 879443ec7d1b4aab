/*
 * Model side of column filtering, where the set of filtered columns travels as a uint mask, like
 * the values of the filter flag enums. NoneValue and AllValue bound that mask, and
 * GetDefaultFilterColumns supplies a starting mask. GetFilterColumns maps a mask to a sequence of
 * values, which feed CreateFilterCommands and the column names and description. StoreFilterColumns
 * receives a chosen mask, and SetFilter receives the filter text.
 */
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   public interface ITreeTableModelSupportsFilter
   {
      void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter);

      uint GetDefaultFilterColumns();

      void StoreFilterColumns(uint uiFilter);

      uint NoneValue { get; }

      uint AllValue { get; }

      int MaxColumnIndex { get; }

      IEnumerable<uint> FilterValues { get; }

      IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<uint> filter);

      FilterMenuCommand CreateFilterCommand(uint uiFilter, string stFilterName);

      uint FilterColumns
      {
         get;
         set;
      }

      IEnumerable<uint> GetFilterColumns(uint uiFilterColumns);

      string GetFilterColumnsDescription(uint uiFilterColumns);

      string GetFilterColumnName(uint uiFilter);

      void SetFilter(string stFilter);
   }
}
