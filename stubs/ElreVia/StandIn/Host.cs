// Stand-in for the host: starts the host's services over a project file, loads the plug-in through the
// component model and runs what the host's user would do. Not the real host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.Core.ComponentModel;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        private Host(ProjectFile project, IEnumerable<string> switches)
        {
            Project = project;
            Switches = new HashSet<string>(switches, StringComparer.OrdinalIgnoreCase);
        }

        public static Host Current { get; private set; }

        public ProjectFile Project { get; }

        // Command line switches without their leading dashes, e.g. "debug".
        public ISet<string> Switches { get; }

        public TextWriter Out { get; set; } = Console.Out;

        // Starts the services over the project and loads the plug-in assembly from the given file.
        public static Host Start(string stProjectFile, IEnumerable<string> switches, string stPlugInFile)
        {
            var host = new Host(ProjectFile.Load(stProjectFile), switches);
            Current = host;
            ComponentModel.Singleton.Reset();
            host.RegisterObjectServices();
            host.RegisterPrecompileServices();
            host.RegisterServices();
            Assembly plugIn = Assembly.LoadFrom(stPlugInFile);
            ComponentModel.Singleton.LoadPlugIn(plugIn);
            host.LoadProject();
            ComponentModel.Singleton.CreateSystemInstances();
            return host;
        }

        // The object manager, its utilities and the project's objects.
        partial void RegisterObjectServices();

        // The language model manager and the precompile side of the language model services.
        partial void RegisterPrecompileServices();

        // Engine, messages, undo, options, archives, online and the other services.
        partial void RegisterServices();

        // Fills the object manager from the project file.
        partial void LoadProject();

        // The handle of the one project the stand-in host holds.
        public const int ProjectHandle = 1;

        // The GUID of a project object, from its path of names below the project ("Device/Application/PLC_PRG"):
        // the same path always gives the same GUID, so the object tree and the language model agree.
        public static Guid GuidOf(string stPath)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(stPath)));
            }
        }

        // Registers a host service for the component model: every Create() gets a new one from the factory.
        internal static void Register<T>(Func<T> factory)
        {
            ComponentModel.Singleton.Register(typeof(T), () => factory());
        }
    }
}
