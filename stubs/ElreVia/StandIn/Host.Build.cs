// Stand-in for the host: Build (the action and the host's batch command "project generatecodeactiveapp") and the target settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.TargetSettings;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        // The host's own batch commands; Engine.FindBatchCommand finds them with the plug-in's.
        internal static IEnumerable<ICommand> BatchCommands { get; } = new ICommand[] { new GenerateCodeCommand() };

        static partial void AddBuildActions(Dictionary<string, HostAction> actions)
        {
            actions["build"] = new HostAction("build", 0, (host, arguments) => host.Build());
        }

        // Builds the active application; true when it succeeded.
        public bool Build()
        {
            return Build(Engine.PrimaryProject.ActiveApplication);
        }

        public bool Build(Guid applicationGuid)
        {
            return ((CompileService)LMServiceProvider.CompileService).Build(applicationGuid);
        }

        private void RegisterBuildServices()
        {
            var targetSettings = new TargetSettingsManager();
            Register<ITargetSettingsManager>(() => targetSettings);
            Register<ITargetSettingsProvider>(() => targetSettings);
        }

        // "project generatecodeactiveapp [--applicationGuid=GUID]": builds that application, else the active one.
        private class GenerateCodeCommand : ICommand
        {
            private const string ApplicationArgument = "--applicationGuid=";

            public Guid Category => Guid.Empty;

            public string Name => "Generate code";

            public string Description => "Generates the code of the active application";

            public string ToolTipText => Description;

            public Icon SmallIcon => null;

            public Icon LargeIcon => null;

            public string[] BatchCommand => new[] { "project", "generatecodeactiveapp" };

            public string[] CreateBatchArguments()
            {
                return new string[0];
            }

            public void ExecuteBatch(params string[] arguments)
            {
                string stGuid = arguments?.FirstOrDefault(argument => argument.StartsWith(ApplicationArgument, StringComparison.OrdinalIgnoreCase))?.Substring(ApplicationArgument.Length);
                Current.Build(stGuid == null ? Current.Engine.PrimaryProject.ActiveApplication : Guid.Parse(stGuid));
            }

            public void AddedToUI()
            {
            }

            public void RemovedFromUI()
            {
            }
        }
    }
}
