/*
 * Undoable toggle of whether access rights are taken from user management, optionally tied to a
 * specific object by Guid.
 */
using System;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeUseUserMgmtForAccessRightsAction : AbstractAction, IUndoableAction
    {
        /// <summary>
        /// Without an object, Guid.Empty is passed on to the performer.
        /// </summary>
        internal ChangeUseUserMgmtForAccessRightsAction(bool bNewOption, IIecSymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer) :
           this(Guid.Empty, bNewOption, symbolPublishingUndoRedoPerformer)
        {
        }

        internal ChangeUseUserMgmtForAccessRightsAction(Guid gdObject, bool bNewOption, IIecSymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
        {
            _gdObject = gdObject;
            _bNewOption = bNewOption;
            _symbolPublishingUndoRedoPerformer = symbolPublishingUndoRedoPerformer;
        }

        public string Description => Strings.ChangeUseUserMgmtForAccessRightsAction_Description;

        public object Undo()
        {
            // Undo sends the negation of the new option instead of a stored old value, so it
            // restores the earlier state only if the option actually flipped. For example, a new
            // option of true makes Undo send false.
            _symbolPublishingUndoRedoPerformer.ChangeUseUserMgmtForAccessRights(_gdObject, !_bNewOption);
            return this;
        }

        public object Redo()
        {
            _symbolPublishingUndoRedoPerformer.ChangeUseUserMgmtForAccessRights(_gdObject, _bNewOption);
            return this;
        }

        private readonly Guid _gdObject;
        private readonly bool _bNewOption;
        private readonly IIecSymbolPublishingUndoRedoPerformer _symbolPublishingUndoRedoPerformer;
    }
}
