/*
 * Undo/redo operations on the symbol set, with items addressed by an int id and inserted at an int
 * index. RemoveItemFromSymbolSet returns the removed item, which is the type AddItemToSymbolSet
 * takes. Adding a precompile node returns the new item, plus an out sequence of AddDataTypeResult
 * values. Item changes cover the name, symbol type, IEC type and access rights, and
 * ApplySynchronizationActions receives the whole symbol set model.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Model;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface ISymbolPublishingUndoRedoPerformer: IUndoRedoPerformer
   {
      void ChangeNameOfSymbolSetItem(int id, string stName);

      void ChangeSymbolTypeOfItemInSymbolSet(int id, string stSymbolType);

      void AddItemToSymbolSet(bool bWithUpdates, int iIndex, IecSymbolSetItem item);

      IecSymbolSetItem RemoveItemFromSymbolSet(bool bWithUpdates, int id);
      void RemoveDraggedNodeFromSymbolSet(bool bWithUpdates, int id);
      
      IecSymbolSetItem AddPrecompileItemToSymbolSet(bool bWithUpdates, IecPrecompileSetNode node, 
         int itemId, out IEnumerable<AddDataTypeResult> allDataTypeResults);

      void ChangeTypeOfSymbolSetItem(int iId, IecTypeInfo iecType);

      void ApplySynchronizationActions(IecSymbolSetTreeTableModel iecSymbolSetTreeTableModel);

      void ChangeAccessRightsOfSymbolSetItem(bool bWithUpdates, int iId, EAccessRight eAccessRight);
   }
}
