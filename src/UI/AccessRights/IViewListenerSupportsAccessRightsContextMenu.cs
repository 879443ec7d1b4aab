/*
 * Lets a view ask whether the access-rights context menu may open for a given control, query the
 * single current access right, and set a new one.
 */
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.UI.AccessRights
{
   public interface IViewListenerSupportsAccessRightsContextMenu
   {
      bool CanDisplayContextMenu(EEditorPosition eForWhichControl);

      EAccessRight GetUniqueAccessRight();

      void SetAccessRights(EAccessRight eAccessRight);
   }
}
