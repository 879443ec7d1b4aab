/*
 * An undoable rename of a symbol-set item. Undo and Redo each send the old or new name to the
 * performer by item id, then write the same name into the held node's item so the tree shows it
 * without reloading. IsAffectedNode matches nodes by item id, and the action reports column 0 as
 * affected. Both methods return the action itself.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class RenameSymbolSetItemAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private readonly string _strOldName;
        private readonly string _strNewName;
        private readonly int _id;
        private readonly IecSymbolSetNode _nodeToBeRenamed;

        internal static IUndoableAction CreateAction(int id, string oldName, string newName, IecSymbolSetNode nodeToBeRenamed,
                                                     IecSymbolSetTreeTableModel symbolSetModel, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
        {
            // The private constructor takes the new name before the old one, so the arguments are
            // passed here in that order.
            return new RenameSymbolSetItemAction(id, newName, oldName, nodeToBeRenamed, symbolSetModel, symbolPublishingUndoRedoPerformer);
        }

        private RenameSymbolSetItemAction(int id, string newName, string oldName, IecSymbolSetNode nodeToBeRenamed,
                                        IecSymbolSetTreeTableModel symbolSetModel, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
            : base(symbolSetModel, symbolPublishingUndoRedoPerformer)
        {
            _id = id;
            _strOldName = oldName;
            _strNewName = newName;
            _nodeToBeRenamed = nodeToBeRenamed;
        }

        #region IUndoActions Members

        public string Description
        {
            get
            {
                // The format arguments are, in order, the item id, the old name and the new name.
                return string.Format(Strings.RenameSymbolSetItemAction_Description, _id, _strOldName, _strNewName);
            }
        }

        public object Undo()
        {
            // The performer changes the model first, and the write to the node then mirrors it.
            _symbolPublishingUndoRedoPerformer.ChangeNameOfSymbolSetItem(_id, _strOldName);

            // Write back to node directly for performance reasons (avoid reloading from model).
            _nodeToBeRenamed.SymbolSetItem.Name = _strOldName;

            return this;
        }

        public object Redo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeNameOfSymbolSetItem(_id, _strNewName);

            // Write back to node directly for performance reasons (avoid reloading from model).
            _nodeToBeRenamed.SymbolSetItem.Name = _strNewName;

            return this;
        }

        #endregion //IUndoActions Members

        #region Base Overrides

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            // Only the node whose item has the stored id counts as affected.
            return node.SymbolSetItem.Id == _id;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }

        #endregion //Base Overrides
    }
}
