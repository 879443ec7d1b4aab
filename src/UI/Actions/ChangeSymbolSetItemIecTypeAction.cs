/*
 * Undoable change of the IEC type of one symbol-set item, identified by id. Redo sends the new
 * IecTypeInfo and Undo the old one to the performer, and the item's row is reported as affected in
 * column 2.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeSymbolSetItemIecTypeAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        private readonly IecTypeInfo _oldType;
        private readonly IecTypeInfo _newType;
        private readonly int _iId;

        /// <summary>
        /// Passes a null model to the base, so only the performer is used; the old type is supplied
        /// by the caller.
        /// </summary>
        internal ChangeSymbolSetItemIecTypeAction(int iId, IecTypeInfo oldType, IecTypeInfo newType, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
            : base(null, symbolPublishingUndoRedoPerformer)
        {
            _iId = iId;
            _newType = newType;
            _oldType = oldType;
        }

        public string Description
        {
            // UserReadableName is read from both types, so both must be non-null whenever the
            // description is requested.
            get { return string.Format(Strings.ChangeSymbolSetItemIecTypeAction_Description, _iId, _oldType.UserReadableName, _newType.UserReadableName); }
        }

        public object Redo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeTypeOfSymbolSetItem(_iId, _newType);
            return this;
        }

        public object Undo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeTypeOfSymbolSetItem(_iId, _oldType);
            return this;
        }

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            // Compares against the item shown in the node, and the row index is not used.
            return node.SymbolSetItem.Id == _iId;
        }

        internal override int AffectedColumn
        {
            // The type change is shown in column 2 of the symbol-set table.
            get { return 2; }
        }
    }
}
