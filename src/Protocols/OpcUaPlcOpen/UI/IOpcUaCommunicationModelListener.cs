/*
 * Defines the editor positions of the PLCopen symbol set editor and the callback interface that
 * lets a presenter show, enable, fill and select the symbol set choice in a view.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI
{
   /// <summary>
   /// This enum is declared in the enclosing UI namespace, so the View interface below resolves
   /// EEditorPosition to this enum.
   /// </summary>
   public enum EEditorPosition
   {
      Undefined,
      PlcOpenSymbolSet
   }
}

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
   public interface IOpcUaCommunicationModelListener
   {
      void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

      void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);

      void ShowSymbolSets(IEnumerable<NameGuidObject> symbolSets);

      void SelectSymbolSet(NameGuidObject symbolSet);
   }
}
