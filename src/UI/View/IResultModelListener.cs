/*
 * Result view contract: show or hide elements by editor position, take the ResultTreeTableModel,
 * and display the count of exported symbols.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
   public interface IResultModelListener
   {
      void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

      void SetTableModel(ResultTreeTableModel tableModel);

      void ShowNumberOfExportedSymbols(int iCountExportedSymbols);
   }
}
