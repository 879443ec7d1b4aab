/*
 * Alarm group view callbacks built on the shared view listener and the access-rights menu:
 * selection changes carrying indexed nodes, synchronization, and export of condition IDs.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup
{
   public interface IAlarmGroupViewListener : IViewListener, IViewListenerSupportsAccessRightsContextMenu
   {
      void NodeSelectionChanged(IEnumerable<IndexedAlarmGroupSetTreeTableNode> selectedNodes);

      void Synchronize();

      void ExportConditionIds();
   }
}
