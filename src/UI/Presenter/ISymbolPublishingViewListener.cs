/*
 * Symbol publishing view callbacks built on the shared view listener and the access-rights menu:
 * data type refresh, selection changes carrying indexed nodes, and synchronization.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface ISymbolPublishingViewListener: IViewListener, IViewListenerSupportsAccessRightsContextMenu
   {
      void RefreshDataTypes();

      void NodeSelectionChanged(IEnumerable<IndexedIecSymbolSetNode> selectedNodes);

      void Synchronize();
   }
}
