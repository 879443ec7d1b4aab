/*
 * Base for the data-type undo actions. It holds the data-type tree-table model and, when the
 * second constructor is used, the undo/redo performer that subclasses call.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractDataTypeEntryAction : AbstractAction
    {
        protected IecDataTypeSetTreeTableModel _dataTypeSetModel;

        protected IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;

        /// <summary>
        /// This constructor leaves the performer field null.
        /// </summary>
        protected AbstractDataTypeEntryAction(IecDataTypeSetTreeTableModel dataTypeSetModel)
        {
            _dataTypeSetModel = dataTypeSetModel;
        }

        protected AbstractDataTypeEntryAction(IecDataTypeSetTreeTableModel dataTypeSetModel, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
        {
            _dataTypeSetModel = dataTypeSetModel;
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
        }

        /// <summary>
        /// A subclass decides from the node and the row index whether its change shows in that row,
        /// and AffectedColumn names the column.
        /// </summary>
        internal abstract bool IsAffectedNode(IecDataTypeNode node, int iIndex);

        internal abstract int AffectedColumn { get; }
    }
}
