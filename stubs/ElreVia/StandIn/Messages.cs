// Stand-in for the host: the message view (message storage per category), the message dialogs and the build message category.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.StandIn
{
    internal class MessageStorage : IMessageStorage2
    {
        private readonly Dictionary<IMessageCategory, List<IMessage>> _messages = new Dictionary<IMessageCategory, List<IMessage>>();

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            MessagesOf(category).Add(message);
            Host.Current.Out.WriteLine("[" + category.Text + "] " + message.Severity + ": " + message.Text + Where(message));
        }

        public IMessage[] GetMessages(IMessageCategory category)
        {
            return MessagesOf(category).ToArray();
        }

        public void ClearMessages(IMessageCategory category)
        {
            MessagesOf(category).Clear();
        }

        public void RemoveMessages(IMessageCategory category, Func<IMessage, bool> predicate)
        {
            MessagesOf(category).RemoveAll(message => predicate(message));
        }

        private List<IMessage> MessagesOf(IMessageCategory category)
        {
            if (!_messages.TryGetValue(category, out List<IMessage> messages))
            {
                messages = new List<IMessage>();
                _messages[category] = messages;
            }
            return messages;
        }

        // " (object name / position text)" for a message about an object; the position text as the object describes it.
        private static string Where(IMessage message)
        {
            var objectManager = Host.Current.Objects;
            if (message.ObjectGuid == Guid.Empty || !objectManager.ExistsObject(message.ProjectHandle, message.ObjectGuid))
            {
                return string.Empty;
            }
            IMetaObject metaObject = objectManager.GetObjectToRead(message.ProjectHandle, message.ObjectGuid);
            string stPosition = metaObject.Object?.GetPositionText(message.Position);
            return " (" + metaObject.Name + (string.IsNullOrEmpty(stPosition) ? string.Empty : " / " + stPosition) + ")";
        }
    }

    // What the host shows in message boxes: printed and kept, there is nobody to click them away.
    public class MessageService : IMessageServiceWithKeys
    {
        public List<string> Shown { get; } = new List<string>();

        public void Error(string stMessage, string stMessageKey, params object[] args)
        {
            Show("Error", args != null && args.Length > 0 ? string.Format(stMessage, args) : stMessage);
        }

        internal void Show(string stKind, string stText)
        {
            string stShown = stKind + ": " + stText;
            Shown.Add(stShown);
            Host.Current.Out.WriteLine(stShown);
        }
    }

    // The build's message category: every instance is the same category.
    internal class BuildMessageCategory : IMessageCategory
    {
        public string Text => "Build";

        public Icon Icon => null;

        public override bool Equals(object obj)
        {
            return obj is BuildMessageCategory;
        }

        public override int GetHashCode()
        {
            return typeof(BuildMessageCategory).GetHashCode();
        }
    }
}
