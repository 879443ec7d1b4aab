/*
 * Base undo/redo contract: standard commands identified by Guid, with a CanExecute query paired to
 * Execute, plus execution of one IUndoableAction or a sequence of them.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IUndoRedoPerformer
   {
      bool CanExecuteStandardCommand(Guid commandGuid);

      void ExecuteStandardCommand(Guid commandGuid);

      void ExecuteUndoableAction(IUndoableAction undoableAction);

      void ExecuteUndoableActions(IEnumerable<IUndoableAction> undoableActions);
   }
}
