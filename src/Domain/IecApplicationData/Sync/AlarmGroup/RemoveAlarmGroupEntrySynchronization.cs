/*
 * Represents one synchronization finding for an alarm group set node. It is an error whose message
 * id and text come from an existing message, and its repair is an undoable action that removes the
 * node's entries from the alarm group set. The static factory copies the message id and the
 * unprefixed text, so the finding can rebuild a message later for any position.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.AlarmGroup
{
    internal class RemoveAlarmGroupEntrySynchronization : ISynchronization
    {
        /// <summary>
        /// The node handed to the removal action, stored as given with no null check.
        /// </summary>
        private readonly AlarmGroupSetTreeTableNode _alarmGroupSetTreeTableNode;
        private readonly EMessageId _eMessageId;
        private readonly string _errMessage;

        private RemoveAlarmGroupEntrySynchronization()
        {
        }

        private RemoveAlarmGroupEntrySynchronization(RemoveAlarmGroupEntrySynchronization removeAlarmGroupEntrySynchronization)
            : this()
        {
        }

        private RemoveAlarmGroupEntrySynchronization(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode, EMessageId eMessageId, string errMessage)
        {
            _alarmGroupSetTreeTableNode = alarmGroupSetTreeTableNode;
            _eMessageId = eMessageId;
            _errMessage = errMessage;
        }

        #region ISynchronization

        /// <summary>
        /// Fixed at Error, and CreateMessage passes this same value into the message.
        /// </summary>
        public Severity Severity
        {
            get { return Severity.Error; }
        }

        /// <summary>
        /// Column 0 is the only column reported as affected.
        /// </summary>
        public IEnumerable<int> AffectedColumns
        {
            get
            {
                return new[]
                {
                    0
                };
            }
        }

        public bool CanCreateAction
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The performer is cast with as, so one that does not implement
        /// IAlarmGroupUndoRedoPerformer reaches the action as null.
        /// </summary>
        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            return new RemoveEntriesFromAlarmGroupSetAction(_alarmGroupSetTreeTableNode, undoRedoPerformer as IAlarmGroupUndoRedoPerformer);
        }

        /// <summary>
        /// Rebuilds the message from the stored id and text, adding only the given position and the
        /// fixed Error severity.
        /// </summary>
        public IMessage CreateMessage(long lPosition)
        {
            return new IecSymbolPublishingMessage(_eMessageId,
                _errMessage,
                lPosition, Severity);
        }
        #endregion

        /// <summary>
        /// Takes the id, and the text without its message id prefix, from message. Both are read
        /// immediately, so message must not be null.
        /// </summary>
        internal static RemoveAlarmGroupEntrySynchronization CreateRemoveAlarmGroupEntrySynchronization(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode,
            IecSymbolPublishingMessage message)
        {
            return new RemoveAlarmGroupEntrySynchronization(alarmGroupSetTreeTableNode, message.MessageId, message.PlainMessageWithoutMessageIdPrefix);
        }
    }
}
