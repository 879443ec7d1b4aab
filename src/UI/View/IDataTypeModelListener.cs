/*
 * Data type view contract: opens the variable mapping dialog with the set, the node, the undo/redo
 * performer and the environment facade it needs, and selects a data type node at a byte column
 * index.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
   public interface IDataTypeModelListener: IModelListener, IModelListenerSupportsFilter
   {
      void ShowVariableMappingDialog(IecDataTypeSet dataTypeSet, IecDataTypeSetNode dataTypeSetNode,
         IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer, IAPEnvironmentFacade apEnvironmentFacade);

      void Select(IecDataTypeNode node, byte byColumnIndex);
   }
}
