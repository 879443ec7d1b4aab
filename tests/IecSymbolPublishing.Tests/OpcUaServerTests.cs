/*
 * Starting a host with an OPC UA server must create the server's first symbol set under its
 * default name, and the factory must then refuse a second server by returning Guid.Empty.
 */
using System;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class OpcUaServerTests
    {
        [Fact]
        public void AddingAServerAddsItsFirstSymbolSetAndASecondServerIsNotOffered()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            Assert.NotEqual(Guid.Empty, host.GuidAtPath(stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName));
            Assert.Equal(Guid.Empty, host.AddObject(TestHost.CommunicationManager, TestHost.OpcUaServerFactory, null));
        }
    }
}
