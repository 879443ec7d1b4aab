/*
 * Runs host actions parsed from word lists, as the host does at start (select, answer, command,
 * batch, script). Each test then checks what the host printed, what its message service showed,
 * the files written and the symbol sets' contents. ExportCommand is the '|'-separated word list of
 * the batch condition ID export; tests append the set name, file and format and split the whole
 * string on '|'. Dispose closes every open form, since commands can open editor windows.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// Split on '|' together with the appended arguments; the parts become one action's words.
        /// </summary>
        private const string ExportCommand = "batch|CommunicationManager|OPC UA Server|SymbolSet|Alarm Groups|ExportConditionIds|--";

        [Fact]
        public void PublishSymbolFromTheContextMenuAddsTheSelectedVariableUndoably()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            string stOut = Run(host, "select", "PLC_PRG.iCounter", "command", "PublishSymbolCommand");

            Assert.Contains("Context menu: \"Publish symbol PLC_PRG.iCounter\"", stOut);
            Assert.Equal(new[] { "iCounter" }, SymbolNames(host, stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName));
            var editor = (IecSymbolPublishingEditor)((IEditorView)APEnvironment.Engine.Frame.ActiveView).Editor;
            // The command acts through the active editor, so undo goes through that editor; Save
            // then writes the result to the set object that SymbolNames reads.
            editor.UndoManager.Undo();
            editor.Save(false);
            Assert.Empty(SymbolNames(host, stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName));
        }

        [Fact]
        public void WithSeveralSymbolSetsTheUserPicksOneInTheDialog()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);
            host.AddObject(stServerPath, TestHost.SymbolSetFactory, "Set2");

            // "answer" is given before the command, so it answers the symbol set dialog the
            // command opens.
            string stOut = Run(host, "select", "PLC_PRG", "answer", "Set2", "command", "PublishSymbolCommand");

            Assert.Contains("picked \"Set2\", pressed", stOut);
            Assert.NotEmpty(SymbolNames(host, stServerPath + "/Set2"));
            Assert.Empty(SymbolNames(host, stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName));
        }

        [Theory]
        [InlineData(false, "PLC_PRG", "does not show")]
        [InlineData(true, "", "does not show")]
        [InlineData(true, "F_Scale", "is disabled")]
        public void TheContextMenuOffersPublishingOnlyForAProgramOrFunctionBlockWithASymbolSet(bool bAddServer, string stSelection, string stExpected)
        {
            // The three cases: no OPC UA server, so no set; a server but nothing selected; and a
            // selection the menu does not accept, which leaves the command disabled rather than
            // hidden.
            Host host = bAddServer ? TestHost.StartWithOpcUaServer(out string stServerPath) : TestHost.Start();
            if (stSelection.Length > 0)
            {
                Run(host, "select", stSelection);
            }

            Assert.Contains(stExpected, Run(host, "command", "PublishSymbolCommand"));
        }

        [Theory]
        [InlineData(4, "Too few arguments")]
        [InlineData(7, "Too many arguments")]
        public void PublishSymbolInBatchRefusesTooFewOrTooManyArguments(int nCount, string stExpected)
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            // Four fixed words followed by nCount filler arguments; 4 and 7 each produce their own
            // refusal message.
            Run(host, new[] { "batch", "communication", "publish_symbol", "--" }.Concat(Enumerable.Repeat("x", nCount)).ToArray());

            Assert.Contains(host.MessageService.Shown, shown => shown.Contains(stExpected));
        }

        [Fact]
        public void ConditionIdExportWritesARowPerAlarmAndAlarmInstanceOfTheMappedGroups()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath);
            TestHost.Modify(host, stSetPath, set => set.MappedAlarmGroups.AddAlarmGroupEntry(host.GuidAtPath("Device/Application/AlarmConfiguration/MotorAlarms"), false));
            string stCsv = Path.GetTempFileName();
            string stJson = Path.GetTempFileName();

            // Two exports of the same set in one run, one to CSV and one to JSON.
            Run(host, (ExportCommand + "|SymbolSet|" + stCsv + "|.csv|" + ExportCommand + "|SymbolSet|" + stJson + "|.json").Split('|'));

            string[] rows = File.ReadAllLines(stCsv).Skip(1).ToArray();
            Assert.Equal(3, rows.Length);
            // The third row comes from the MotorTemplate alarm instance in PLC_PRG.fbMotor; its
            // condition ID starts with the set's namespace URI.
            Assert.StartsWith("Application,MotorTemplate(ID 1),MotorAlarms,PLC_PRG.fbMotor,FB_Motor,nsu=urn:symbolset:Device:Application:SymbolSet;b=", rows[2]);
            string[] conditionIds = JObject.Parse(File.ReadAllText(stJson))["Alarms"].Select(alarm => (string)alarm["ConditionId"]).ToArray();
            // The JSON's Alarms carry the same condition IDs, in the same order, as the CSV's last
            // column, and all three differ from each other.
            Assert.Equal(rows.Select(row => row.Split(',').Last()), conditionIds);
            Assert.Equal(3, conditionIds.Distinct().Count());
        }

        [Theory]
        [InlineData("|.xml", "Unsupported file format: .xml")]
        [InlineData("", "invalid arguments")]
        public void ConditionIdExportRefusesAWrongFormatOrTooFewArguments(string stFormat, string stExpected)
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);
            string stFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".export");

            // With "|.xml" the format is refused; with "" the format argument is missing. In both
            // cases no file may be created.
            Run(host, (ExportCommand + "|SymbolSet|" + stFile + stFormat).Split('|'));

            Assert.Contains(host.MessageService.Shown, shown => shown.Contains(stExpected));
            Assert.False(File.Exists(stFile));
        }

        [Fact]
        public void ScriptCallsAddSymbolsChangeTheirTypeAndSetTheOptionsOfASymbolSet()
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            // Symbols are added by path, but change-symbol-type names the symbol only by its last
            // part (stPosition).
            Run(host, "script", "add-symbol", "SymbolSet", "PLC_PRG.stPosition", "script", "add-symbol", "SymbolSet", "PLC_PRG.fbMotor",
                "script", "change-symbol-type", "SymbolSet", "stPosition", "FB_Motor",
                "script", "user-management", "SymbolSet", "true", "script", "nodeid-as-string", "SymbolSet", "true");

            IecSymbolPublishingObject set = TestHost.SymbolSet(host, stServerPath + "/" + StringsOpcUa.FirstSymbolSetDefaultName);
            // Items keep the order they were added in.
            Assert.Equal(new[] { "stPosition:FB_Motor", "fbMotor:FB_Motor" }, set.IecSymbolSet.All().Select(item => item.Name + ":" + item.SymbolType));
            Assert.True(set.UseUsermanagmentForAccessRights && set.NodeIdAsString);
        }

        [Theory]
        [InlineData("change-symbol-type SymbolSet iCounter INT", "Symbol <iCounter> not found")]
        [InlineData("add-symbol SymbolSet PLC_PRG.iMissing", "Component <iMissing> not found")]
        [InlineData("nodeid-as-string PLC_PRG true", "must be an IecSymbolPublishingObject")]
        public void ScriptCallsRefuseWhatTheSymbolSetDoesNotHave(string stScript, string stExpected)
        {
            Host host = TestHost.StartWithOpcUaServer(out string stServerPath);

            Run(host, ("script " + stScript).Split(' '));

            Assert.Contains(host.MessageService.Shown, shown => shown.Contains(stExpected));
        }

        // Closes the editor windows the commands opened.
        public void Dispose()
        {
            foreach (Form window in Application.OpenForms.Cast<Form>().ToList())
            {
                window.Close();
            }
        }

        // Runs the actions as the start does; what the host printed.
        private static string Run(Host host, params string[] words)
        {
            // Parsing must succeed; the actions then run in order on the same host.
            Assert.True(Host.TryParseActions(words, out var actions));
            foreach (var action in actions)
            {
                action.Key.Run(host, action.Value);
            }
            // Out accumulates across calls, so callers check it with Contains.
            return host.Out.ToString();
        }

        private static string[] SymbolNames(Host host, string stPath)
        {
            return TestHost.SymbolSet(host, stPath).IecSymbolSet.All().Select(item => item.Name).ToArray();
        }
    }
}
