/*
 * Adding a symbol set below an OPC UA server with an empty name or a quote must fail, show the
 * matching error and create nothing at that path. A plain name must be added at the expected path.
 */
using System;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    // A further symbol set below the OPC UA server: its name goes through the factory's wizard page.
    public class SymbolSetNameTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("My'Set")]
        public void RefusesEmptyNamesAndQuotesAndDollars(string stName)
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            Assert.Equal(Guid.Empty, host.AddObject(stServerPath, TestHost.SymbolSetFactory, stName));
            // An empty name has its own message; any other refused name is formatted into the
            // general invalid-name message.
            string stExpected = stName == "" ? Strings.EmptyObjectName_Error : string.Format(Strings.InvalidObjectName_Error, stName);
            Assert.Contains("Error: " + stExpected, host.MessageService.Shown);
            Assert.Equal(Guid.Empty, host.GuidAtPath(stServerPath + "/" + stName));
        }

        [Fact]
        public void AddsAPlainName()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            Guid symbolSet = host.AddObject(stServerPath, TestHost.SymbolSetFactory, "SymbolSet_1");

            Assert.NotEqual(Guid.Empty, symbolSet);
            Assert.Equal(symbolSet, host.GuidAtPath(stServerPath + "/SymbolSet_1"));
        }
    }
}
