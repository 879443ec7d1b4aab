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

        // The plug-in's object factories, by their TypeGuid.
        private static readonly Guid OpcUaServerFactory = new Guid("{3DB2165F-AC88-4AFB-B1B7-16508FB94CA5}");
        private static readonly Guid SymbolSetFactory = new Guid("{40C5CEFF-4D88-4FC5-B539-848F65ABC5DC}");
        private static readonly Guid PubSubFactory = new Guid("{E4C83938-5ECB-4D6D-A8CF-50D0D81682DE}");

        private const string Usage =
            "usage: ElreViaHost.exe [--debug] PROJECT.json ACTION...\n" +
            "actions: add-opcua | add-symbolset NAME | add-pubsub NAME | tree";

        [STAThread]
        private static int Main(string[] args)
        {
            List<string> switches = args.TakeWhile(arg => arg.StartsWith("--")).Select(arg => arg.Substring(2)).ToList();
            string[] rest = args.Skip(switches.Count).ToArray();
            List<Action<Host>> actions = rest.Length == 0 ? null : ParseActions(rest.Skip(1).ToArray());
            if (actions == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                Console.Error.WriteLine("ElreViaHost needs an X display (the plug-in's wizard pages are WinForms controls): run it under xvfb-run -a");
                return 1;
            }
            Host host = Host.Start(rest[0], switches, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlugInFile));
            foreach (Action<Host> action in actions)
            {
                action(host);
            }
            return 0;
        }

        // The actions in order, or null when one is unknown or lacks its argument.
        private static List<Action<Host>> ParseActions(string[] words)
        {
            var actions = new List<Action<Host>>();
            for (int i = 0; i < words.Length; i++)
            {
                string stName = i + 1 < words.Length ? words[i + 1] : null;
                switch (words[i])
                {
                    case "add-opcua":
                        actions.Add(host => host.AddObject(CommunicationManagerPath(host), OpcUaServerFactory, null));
                        break;
                    case "add-symbolset" when stName != null:
                        actions.Add(host => AddSymbolSet(host, stName));
                        i++;
                        break;
                    case "add-pubsub" when stName != null:
                        actions.Add(host => host.AddObject(CommunicationManagerPath(host), PubSubFactory, stName));
                        i++;
                        break;
                    case "tree":
                        actions.Add(host => host.PrintTree());
                        break;
                    default:
                        return null;
                }
            }
            return actions;
        }

        private static void AddSymbolSet(Host host, string stName)
        {
            string stServerPath = host.FindChildPath(CommunicationManagerPath(host), OpcUaServerFactory);
            if (stServerPath == null)
            {
                host.Out.WriteLine("add-symbolset: there is no OPC UA server (add-opcua adds one)");
                return;
            }
            host.AddObject(stServerPath, SymbolSetFactory, stName);
        }

        // The communication manager of the project's first application.
        private static string CommunicationManagerPath(Host host)
        {
            DeviceData device = host.Project.Devices.First(d => d.Applications.Count > 0);
            ApplicationData application = device.Applications[0];
            return device.Name + "/" + application.Name + "/" + application.CommunicationManager;
        }
    }
}
