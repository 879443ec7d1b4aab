using ELREVIA.IecSymbolPublishing.Infrastructure;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class SymbolSetNameTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("My'Set")]
        [InlineData("My$Set")]
        public void RefusesEmptyNamesAndQuotesAndDollars(string stName)
        {
            Assert.False(IecSymbolPublishingObject.IsValidObjectName(stName, out string stError));
            Assert.False(string.IsNullOrEmpty(stError));
        }

        [Fact]
        public void AcceptsPlainName()
        {
            Assert.True(IecSymbolPublishingObject.IsValidObjectName("SymbolSet_1", out string stError));
            Assert.Null(stError);
        }
    }
}
