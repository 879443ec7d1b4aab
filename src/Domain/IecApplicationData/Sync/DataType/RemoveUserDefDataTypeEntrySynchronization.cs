/*
 * Reports an error about a user-defined data type entry, using a message id and text fixed at
 * construction. It offers no undoable action: CanCreateAction is false and CreateAction returns
 * null, so the finding only produces a message.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    [System.Diagnostics.DebuggerDisplay("Remove UserDefDataTypeEntry with id {_entry.Id}")]
    internal class RemoveUserDefDataTypeEntrySynchronization : IDataTypeSetSynchronization
    {
        private readonly UserDefDataTypeEntry _entry;
        private readonly EMessageId _eMessageId;
        private readonly string _stErrMessage;

        internal RemoveUserDefDataTypeEntrySynchronization(UserDefDataTypeEntry userDefDataTypeEntry, EMessageId eMessageId, string stErrMessage)
        {
            _entry = userDefDataTypeEntry;
            _eMessageId = eMessageId;
            _stErrMessage = stErrMessage;
        }

        public IEnumerable<int> AffectedColumns
        {
            // Column 2 is the only affected column.
            get { return new int[] { 2 }; }
        }

        public Severity Severity
        {
            get { return Severity.Error; }
        }

        public bool CanCreateAction
        {
            get { return false; }
        }

        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            return null;
        }

        /// <summary>
        /// Passes the stored id and text through unchanged, adding only the position and the fixed
        /// Error severity.
        /// </summary>
        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(_eMessageId, _stErrMessage, lPosition, Severity);
        }
    }
}
