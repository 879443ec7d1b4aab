/*
 * Proposes removing a symbol set item, using a message id and text supplied by the caller. Its
 * action removes the item at the stored index through a one-element removal list, and its message
 * is always an error.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet
{
    [DebuggerDisplay("Remove IecSymbolSetItem with id {_item.Id}")]
    class RemoveSymbolSetItemSynchronization: ISymbolSetItemSynchronization
    {
        private readonly IecSymbolSetItem _item;
        /// <summary>
        /// Passed unchanged to RemoveNodeInfo; the changed-type path in
        /// SymbolSetSynchronizingService supplies -1 here.
        /// </summary>
        private readonly int _iIndex;

        private readonly EMessageId _eMessageId;
        private readonly string _stErrMessage;
        private readonly int _iAffectedColumn;

        internal RemoveSymbolSetItemSynchronization(IecSymbolSetItem item, int iIndex, EMessageId eMessageId, string stErrMessage)
        {
            _item = item;
            _iIndex = iIndex;
            _eMessageId = eMessageId;
            _stErrMessage = stErrMessage;
            // The column follows the message id: ErrPublishedSymbolWithInvalidChangedIecType marks
            // column 2, the column ChangedTypeSynchronization also reports on, and every other id
            // marks column 1.
            _iAffectedColumn = EMessageId.ErrPublishedSymbolWithInvalidChangedIecType == eMessageId ? 2 : 1;
        }

        public IEnumerable<int> AffectedColumns => new[]
        {
            _iAffectedColumn
        };

        public Severity Severity => Severity.Error;

        public bool CanCreateAction => true;

        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            return new RemoveItemsFromSymbolSetAction(new List<RemoveNodeInfo>()
            {
                new RemoveNodeInfo(_item, _iIndex)
            }, undoRedoPerformer as ISymbolPublishingUndoRedoPerformer);
        }

        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(_eMessageId, _stErrMessage, lPosition, Severity);
        }
    }
}
