// The start: does the host's part over the stand-in host in stubs/ (not the real IDE) and runs the plug-in's jobs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.ElreVia.StandIn;

namespace ElreViaHost
{
    internal static class Program
    {
        private const string PlugInFile = "ELREVIA.IecSymbolPublishing.dll";

        [STAThread]
        private static int Main(string[] args)
        {
            // Only leading arguments starting with "--" are switches, with the prefix cut off;
            // "--debug p.json X" gives switches ["debug"] and leaves ["p.json", "X"], and any
            // later "--" argument stays in the rest.
            List<string> switches = args.TakeWhile(arg => arg.StartsWith("--")).Select(arg => arg.Substring(2)).ToList();
            string[] rest = args.Skip(switches.Count).ToArray();
            // The first remaining argument is the project; every action after it is parsed before
            // the host starts, so a bad action ends the run with nothing done.
            if (rest.Length == 0 || !Host.TryParseActions(rest.Skip(1).ToList(), out List<KeyValuePair<HostAction, string[]>> actions))
            {
                Console.Error.WriteLine("usage: ElreViaHost.exe [--debug] PROJECT.json ACTION...");
                Console.Error.WriteLine("actions: " + string.Join(" | ", Host.Actions.Values.Select(action => action.Usage)));
                return 2;
            }

            if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                Console.Error.WriteLine("ElreViaHost needs an X display (the plug-in's wizard pages are WinForms controls): run it under xvfb-run -a");
                return 1;
            }
            // The plug-in is looked up beside the executable, not in the working directory.
            Host host = Host.Start(rest[0], switches, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlugInFile));
            // Actions run in command-line order on the one host.
            foreach (KeyValuePair<HostAction, string[]> action in actions)
            {
                action.Key.Run(host, action.Value);
            }
            return 0;
        }
    }
}
