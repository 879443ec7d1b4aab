/*
 * Removes symbol-set items as one undoable step. Each item is kept as a RemoveNodeInfo holding the
 * item and its row index. Redo skips entries with no item, removes each remaining item through the
 * performer by id and stores only what the performer returns. Undo adds each stored item back at
 * its index. Both pass a flag that is true for the item that matches the last stored one.
 * IsAffectedNode matches nodes by item id and reports column 0.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class RemoveItemsFromSymbolSetAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private IEnumerable<RemoveNodeInfo> _symbolSetItems;

        internal RemoveItemsFromSymbolSetAction(IEnumerable<RemoveNodeInfo> items, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer) : base(null, symbolPublishingUndoRedoPerformer)
        {
            _symbolSetItems = items;
        }

        #region IUndoActions Members

        public string Description
        {
            get
            {
                return Strings.RemoveItemFromSymbolSetAction_Description;
            }
        }

        public object Undo()
        {
            foreach (RemoveNodeInfo item in _symbolSetItems)
            {
                // The flag compares item objects by ==, against the list's last entry taken again
                // on each pass.
                bool bIsLastRow = (item.SymbolSetItem == _symbolSetItems.Last().SymbolSetItem);
                _symbolPublishingUndoRedoPerformer.AddItemToSymbolSet(bIsLastRow, item.Index, item.SymbolSetItem);
            }

            return this;
        }

        public object Redo()
        {
            List<RemoveNodeInfo> lstNewSymbolSetItems = new List<RemoveNodeInfo>();

            foreach (RemoveNodeInfo selectedItem in _symbolSetItems)
            {
                // Entries with no item are not sent to the performer and do not appear in the
                // rebuilt list.
                if (selectedItem.SymbolSetItem != null)
                {
                    bool bIsLastRow = (selectedItem.SymbolSetItem == _symbolSetItems.Last().SymbolSetItem);
                    var enumedSymbol = _symbolPublishingUndoRedoPerformer.RemoveItemFromSymbolSet(bIsLastRow, selectedItem.SymbolSetItem.Id);
                    // The stored list is rebuilt from the items the performer returns, so undo
                    // re-adds exactly what was removed; an item another action already removed is
                    // not stored.
                    if (enumedSymbol != null)
                        lstNewSymbolSetItems.Add(new RemoveNodeInfo(enumedSymbol, selectedItem.Index));
                }
            }

            _symbolSetItems = lstNewSymbolSetItems;

            return this;
        }

        #endregion //IUndoActions Members

        #region Base Overrides

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            // After a Redo every stored entry has an item, because entries without one are
            // dropped.
            return _symbolSetItems.Any(x => x.SymbolSetItem.Id == node.SymbolSetItem.Id);
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }

        #endregion //Base Overrides
    }
}
