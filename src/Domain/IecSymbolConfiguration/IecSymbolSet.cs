/*
 * Keeps the persisted list of symbol items for one symbol set, together with a counter that gives
 * new items their ids. Items come in through the AddItem overloads or InsertItem. When an item is
 * built from precompile info, its name is passed through Utilities.CheckIdentifier against the
 * names already present. Names are compared without regard to case, and any error text is shown
 * through the environment facade. The set also turns each item into a tree node in list order, and
 * it hands validation of the whole item list to IecSymbolSetValidatorService.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;

using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;


namespace ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration
{
    [TypeGuid("{A2C901BA-9F8F-43B4-89C9-B5BECE5CB6A3}")]
    [StorageVersion("4.1.0.0")]
    public class IecSymbolSet : GenericObject2
    {
		/// <summary>
		/// The id counter is stored along with the items, so ids keep increasing after the set is
		/// saved and loaded again. It starts at 1, which keeps 0 free to mean "no id given" in
		/// AddItem.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[DefaultSerialization("NextId")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(1)]
		private int _nextId = 1;

        /// <summary>
        /// Gets all the symbol items contained in this symbol set.
        /// </summary>
        /// <returns>An enumeration of the symbol items.</returns>
        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("SymbolItems")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValueEmptyCollection()]
        List<IecSymbolSetItem> SymbolItems { get; set; } = new List<IecSymbolSetItem>();

        #region Members

        internal IEnumerable<IecSymbolSetItem> All()
        {
            return SymbolItems;
        }

        internal IecSymbolSetItem FindItemById(Int32 id)
        {
            // OfType drops null entries before the id comparison, so a null slot in the list
            // cannot cause an exception here.
            return SymbolItems.OfType<IecSymbolSetItem>().FirstOrDefault(x => x.Id == id);
        }

        private HashSet<String> AllIdentifiers()
        {
            // The set is built fresh from the current items on every call, so it always matches
            // the list. Because it is case-insensitive, "Motor" and "MOTOR" count as the same
            // name.
            return new HashSet<String>(SymbolItems.Select(x => x.Name), StringComparer.OrdinalIgnoreCase);
        }

        internal IEnumerable<IecSymbolSetNode> CreateSymbolNodesFrom(IecDataTypeSet typeMapper, IAPEnvironmentFacade apEnvironmentFacade, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, IViewListenerSupportsNavigation viewListener)
        {
            // create symbol nodes with the appropriate symbol types
            List<IecSymbolSetNode> symbolNodes = new List<IecSymbolSetNode>();
            // Nodes come out in the same order as SymbolItems, and each item gets this set as its
            // owner.
            foreach (IecSymbolSetItem item in SymbolItems)
            {
                IecSymbolSetNode symbolNode = item.CreateNodeFrom(this, typeMapper, apEnvironmentFacade, symbolPublishingUndoRedoPerformer, viewListener);
                symbolNodes.Add(symbolNode);
            }

            return symbolNodes;
        }

        public Int32 NextId()
        {
            // Returns the current value and then advances it: the first call returns 1 and leaves
            // the counter at 2.
            return _nextId++;
        }

        internal void RemoveItem(IecSymbolSetItem item)
        {
            SymbolItems.Remove(item);
        }

        /// <summary>
        /// Returns the removed item, or null when no item has this id.
        /// </summary>
        internal IecSymbolSetItem RemoveItem(int id)
        {
            IecSymbolSetItem item = SymbolItems.FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                RemoveItem(item);
                AllIdentifiers().Remove(item.Name);
            }

            return item;
        }

        internal void AddItem(IecSymbolSetItem item)
        {
            SymbolItems.Add(item);
        }


        internal void InsertItem(IecSymbolSetItem item, Int32 iIndex)
        {
            if (item == null)
            {
                return;
            }

            // An index outside 0..Count-1, including Count itself or a negative value, appends the
            // item at the end instead of failing.
            if (0 <= iIndex && iIndex < SymbolItems.Count)
            {
                SymbolItems.Insert(iIndex, item);
            }
            else
            {
                SymbolItems.Add(item);
            }
        }

        internal IecSymbolSetItem AddItem(PrecompileInfoItem item, IAPEnvironmentFacade apEnvironmentFacade)
        {
            // Passing 0 as the id makes the overload below draw a fresh id from NextId().
            return AddItem(item, item.GetDefaultSymbolName(), 0, apEnvironmentFacade);
        }



        internal IecSymbolSetItem AddItem(PrecompileInfoItem item, String symbolName, Int32 itemId, IAPEnvironmentFacade apEnvironmentFacade)
        {
            IecSymbolSetItem addedItem;

            // A positive id is kept as given, for example when an item is restored. Any value
            // below 1 gets the next counter value.
            if (itemId < 1)
            {
                addedItem = item.CreateItemFrom(this.NextId());
            }
            else
            {
                addedItem = item.CreateItemFrom(itemId);
            }

            // If the precompile item creates nothing, nothing is added and null goes back to the
            // caller.
            if (addedItem != null)
            {
                addedItem.SymbolType = symbolName;

                String stErrorMessage;
                // The checked name comes from the precompile item's name, and symbolName only sets
                // SymbolType. The item is added even when an error message comes back; the message
                // is only shown to the user.
                addedItem.Name = Utilities.CheckIdentifier(item.Name, AllIdentifiers(), out stErrorMessage);
                if (!String.IsNullOrEmpty(stErrorMessage))
                {
                    apEnvironmentFacade.ShowErrorMessage(stErrorMessage, "Information_NameIsNotAValidIdentifier");
                }

                AddItem(addedItem);
            }

            return addedItem;
        }

        internal bool ContainsName(String stNameToCheck)
        {
            return AllIdentifiers().Contains(stNameToCheck);
        }

        internal String CreateUniqueName(String stNameOld, String stNameNew, IAPEnvironmentFacade apEnvironmentFacade)
        {
            // If CheckIdentifier gives no name back, the old name is kept, so the caller always
            // gets a usable name.
            String stEditedNewName = Utilities.CheckIdentifier(stNameNew, AllIdentifiers(), out string stErrorMessage) ?? stNameOld;

            if (!String.IsNullOrEmpty(stErrorMessage))
            {
                apEnvironmentFacade.ShowErrorMessage(stErrorMessage, "Information_NameIsNotAValidIdentifier");
            }

            return stEditedNewName;
        }

        internal bool IsValid(IecDataTypeSet iecDataTypeSet, ILMPreCompileSet appPrecom, out IEnumerable<IMessage> messages)
        {
            return IecSymbolSetValidatorService.IsValid(iecDataTypeSet, SymbolItems, appPrecom, out messages);
        }

        #endregion
    }
}
