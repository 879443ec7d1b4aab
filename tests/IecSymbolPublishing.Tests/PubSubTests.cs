/*
 * Tests the PubSub communication object: whether it is offered, how its editor stores settings,
 * the NodeSet XML export and the build output. StartWithPubSub starts a host with the debug switch
 * and adds "PubSub1" under the communication manager. Editors are opened by that name, filled
 * through named controls and closed, which writes their settings to the object. Settings then
 * reads the settings back through the object manager at PubSubPath. Dispose closes every open
 * window after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class PubSubTests : IDisposable
    {
        /// <summary>
        /// Must name the same object StartWithPubSub adds, or Settings and the direct object edits
        /// find nothing.
        /// </summary>
        private const string PubSubPath = TestHost.CommunicationManager + "/PubSub1";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void IsOfferedOnlyWithTheDebugSwitch(bool bDebug)
        {
            Host host = TestHost.Start(bDebug);

            Guid pubSub = host.AddObject(TestHost.CommunicationManager, TestHost.PubSubFactory, "PubSub1");

            // AddObject returns Guid.Empty when the factory is not offered, so a non-empty GUID
            // means the object was added.
            Assert.Equal(bDebug, pubSub != Guid.Empty);
        }

        [Fact]
        public void TheEditorKeepsValidSettingsInTheObjectAndRefusesAPublisherIdThatIsNotANumber()
        {
            Host host = StartWithPubSub();
            IEditorView view = host.OpenEditor("PubSub1");
            var tasks = Find<ComboBox>(view, "_comboBoxTasks");
            // The task list comes from the application's tasks, in this order.
            Assert.Equal(new object[] { "MainTask", "FastTask" }, tasks.Items.Cast<object>());

            tasks.SelectedItem = "FastTask";
            Find<TextBox>(view, "_txtReceiverIP").Text = "239.0.0.1";
            Find<TextBox>(view, "_txtPort").Text = "4840";
            // "abc" is not a number, so the publisher ID keeps its prior value of 1, while the
            // valid fields entered with it are still stored.
            Find<TextBox>(view, "_txtPublisherId").Text = "abc";
            view.Control.FindForm().Close();

            PubSubSettings settings = Settings(host);
            Assert.Equal(("239.0.0.1", 4840u, 1u, "FastTask"), (settings.IPAddressMulticastReceiver, settings.Port, settings.PublisherId, settings.CommunicationTaskName));
        }

        // Without a task, or with a stored task that is no longer among the application's tasks.
        [Theory]
        [InlineData(null)]
        [InlineData("RemovedTask")]
        public void TheEditorKeepsNoChangeUntilATaskIsChosen(string stStoredTask)
        {
            Host host = StartWithPubSub();
            // The stored task is set directly on the object: GetObjectToModify checks it out and
            // SetObject writes it back before the editor opens.
            IMetaObject pubSub = APEnvironment.ObjectMgr.GetObjectToModify(Host.ProjectHandle, host.GuidAtPath(PubSubPath));
            ((PubSubCommunicationObject)pubSub.Object).Settings.CommunicationTaskName = stStoredTask;
            APEnvironment.ObjectMgr.SetObject(pubSub, true, null);
            IEditorView view = host.OpenEditor("PubSub1");

            Find<TextBox>(view, "_txtPort").Text = "4840";
            view.Control.FindForm().Close();

            // Without a valid task the editor stores nothing, so the port stays at its prior 5000
            // and the task stays as stored, even when that is null.
            Assert.Equal((5000u, stStoredTask), (Settings(host).Port, Settings(host).CommunicationTaskName));
        }

        [Fact]
        public void ExportNodeSetXmlAsksForAFileAndWritesTheConnectionWriterAndDataSetOfThePublishedSymbols()
        {
            Host host = StartWithPubSub();
            // The script command publishes a variable in the set named SymbolSet without opening
            // an editor.
            host.RunScript(new[] { "add-symbol", "SymbolSet", "PLC_PRG.stPosition" });
            host.RunScript(new[] { "add-symbol", "SymbolSet", "PLC_PRG.eColor" });

            string stFile = Export(host);

            // Only elements with a BrowseName are compared; Substring(2) drops the two-character
            // namespace prefix before each name.
            XElement[] nodes = XDocument.Load(stFile).Root.Elements().Where(node => node.Attribute("BrowseName") != null).ToArray();
            Assert.Equal(new[] { "Connection1", "ConnectionId", "ConnectionProperties", "WriterGroup1", "WriterGroupId", "Writer1", "SymbolSet_VarContainer",
                "stPosition", "eColor", "ST_Point", "E_Color", "SymbolSet", "PublishedData" }, nodes.Select(node => node.Attribute("BrowseName").Value.Substring(2)));
            // Index 9 is ST_Point; its fields must be the structure members in declaration order.
            Assert.Equal(new[] { "rX", "rY", "rZ" }, nodes[9].Descendants(nodes[9].Name.Namespace + "Field").Select(field => field.Attribute("Name").Value));
            // E_Color gives Red its value 0; Green and Blue, which have none, follow it.
            Assert.Equal(new[] { "Red:0", "Green:1", "Blue:2" }, nodes[10].Descendants(nodes[10].Name.Namespace + "Field").Select(field => field.Attribute("Name").Value + ":" + field.Attribute("Value").Value));
            // The published variable's DataType must point to the NodeId of its structure type
            // node.
            Assert.Equal(nodes[9].Attribute("NodeId").Value, nodes[7].Attribute("DataType").Value);
            Assert.Equal("2", nodes[12].Attribute("ArrayDimensions").Value);
        }

        [Fact]
        public void WithoutTheOpcUaCoreModelTheExportShowsTheMessageOfTheCodeAndWritesNoFile()
        {
            // The extra switch starts the host without the OPC UA core model the export needs.
            Host host = StartWithPubSub("no-opcua-core-model");

            string stFile = Export(host);

            // The export shows exactly one message, the formatted error text with the "Error: "
            // prefix, and stops before writing.
            Assert.Equal("Error: " + string.Format(StringsPubSub.Error_UaCoreModelNotFound, new DateTime(2018, 11, 15).ToShortDateString()), host.MessageService.Shown.Single());
            Assert.False(File.Exists(stFile));
        }

        [Fact]
        public void TheBuildBindsThePublisherProgramToTheChosenTaskWithTheDataSetBlockAndNamesTheLibraries()
        {
            Host host = StartWithPubSub();
            host.RunScript(new[] { "add-symbol", "SymbolSet", "PLC_PRG.iCounter" });
            IEditorView view = host.OpenEditor("PubSub1");
            Find<ComboBox>(view, "_comboBoxTasks").SelectedItem = "FastTask";
            view.Control.FindForm().Close();

            host.Build();

            string stOut = host.Out.ToString();
            // The build lists the libraries the PubSub provider needs as placeholders with their
            // defaults.
            Assert.Contains("Required libraries of OPC UA PubSub Protocol Lm Provider:\n  placeholder OPC_UA_PubSub_SL (default OPC UA PubSub SL, 1.0.0.0 (", stOut);
            Assert.Contains("\n  placeholder NetBaseSrv (default Net Base Services, 3.5.17.0 (", stOut);
            // The publisher program is bound to the task chosen in the editor, and it holds an
            // instance of the generated data set block.
            Assert.Contains("(* called by task FastTask in slot 80000 *)\nPROGRAM __PubSub1_Publisher\n", stOut);
            Assert.Contains("    writerDataSet : __PubSub1_PublisherDataSet;\n", stOut);
            Assert.Contains("FUNCTION_BLOCK __PubSub1_PublisherDataSet EXTENDS UADP.DataSet\nVAR\n    _aIndex : ARRAY[0..0] OF UADP.Index := [(eType := 6)];", stOut);
            // Each published variable gets an index entry whose value pointer is set to the
            // variable's address.
            Assert.Contains("METHOD INTERNAL PrepareValues : UADP.ERROR\n_aIndex[0].pValue := ADR(PLC_PRG.iCounter);\nEND_METHOD", stOut);
        }

        public void Dispose()
        {
            // The open forms are copied into a list first, because closing a form changes
            // Application.OpenForms while it is being looped over.
            foreach (Form window in Application.OpenForms.Cast<Form>().ToList())
            {
                window.Close();
            }
        }

        private static Host StartWithPubSub(params string[] moreSwitches)
        {
            Host host = TestHost.Start(true, moreSwitches);
            host.AddObject(TestHost.CommunicationManager, TestHost.PubSubFactory, "PubSub1");
            return host;
        }

        // Presses "Export NodeSet XML" in the PubSub's editor; the file dialog is answered with a new file; its path.
        private static string Export(Host host)
        {
            // A new GUID in the file name keeps each test's export file apart.
            string stFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".NodeSet2.xml");
            IEditorView view = host.OpenEditor("PubSub1");
            // The dialog answer is queued before the click, since the click opens the file dialog.
            host.AnswerNextDialog(stFile);
            Find<ToolStrip>(view, "toolStrip1").Items["_btnGenNodeSet"].PerformClick();
            return stFile;
        }

        private static PubSubSettings Settings(Host host)
        {
            return ((PubSubCommunicationObject)APEnvironment.ObjectMgr.GetObjectToRead(Host.ProjectHandle, host.GuidAtPath(PubSubPath)).Object).Settings;
        }

        private static T Find<T>(IEditorView view, string stName) where T : Control
        {
            // Searches all nested controls of the view; Single throws unless exactly one control
            // has that name.
            return (T)view.Control.Controls.Find(stName, true).Single();
        }
    }
}
