/*
 * Symbol publishing view contract: select a symbol set node at a byte column index, and enable
 * elements or set their tooltips using the fully qualified Infrastructure.Messages editor
 * position.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
   public interface ISymbolPublishingModelListener : IModelListener, IModelListenerSupportsFilter
   {
      void Select(IecSymbolSetNode node, byte byColumnIndex);

      void SetEnabled(ELREVIA.IecSymbolPublishing.Infrastructure.Messages.EEditorPosition eEditorPosition, bool bEnable);

      void SetTooltip(ELREVIA.IecSymbolPublishing.Infrastructure.Messages.EEditorPosition eEditorPosition, string stTooltipText);
   }
}
