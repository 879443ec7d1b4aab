/*
 * Base for the symbol-set undo actions. It keeps the symbol-set tree-table model and the undo/redo
 * performer, and each subclass names the node and column its change affects.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractSymbolSetItemAction : AbstractAction
    {
        protected IecSymbolSetTreeTableModel _symbolSetModel;

        protected ISymbolPublishingUndoRedoPerformer _symbolPublishingUndoRedoPerformer;

        protected AbstractSymbolSetItemAction(IecSymbolSetTreeTableModel symbolSetModel, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
        {
            _symbolSetModel = symbolSetModel;
            _symbolPublishingUndoRedoPerformer = symbolPublishingUndoRedoPerformer;
        }

        /// <summary>
        /// The node and its row index let a subclass tell whether that row shows its change.
        /// </summary>
        internal abstract bool IsAffectedNode(IecSymbolSetNode node, int iIndex);

        internal abstract int AffectedColumn { get; }
    }
}
