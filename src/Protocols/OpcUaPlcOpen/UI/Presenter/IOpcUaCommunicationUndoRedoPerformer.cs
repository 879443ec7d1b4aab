/*
 * The single operation through which the presenter switches the PLCopen symbol set, passing the
 * chosen set as a NameGuidObject.
 */
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Presenter
{
   public interface IOpcUaCommunicationUndoRedoPerformer
   {
      void ChangePlcOpenSymbolSet(NameGuidObject symbolSet);
   }
}
