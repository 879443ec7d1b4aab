// Stand-in for the host API namespace `_3S.ElreVia.Core.Online`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.Online
{
    public interface IOnlineManager
    {
        event EventHandler<OnlineEventArgs> AfterApplicationLogin;

        event EventHandler<OnlineEventArgs> AfterApplicationLogout;

        IOnlineApplication GetApplication(Guid applicationGuid);
    }

    public interface IOnlineApplication
    {
        bool IsLoggedIn { get; }
    }

    public class OnlineEventArgs : EventArgs
    {
        public OnlineEventArgs(Guid guidObject)
        {
            GuidObject = guidObject;
        }

        // The application the event is about.
        public Guid GuidObject { get; }
    }
}
