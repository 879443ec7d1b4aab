/*
 * Checks that the printed tree gives each symbol set its own namespace URI, made from the
 * application path and the set's name.
 */
using System;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class TreeTests
    {
        [Fact]
        public void ShowsTheNamespaceUriOfEachSymbolSet()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);
            // A second set beside the default one, so both URIs must appear.
            host.AddObject(stServerPath, TestHost.SymbolSetFactory, "Set2");

            host.PrintTree();

            string stTree = host.Out.ToString();
            Assert.Contains("namespace: urn:symbolset:Device:Application:" + StringsOpcUa.FirstSymbolSetDefaultName, stTree);
            Assert.Contains("namespace: urn:symbolset:Device:Application:Set2", stTree);
        }
    }
}
