/*
 * Data type view callbacks: selection changes carrying indexed nodes, and a request to show the
 * variable mapping of one node.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IDataTypeViewListener: IViewListener
   {
      void NodeSelectionChanged(IEnumerable<IndexedIecDataTypeSetNode> selectedNodes);

      void DisplayVariableMapping(IecDataTypeSetNode dataTypeSetNode);
   }
}
