// Stand-in for the host API namespace `_3S.ElreVia.Core.Messages`, declared from the plug-in's calls.
using System;
using System.Drawing;

namespace _3S.ElreVia.Core.Messages
{
    public interface IMessage
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        long Position { get; }

        short PositionOffset { get; }

        short Length { get; }

        string Text { get; }

        Severity Severity { get; }
    }

    public interface IMessage4 : IMessage
    {
        Icon Icon { get; }

        uint? Number { get; }

        string Prefix { get; }

        MessageDetailsHandler DetailsHandler { get; }

        object DetailsHandlerData { get; }

        Color FontColor { get; }
    }

    public interface IMessageCategory
    {
        string Text { get; }

        Icon Icon { get; }
    }

    public interface IMessageServiceWithKeys
    {
        void Error(string stMessage, string stMessageKey, params object[] args);
    }

    public interface IMessageStorage
    {
        void AddMessage(IMessageCategory category, IMessage message);
    }

    public interface IMessageStorage2 : IMessageStorage
    {
        IMessage[] GetMessages(IMessageCategory category);

        void ClearMessages(IMessageCategory category);

        void RemoveMessages(IMessageCategory category, Func<IMessage, bool> predicate);
    }

    // Called when the user asks for the details of a message.
    public delegate void MessageDetailsHandler(IMessage message, object detailsHandlerData);

    // Smaller values are more important; the plug-in relies on that order and on 0 being unused.
    [Flags]
    public enum Severity : uint
    {
        FatalError = 1,
        Error = 2,
        Warning = 4,
        Information = 8,
    }
}
