/*
 * Forwards the two editor-wide symbol publishing options to the editor, so they can be replayed as
 * undo or redo steps. Neither method uses the gdObject argument.
 */
using System;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core;
using ELREVIA.IecSymbolPublishing.Domain;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  internal class IecSymbolPublishingUndoRedoPerformer : AbstractUndoRedoPerformer, IIecSymbolPublishingUndoRedoPerformer
  {
    internal IecSymbolPublishingUndoRedoPerformer(IecSymbolPublishingEditor iecSymbolPublishingEditor, OnActionUndoneOrRedoneEventHandler eventHandler) : base(iecSymbolPublishingEditor, eventHandler)
    {
    }

    public void ChangeUseUserMgmtForAccessRights(Guid gdObject, bool bUseUserMgmtForAccessRights)
    {
      _iecSymbolPublishingEditor.ChangeUseUserMgmtForAccessRights(bUseUserMgmtForAccessRights);
    }

    public void ChangeNodeIdAsString(Guid gdObject, bool nodeIdAsString)
    {
      _iecSymbolPublishingEditor.ChangeNodeIdAsString(nodeIdAsString);
    }
  }
}
