/*
 * Performs the symbol set edits behind the undoable actions, each as a callback passed to the
 * editor's ModifySymbolSet. Some callbacks reach into the data type set through ModifyDataTypeSet
 * as well. Each callback's bool result goes back to the editor: either the caller's bWithUpdates
 * flag, or whether the targeted item was found. Items are addressed by id, and insertion by index.
 */
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.View;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class SymbolPublishingUndoRedoPerformer : AbstractUndoRedoPerformer, ISymbolPublishingUndoRedoPerformer
    {

        internal SymbolPublishingUndoRedoPerformer(IecSymbolPublishingEditor iecSymbolPublishingEditor, OnActionUndoneOrRedoneEventHandler eventHandler) : base(iecSymbolPublishingEditor, eventHandler) { }

        delegate void GenericSymbolSetModifyingAction(IecSymbolSetItem item);

        /// <summary>
        /// Looks the item up inside the editor's callback so the edit applies to the editor's
        /// current symbol set. An unknown id skips the action, and the callback returns false.
        /// </summary>
        private void ModifySymbolSetItem(int id, GenericSymbolSetModifyingAction action)
        {
            _iecSymbolPublishingEditor.ModifySymbolSet(symbolSet =>
            { 
                IecSymbolSetItem item = symbolSet.FindItemById(id);
                if (item != null)
                {
                    action(item);
                }

                return item != null;
            });
        }

        public void ChangeNameOfSymbolSetItem(int id, string stName)
        {
            ModifySymbolSetItem(id, itemToModify => itemToModify.Name = stName);
        }

        public void ChangeSymbolTypeOfItemInSymbolSet(int id, string stSymbolType)
        {
            ModifySymbolSetItem(id, itemToModify => itemToModify.SymbolType = stSymbolType);
        }

        public void AddItemToSymbolSet(bool bWithUpdates, int iIndex, IecSymbolSetItem item)
        {
            _iecSymbolPublishingEditor.ModifySymbolSet(bWithUpdates, symbolSet =>
            {
                symbolSet.InsertItem(item, iIndex);
                return bWithUpdates;
            });
        }

        public IecSymbolSetItem RemoveItemFromSymbolSet(bool bWithUpdates, int id)
        {
            IecSymbolSetItem itemToBeRemoved = null;
            _iecSymbolPublishingEditor.ModifySymbolSet(bWithUpdates, symbolSet =>
            {
                // The removed item is captured from inside the callback so the caller can hand it
                // to an undo action for re-insertion.
                itemToBeRemoved = symbolSet.RemoveItem(id);
                return bWithUpdates;
            });
            return itemToBeRemoved;
        }

        public void RemoveDraggedNodeFromSymbolSet(bool bWithUpdates, int id)
        {
            IecSymbolSetItem itemToBeRemoved = null;
            _iecSymbolPublishingEditor.ModifySymbolSet(bWithUpdates, symbolSet =>
            {
                itemToBeRemoved = symbolSet.RemoveItem(id);
                return bWithUpdates;
            });
        }

        public IecSymbolSetItem AddPrecompileItemToSymbolSet(bool bWithUpdates, IecPrecompileSetNode node, int itemId, out System.Collections.Generic.IEnumerable<AddDataTypeResult> allDataTypeResults)
        {
            IecSymbolSetItem itemAdded = null;
            List<AddDataTypeResult> results = new List<AddDataTypeResult>();
            _iecSymbolPublishingEditor.ModifySymbolSet(bWithUpdates, symbolSet =>
            {
                string stSymbolType = null;
                // Enum types take their default symbol name and never touch the data type set.
                if (node.PrecompileItem.IecType.IsEnum)
                {
                    stSymbolType = node.PrecompileItem.IecType.GetDefaultSymbolName();
                }
                else
                {
                    _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates, dataTypeSet =>
                    {
                        // For non-enum types the data type and all its members are added to the
                        // data type set. The first result's entry supplies the symbol type; when
                        // that entry is null, the item's default symbol name is used.
                        results = dataTypeSet.AddDataTypeWithAllMembers(node.PrecompileItem).ToList();
                        stSymbolType = results.First().Entry?.SymbolType ?? node.PrecompileItem.GetDefaultSymbolName();
                        return bWithUpdates;
                    });
                }

                if (stSymbolType != null)
                {
                    itemAdded = symbolSet.AddItem(node.PrecompileItem, stSymbolType, itemId, _iecSymbolPublishingEditor.APEnvironmentFacade);
                }

                return bWithUpdates;
            });


            // Every AddDataTypeResult is passed back so the caller can undo the data type
            // additions along with the item.
            allDataTypeResults = results;
            itemId = itemAdded.Id;
            return itemAdded;
        }

        public void ChangeTypeOfSymbolSetItem(int iId, IecTypeInfo iecType)
        {
            _iecSymbolPublishingEditor.ModifySymbolSet(symbolSet =>
            {
                IecSymbolSetItem itemToModify = symbolSet.FindItemById(iId);
                itemToModify.IecType = iecType;
                // For a user-defined non-enum type, the data type entry named by the item's
                // current symbol type is updated, and the item keeps that symbol type. Any other
                // type replaces the symbol type with the type's readable name. This callback
                // itself returns true in both cases.
                if (iecType.IsUserdefType && !iecType.IsEnum)
                {
                    _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet =>
                    {
                        UserDefDataTypeEntry entry = dataTypeSet.TryGetDataTypeByName(itemToModify.SymbolType);
                        if (entry != null)
                        {
                            entry.UpdateIecTypeInfo(iecType);
                            return true;
                        }

                        return false;
                    });
                }
                else
                {
                    itemToModify.SymbolType = iecType.UserReadableName;
                }

                return true;
            });
        }

        /// <summary>
        /// Only synchronizations able to create an action contribute. All actions are executed as
        /// one batch, so one undo reverses the whole synchronization.
        /// </summary>
        public void ApplySynchronizationActions(IecSymbolSetTreeTableModel iecSymbolSetTreeTableModel)
        {
            var syncs = IecSymbolSetTreeTableModelSynchronizationHelper.Instance.GetSynchronizations(iecSymbolSetTreeTableModel);
            var actions = new List<IUndoableAction>();
            foreach (var sync in syncs)
            {
                if (sync.CanCreateAction)
                {
                    actions.Add(sync.CreateAction(this));
                }
            }
            ExecuteUndoableActions(actions);
        }

        public void ChangeAccessRightsOfSymbolSetItem(bool bWithUpdates, int iId, EAccessRight eAccessRight)
        {
            _iecSymbolPublishingEditor.ModifySymbolSet(false, symbolSet =>
            {
                symbolSet.FindItemById(iId).AccessRights = eAccessRight;
                return bWithUpdates;
            });
        }

    }
}
