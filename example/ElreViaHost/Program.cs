// The start: does the host's part over the stand-in in stubs/ and runs the plug-in's jobs.
using System;
using System.IO;
using System.Reflection;

namespace ElreViaHost
{
    internal static class Program
    {
        private const string PlugInFile = "ELREVIA.IecSymbolPublishing.dll";

        [STAThread]
        private static int Main(string[] args)
        {
            string plugInPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlugInFile);
            Assembly plugIn = Assembly.LoadFrom(plugInPath);
            AssemblyName name = plugIn.GetName();
            Console.WriteLine($"Loaded plug-in {name.Name} {name.Version}");
            return 0;
        }
    }
}
