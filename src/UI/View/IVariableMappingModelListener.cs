/*
 * Variable mapping view contract with filter support: receives its VariableMappingTreeTableModel,
 * and enables elements or sets their tooltips by editor position.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
   public interface IVariableMappingModelListener : IModelListenerSupportsFilter
   {
      void SetTableModel(VariableMappingTreeTableModel tableModel);

      void SetEnabled(ELREVIA.IecSymbolPublishing.Infrastructure.Messages.EEditorPosition eEditorPosition, bool bEnable);

      void SetTooltip(ELREVIA.IecSymbolPublishing.Infrastructure.Messages.EEditorPosition eEditorPosition, string stTooltipText);
   }
}
