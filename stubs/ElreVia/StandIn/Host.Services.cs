// Stand-in for the host: registers the engine, messages, undo, options, online and the other small services.
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.LibManObject;
using IEngine = _3S.ElreVia.Controls.Controls.IEngine;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        // What the host showed in message boxes during this run.
        public MessageService MessageService => SharedService<MessageService>(typeof(IMessageServiceWithKeys));

        internal Engine Engine => SharedService<Engine>(typeof(IEngine9));

        internal OnlineManager OnlineManager => SharedService<OnlineManager>(typeof(IOnlineManager));

        // The instance everybody shares of a registered service.
        internal static T SharedService<T>(System.Type serviceType)
        {
            return (T)ComponentModel.Singleton.GetSharedInstance(serviceType);
        }

        // The shared instances of the plug-in's classes of that type.
        internal static IEnumerable<T> PlugInInstances<T>()
        {
            return ComponentModel.Singleton.FindPlugInTypes(typeof(T)).Select(type => (T)ComponentModel.Singleton.GetSharedInstance(type));
        }

        partial void RegisterServices()
        {
            Register<IEngine9>(() => new Engine());
            Register<IEngine>(() => SharedService<IEngine>(typeof(IEngine9)));
            Register<IMessageServiceWithKeys>(() => new MessageService());
            Register<IMessageStorage2>(() => new MessageStorage());
            Register<IMessageStorage>(() => SharedService<IMessageStorage>(typeof(IMessageStorage2)));
            Register<IMessageCategory>(() => new BuildMessageCategory());
            Register<IUndoManager>(() => new UndoManager());
            Register<IOptionStorage>(() => new OptionStorage());
            Register<IOnlineManager>(() => new OnlineManager());
            Register<IRequiredPlaceholderLibrary>(() => new RequiredPlaceholderLibrary());
            Register<IRequiredInterfaceLibrary>(() => new RequiredInterfaceLibrary());
            Register<_3S.ElreVia.BrowserCommands.IBrowserCommandHelper3>(() => new BrowserCommandHelper());
            ComponentModel.Singleton.FrameFormProxy = new FrameFormProxy();
            RegisterOpcUaServices();
            RegisterRefactoringServices();
            RegisterBuildServices();
        }

        // A library the plug-in's generated code needs, as the library manager records it.
        private class RequiredPlaceholderLibrary : IRequiredPlaceholderLibrary
        {
            public string Placeholder { get; set; }

            public string DefaultResolution { get; set; }
        }

        private class RequiredInterfaceLibrary : IRequiredInterfaceLibrary
        {
            public string DisplayName { get; set; }
        }
    }
}
