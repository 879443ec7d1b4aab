/*
 * Calls from the view to its presenter: teardown of the presentation layer, standard commands
 * identified by Guid with a CanExecute query paired to Execute, and changes of the selected symbol
 * set.
 */
using System;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Presenter
{
   public interface IOpcUaCommunicationViewListener
   {
      void PresentationLayerDestroyed();

      bool CanExecuteStandardCommand(Guid commandGuid);

      void ExecuteStandardCommand(Guid commandGuid);

      void SymbolSetChanged(NameGuidObject symbolSet);
   }
}
