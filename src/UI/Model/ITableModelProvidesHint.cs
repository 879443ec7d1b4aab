/*
 * A table model that can list its nodes that carry a synchronization hint, as
 * ITreeTableNodeSupportsSynchronize instances.
 */
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   internal interface ITableModelProvidesHint
   {
      IEnumerable<ITreeTableNodeSupportsSynchronize> GetNodesWithHint();
   }
}
