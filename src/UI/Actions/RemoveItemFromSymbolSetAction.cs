/*
 * Undoable action that removes an item from the symbol set. Redo removes the item by id through
 * the symbol publishing performer and keeps the returned item. Undo adds that item back at the
 * index given at construction. No tree model is passed to the base class.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class RemoveItemFromSymbolSetAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private IecSymbolSetItem _symbolSetItem;
        /// <summary>
        /// The position where Undo reinserts the item.
        /// </summary>
        private readonly int _iIndex;

        internal RemoveItemFromSymbolSetAction(IecSymbolSetItem item, int iIndex, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
            :base(null, symbolPublishingUndoRedoPerformer)
        {
            _symbolSetItem = item;
            _iIndex = iIndex;
        }

        public string Description
        {
            get
            {
                return string.Format(Strings.RemoveItemFromSymbolSetAction_Description,
                    _symbolSetItem.Name, _symbolSetItem.Id);
            }
        }

        public object Undo()
        {
            _symbolPublishingUndoRedoPerformer.AddItemToSymbolSet(true, _iIndex, _symbolSetItem);
            return this;
        }

        public object Redo()
        {
            // Undo later reinserts the returned object, and Description and IsAffectedNode read
            // its id and name.
            _symbolSetItem = _symbolPublishingUndoRedoPerformer.RemoveItemFromSymbolSet(true, _symbolSetItem.Id);
            return this;
        }

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            // Affected nodes are matched by the item's id, and the index argument is ignored.
            return _symbolSetItem.Id == node.SymbolSetItem.Id;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }
    }
}
