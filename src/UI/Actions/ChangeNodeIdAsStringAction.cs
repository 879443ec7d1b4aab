/*
 * Undoable toggle of the node-id-as-string option, either for one object given by its guid or,
 * through the shorter constructor, with Guid.Empty. Redo sends the new option and Undo sends its
 * negation.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    sealed class ChangeNodeIdAsStringAction : AbstractAction, IUndoableAction
    {
        private readonly Guid _gdObject;
        private readonly bool _bNewOption;

        private readonly IIecSymbolPublishingUndoRedoPerformer _symbolPublishingUndoRedoPerformer;

        /// <summary>
        /// Delegates with Guid.Empty as the object id.
        /// </summary>
        internal ChangeNodeIdAsStringAction(bool bNewOption, IIecSymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
            : this(Guid.Empty, bNewOption, symbolPublishingUndoRedoPerformer)
        {
        }

        internal ChangeNodeIdAsStringAction(Guid gdObject, bool bNewOption, IIecSymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
        {
            _gdObject = gdObject;
            _bNewOption = bNewOption;
            _symbolPublishingUndoRedoPerformer = symbolPublishingUndoRedoPerformer;
        }

        public string Description
        {
            // The description is fixed text that names neither the object nor the value.
            get { return Strings.ChangeNodeIdAsStringAction_Description; }
        }

        public object Redo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeNodeIdAsString(_gdObject, _bNewOption);
            return this;
        }

        public object Undo()
        {
            // The old value is not stored, so Undo sends the negation. For example, built with
            // true, Redo sends true and Undo sends false, whatever the option was before.
            _symbolPublishingUndoRedoPerformer.ChangeNodeIdAsString(_gdObject, !_bNewOption);
            return this;
        }
    }
}
