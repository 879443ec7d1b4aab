using System;
using _3S.ElreVia.StandIn;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class PubSubTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void IsOfferedOnlyWithTheDebugSwitch(bool bDebug)
        {
            Host host = TestHost.Start(bDebug);

            Guid pubSub = host.AddObject(TestHost.CommunicationManager, TestHost.PubSubFactory, "PubSub1");

            Assert.Equal(bDebug, pubSub != Guid.Empty);
        }
    }
}
