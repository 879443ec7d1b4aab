// Stand-in for the host: the online manager. There is no PLC: login and logout only change the state and raise the events.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Online;

namespace _3S.ElreVia.StandIn
{
    internal class OnlineManager : IOnlineManager
    {
        private readonly Dictionary<Guid, OnlineApplication> _applications = new Dictionary<Guid, OnlineApplication>();

        public event EventHandler<OnlineEventArgs> AfterApplicationLogin;

        public event EventHandler<OnlineEventArgs> AfterApplicationLogout;

        public IOnlineApplication GetApplication(Guid applicationGuid)
        {
            if (!_applications.TryGetValue(applicationGuid, out OnlineApplication application))
            {
                application = new OnlineApplication();
                _applications[applicationGuid] = application;
            }
            return application;
        }

        public void Login(Guid applicationGuid)
        {
            ((OnlineApplication)GetApplication(applicationGuid)).IsLoggedIn = true;
            AfterApplicationLogin?.Invoke(this, new OnlineEventArgs(applicationGuid));
        }

        public void Logout(Guid applicationGuid)
        {
            ((OnlineApplication)GetApplication(applicationGuid)).IsLoggedIn = false;
            AfterApplicationLogout?.Invoke(this, new OnlineEventArgs(applicationGuid));
        }

        private class OnlineApplication : IOnlineApplication
        {
            public bool IsLoggedIn { get; set; }
        }
    }
}
