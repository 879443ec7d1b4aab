/*
 * Undo/redo operations that set two booleans per object, keyed by the object's Guid: use of user
 * management for access rights, and node id as string.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IIecSymbolPublishingUndoRedoPerformer: IUndoRedoPerformer
   {
      void ChangeUseUserMgmtForAccessRights(Guid gdObject, bool bUseUserMgmtForAccessRights);

      void ChangeNodeIdAsString(Guid gdObject, bool nodeIdAsString);
   }
}
