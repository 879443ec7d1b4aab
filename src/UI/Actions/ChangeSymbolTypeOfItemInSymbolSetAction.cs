/*
 * Records a symbol type change on one symbol set item so it can be undone and redone. The static
 * CreateAction is the only way to build it, because the constructor is private. Undo and Redo each
 * send the chosen type through the performer and then also set it on the captured node's item, so
 * the node shown in the tree matches the stored value.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeSymbolTypeOfItemInSymbolSetAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        internal static IUndoableAction CreateAction(int id, string oldSymbolType, string newSymbolType,
            IecSymbolSetNode affectedNode, IecSymbolSetTreeTableModel symbolSetModel,
            ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
        {
            return new ChangeSymbolTypeOfItemInSymbolSetAction(id, oldSymbolType, newSymbolType, affectedNode, symbolSetModel, symbolPublishingUndoRedoPerformer);
        }

        private ChangeSymbolTypeOfItemInSymbolSetAction(int id, string oldSymbolType, string newSymbolType, IecSymbolSetNode affectedNode,
            IecSymbolSetTreeTableModel symbolSetModel, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer) : base(symbolSetModel,
            symbolPublishingUndoRedoPerformer)
        {
            _id = id;
            _strOldSymbolType = oldSymbolType;
            _strNewSymbolType = newSymbolType;
            _affectedNode = affectedNode;
        }

        public string Description => string.Format(Strings.ChangeSymbolTypeOfItemInSymbolSetAction_Description, _id, _strOldSymbolType, _strNewSymbolType);

        public object Undo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeSymbolTypeOfItemInSymbolSet(_id, _strOldSymbolType);
            // The node's item is updated directly as well as through the performer. Both the old
            // and the new type are fixed at creation, so repeated Undo/Redo cycles always write
            // the same two strings.
            _affectedNode.SymbolSetItem.SymbolType = _strOldSymbolType;
            return this;
        }

        public object Redo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeSymbolTypeOfItemInSymbolSet(_id, _strNewSymbolType);
            _affectedNode.SymbolSetItem.SymbolType = _strNewSymbolType;
            return this;
        }

        /// <summary>
        /// Nodes are matched by item id, not by node reference.
        /// </summary>
        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex) => node.SymbolSetItem.Id == _id;

        internal override int AffectedColumn => 3;

        private readonly string _strOldSymbolType;
        private readonly string _strNewSymbolType;
        private readonly int _id;
        private readonly IecSymbolSetNode _affectedNode;
    }
}
