/*
 * An undoable action that switches a data-type entry's symbol type between an old and a new
 * string. Undo and Redo each send the change to the undo/redo performer by entry id, then write
 * the same string into the entry of the held node so the tree shows it at once. IsAffectedNode
 * picks out nodes whose entry has the stored id, and the action reports column 0 as affected. Both
 * Undo and Redo return the action itself.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class ChangeDataTypeEntrySymbolTypeAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private readonly string _strOldSymbolType;
        private readonly string _strNewSymbolType;
        private readonly int _id;
        private readonly IecDataTypeNode _nodeToBeChanged;

        /// <summary>
        /// The factory hands back the interface type. The parameter order (old, then new) is the
        /// same as the constructor's.
        /// </summary>
        internal static IUndoableAction CreateAction(int id, string oldSymbolType, string newSymbolType, IecDataTypeSetNode nodeToBeChanged,
                                                     IecDataTypeSetTreeTableModel dataTypeSetModel, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
        {
            return new ChangeDataTypeEntrySymbolTypeAction(id, oldSymbolType, newSymbolType, nodeToBeChanged, dataTypeSetModel, dataTypeUndoRedoPerformer);
        }

        private ChangeDataTypeEntrySymbolTypeAction(int id, string oldSymbolType, string newSymbolType, IecDataTypeSetNode nodeToBeChanged, IecDataTypeSetTreeTableModel dataTypeSetModel, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer) : base(dataTypeSetModel, dataTypeUndoRedoPerformer)
        {
            _id = id;
            _strOldSymbolType = oldSymbolType;
            _strNewSymbolType = newSymbolType;
            _nodeToBeChanged = nodeToBeChanged;
        }

        #region IUndoableAction Members

        public string Description
        {
            get
            {
                // The format arguments are, in order, the entry id, the old symbol type and the
                // new one.
                return string.Format(Strings.ChangeDataTypeEntrySymbolTypeAction_Description, _id, _strOldSymbolType, _strNewSymbolType);
            }
        }

        public object Undo()
        {
            // The performer changes the model first, and the write to the node then mirrors it.
            _dataTypeUndoRedoPerformer.ChangeDataTypeEntrySymbolType(_id, _strOldSymbolType);

            //write back to node directly for performance reasons (avoid reloading from model)
            _nodeToBeChanged.DataTypeEntry.SymbolType = _strOldSymbolType;

            return this;
        }

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.ChangeDataTypeEntrySymbolType(_id, _strNewSymbolType);

            //write back to node directly for performance reasons (avoid reloading from model)
            _nodeToBeChanged.DataTypeEntry.SymbolType = _strNewSymbolType;

            return this;
        }

        #endregion //IUndoableAction Members

        #region Base Overrides

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            return node.DataTypeEntry.Id == _id;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }

        #endregion //Base Overrides
    }
}
