/*
 * A finding that can only be reported: it carries a message id, text, severity and one affected
 * column, offers no action, and becomes a publishing message at whatever position the caller
 * passes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync
{
    [DebuggerDisplay("Displays: {_stMessage} for EMessageId: {_eMessageId}")]
    class OnlyHintProvidingSynchronization: ISynchronization
    {
        private readonly EMessageId _eMessageId;
        private readonly string _stMessage;
        private readonly int _iAffectedColumn;

        internal OnlyHintProvidingSynchronization(EMessageId eMessageId, string stMessage, Severity eSeverity, int iAffectedColumn)
        {
            _eMessageId = eMessageId;
            _stMessage = stMessage;
            Severity = eSeverity;
            _iAffectedColumn = iAffectedColumn;
        }

        /// <summary>
        /// Each read builds a new one-element array holding the column given to the constructor.
        /// </summary>
        public IEnumerable<int> AffectedColumns => new[]
        {
            _iAffectedColumn
        };

        public Severity Severity { get; private set; }

        /// <summary>
        /// A false CanCreateAction pairs with CreateAction returning null, since a hint has no
        /// undoable action.
        /// </summary>
        public bool CanCreateAction => false;

        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            return null;
        }

        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(_eMessageId, _stMessage, lPosition, Severity);
        }
    }
}
