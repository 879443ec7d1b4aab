using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.StandIn;
using _3S.ElreVia.Core.Views;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IecSymbolPublishing.Tests
{
    // Starts the stand-in host on the sample project the way the example does; what it prints is kept in Out.
    internal static class TestHost
    {
        public const string CommunicationManager = "Device/Application/Communication";

        public static readonly Guid OpcUaServerFactory = TypeGuidOf(typeof(OpcUaCommunicationObjectFactory));
        public static readonly Guid SymbolSetFactory = TypeGuidOf(typeof(IecSymbolPublishingObjectFactory));
        public static readonly Guid PubSubFactory = TypeGuidOf(typeof(PubSubCommunicationObjectFactory));

        public static Host Start(bool bDebug = false, params string[] moreSwitches)
        {
            string stDirectory = Path.GetDirectoryName(typeof(TestHost).Assembly.Location);
            Host host = Host.Start(Path.Combine(stDirectory, "sample.project.json"), (bDebug ? new[] { "debug" } : new string[0]).Concat(moreSwitches),
                Path.Combine(stDirectory, "ELREVIA.IecSymbolPublishing.dll"));
            host.Out = new StringWriter();
            // An editor keeps its host's precompile set in the plug-in's static sync service: each test host starts
            // without it, as a new process would.
            ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSetSynchronizingService.Instance.ApplicationPrecompileSet = null;
            return host;
        }

        // A host whose communication manager has an OPC UA server; its path.
        public static Host StartWithOpcUaServer(out string stServerPath)
        {
            Host host = Start();
            host.AddObject(CommunicationManager, OpcUaServerFactory, null);
            stServerPath = host.FindChildPath(CommunicationManager, OpcUaServerFactory);
            return host;
        }

        // A host with an OPC UA server whose first symbol set publishes the variables (through the plug-in's scripting entry); the set's path.
        public static Host StartWithSymbols(out string stSetPath, params string[] variables)
        {
            Host host = StartWithOpcUaServer(out string stServerPath);
            stSetPath = stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName;
            foreach (string stVariable in variables)
            {
                host.RunScript(new[] { "add-symbol", stSetPath, stVariable });
            }
            return host;
        }

        public static IecSymbolPublishingObject SymbolSet(Host host, string stSetPath)
        {
            return (IecSymbolPublishingObject)APEnvironment.ObjectMgr.GetObjectToRead(Host.ProjectHandle, host.GuidAtPath(stSetPath)).Object;
        }

        // Changes the symbol set and stores it.
        public static void Modify(Host host, string stSetPath, Action<IecSymbolPublishingObject> change)
        {
            IMetaObject set = APEnvironment.ObjectMgr.GetObjectToModify(Host.ProjectHandle, host.GuidAtPath(stSetPath));
            change((IecSymbolPublishingObject)set.Object);
            APEnvironment.ObjectMgr.SetObject(set, true, null);
        }

        // A host with an OPC UA server whose first symbol set's editor the frame has opened in a window.
        public static IEditorView OpenFirstSymbolSetEditor(out Host host)
        {
            host = StartWithOpcUaServer(out string stServerPath);
            return host.OpenEditor(stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName);
        }

        private static Guid TypeGuidOf(Type type)
        {
            return type.GetCustomAttribute<TypeGuidAttribute>().Guid;
        }
    }
}
