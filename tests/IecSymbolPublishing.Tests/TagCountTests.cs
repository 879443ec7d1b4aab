/*
 * Checks the tag count a symbol set reports, both in the host's printed tree and as read from the
 * set object, for single symbols, a whole POU, an unchecked member and mapped alarms. Each test
 * starts its own host with TestHost.StartWithSymbols. Some tests then change and store the set
 * through TestHost.Modify, and every test reads the set back by its path.
 */
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Domain.SymbolCounting;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class TagCountTests
    {
        [Fact]
        public void TreeShowsTheTagCountOfThePublishedSymbolsAndMappedAlarms()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter", "PLC_PRG.aValues", "PLC_PRG.stPosition");
            // The alarm group is stored in the set before PrintTree, so the printed count includes
            // its alarms.
            TestHost.Modify(host, stSetPath, set => set.MappedAlarmGroups.AddAlarmGroupEntry(host.GuidAtPath("Device/Application/AlarmConfiguration/MotorAlarms"), false));

            host.PrintTree();

            // 1 + 10 array elements + the structure and its 3 members, and MotorAlarms' 2 alarms and 1 of its template instance.
            Assert.EndsWith("  tags: 18", host.Out.ToString().Split('\n').Single(line => line.TrimStart().StartsWith(StringsOpcUa.FirstSymbolSetDefaultName + " (Symbol Set)")));
        }

        /// <summary>
        /// Each row publishes one symbol in a fresh host: a structure counts itself plus its
        /// members (4), while an array counts only its elements (10).
        /// </summary>
        [Theory]
        [InlineData("PLC_PRG.iCounter", 1)]
        [InlineData("PLC_PRG.aValues", 10)]
        [InlineData("PLC_PRG.stPosition", 4)]
        [InlineData("PLC_PRG.fbMotor", 6)]
        [InlineData("PLC_PRG", 26)]
        public void AnArrayCountsItsElementsAStructureOrPouItselfAndItsMembers(string stSymbol, int nExpected)
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, stSymbol);

            Assert.Equal((ulong)nExpected, TagCount(host, stSetPath));
        }

        [Fact]
        public void AnUncheckedMemberOfAPublishedPouIsNotCounted()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG");

            // Single throws unless exactly one PLC_PRG type and one aValues member match, so the
            // test fails loudly if the sample project changes.
            TestHost.Modify(host, stSetPath, set => set.IecDataTypeSet.GetMemberEntriesFor(set.IecDataTypeSet.AllDataTypes().Single(type => type.SymbolType == "PLC_PRG"))
                .Single(member => member.Name == "aValues").Checked = false);

            // The whole PLC_PRG counts 26, and dropping aValues removes its 10 elements, giving
            // 16.
            Assert.Equal(16ul, TagCount(host, stSetPath));
        }

        [Fact]
        public void TheResultsListAStructureWithItsMembersAndAnArrayWithItsElementType()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.stPosition", "PLC_PRG.aValues");
            IMetaObject set = APEnvironment.ObjectMgr.GetObjectToRead(Host.ProjectHandle, host.GuidAtPath(stSetPath));
            var symbolSet = (IecSymbolPublishingObject)set.Object;

            // Roots are expected in the order the symbols were added.
            PublishedSymbol[] roots = IecSymbolSetVariableCollectorService.DetermineAllPublishedVariables(symbolSet.IecSymbolSet, symbolSet.IecDataTypeSet, false,
                APEnvironment.ObjectMgr.GetMetaObjectStub(Host.ProjectHandle, host.GuidAtPath("Device/Application")), set).Value.Roots;

            // TotalSymbols matches the theory counts; the array row shows its element type INT.
            Assert.Equal(new[] { "stPosition DataType ST_Point 4", "aValues Array INT 10" },
                roots.Select(symbol => symbol.PathToSymbol + " " + symbol.KindOfSymbol + " " + symbol.SymbolType + " " + symbol.TotalSymbols));
            Assert.Equal(new[] { "rX", "rY", "rZ" }, roots[0].SubItems.Select(member => member.PathToSymbol));
        }

        /// <summary>
        /// Reading Value assumes the count is available for the stored set.
        /// </summary>
        private static ulong TagCount(Host host, string stSetPath)
        {
            IMetaObject set = APEnvironment.ObjectMgr.GetObjectToRead(Host.ProjectHandle, host.GuidAtPath(stSetPath));
            return ((IecSymbolPublishingObject)set.Object).GetMaybeUnavailableTagCount(set).Value;
        }
    }
}
