/*
 * Alarm group view contract built on the model and filter listeners: select a node at a byte
 * column index, and enable elements or set their tooltips by editor position.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
   public interface IAlarmGroupModelListener : IModelListener, IModelListenerSupportsFilter
   {
      void Select(AlarmGroupSetTreeTableNode node, byte byColumnIndex);

      void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);

      void SetTooltip(EEditorPosition eEditorPosition, string stTooltipText);
    }
}
