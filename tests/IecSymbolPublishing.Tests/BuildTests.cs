/*
 * Builds small projects through the test host and checks the text the host writes to Out: messages
 * of the form "[category] Kind: text", the closing build summary, and the language model sections
 * dumped for the symbol set and the OPC UA server. SetName is the default name of the first symbol
 * set; BaseName is the prefix the asserted generated functions, types and GVLs share. Generated
 * code is matched with "\n" line breaks, while the summary line ends with Environment.NewLine.
 */
using System;
using System.Linq;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    public class BuildTests
    {
        private static readonly string SetName = StringsOpcUa.FirstSymbolSetDefaultName;
        private static readonly string BaseName = "OPC_UA_Server_" + SetName + "__PRT_OPCUA";

        [Fact]
        public void ValidationReportsAPublishedVariableThatNoLongerExistsWithASummaryInTheBuild()
        {
            Host host = TestHost.StartWithSymbols(out _, "PLC_PRG.iCounter");
            // Removes the variable after it was published, so the set refers to a path that no
            // longer exists.
            host.Project.Devices[0].Applications[0].Pous.Single(pou => pou.Name == "PLC_PRG").Variables.RemoveAll(variable => variable.Name == "iCounter");

            Assert.False(host.Build());

            string stOut = host.Out.ToString();
            Assert.Contains("[" + Strings.MessageCategory_Name + "] Error: ", stOut);
            Assert.Contains("[Build] Error: " + string.Format(Strings.IecSymbolPublishingSummaryErrorMessage_Text, Strings.MessageCategory_Name), stOut);
            // EndsWith makes sure nothing is printed after the summary line.
            Assert.EndsWith("Build failed: 1 errors, 0 warnings" + Environment.NewLine, stOut);
        }

        [Fact]
        public void AnInvalidSymbolSetNameIsAFatalErrorThatStopsTheBuild()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter");
            // A project from an older version may hold a name the plug-in refuses now: the host renames without asking it.
            object objectManager = ComponentModel.Singleton.GetSharedInstance(typeof(IObjectManager8));
            objectManager.GetType().GetMethod("RenameObject").Invoke(objectManager, new object[] { Host.ProjectHandle, host.GuidAtPath(stSetPath), "Set$1" });

            Assert.False(host.Build());

            string stOut = host.Out.ToString();
            // Exactly one FatalError line may exist, and it must hold the formatted error with the
            // name in parentheses.
            Assert.Contains(string.Format(Strings.InvalidObjectName_Error, "Set$1") + " (Set$1)", stOut.Split('\n').Single(line => line.StartsWith("[Build] FatalError: ")));
            Assert.Contains("(the build was stopped before code generation)", stOut);
            // No language model is printed, which shows the build stopped before code generation.
            Assert.DoesNotContain("Language model of", stOut);
        }

        [Fact]
        public void TheSymbolSetsLanguageModelTouchesThePublishedPathsAndHasAStructPerSymbolType()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter", "PLC_PRG.stPosition");
            // Mapping an alarm group is what adds the connector POU to the touch function below.
            TestHost.Modify(host, stSetPath, set => set.MappedAlarmGroups.AddAlarmGroupEntry(host.GuidAtPath("Device/Application/AlarmConfiguration/MotorAlarms"), false));

            Assert.True(host.Build());

            string stOut = host.Out.ToString();
            Assert.Contains("FUNCTION " + BaseName + "_TouchVars\nVAR NOCYCLIC\n    cfg_change_detection__", stOut);
            Assert.Contains("{IF defined(variable:PLC_PRG.iCounter)};{END_IF}\n{IF defined(variable:PLC_PRG.stPosition)};{END_IF}\n"
                + "{IF defined(pou:AlarmManagerToOpcUaConnector.AlarmManagerToOpcUaConnector)};{END_IF}", stOut);
            // Each symbol type gets a struct named BaseName + "_types_" + the type name, holding
            // the type's members; ST_Point has three REAL members.
            Assert.Contains("TYPE " + BaseName + "_types_ST_Point :\nSTRUCT\n    rX : REAL;\n    rY : REAL;\n    rZ : REAL;\nEND_STRUCT", stOut);
        }

        [Fact]
        public void TheOpcUaServersLanguageModelHasItsConfigurationANodeSetPerSetAndItsLibraries()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.stPosition");
            // Set2 is added next to the first set, under the same parent path (everything before
            // the last '/').
            host.AddObject(stSetPath.Substring(0, stSetPath.LastIndexOf('/')), TestHost.SymbolSetFactory, "Set2");

            Assert.True(host.Build());

            string stOut = host.Out.ToString();
            Assert.Contains("---- Language model of " + TestHost.CommunicationManager + "/OPC_UA_Server ----\n{attribute 'linkalways'}\n"
                + "{attribute 'prevent-fastonlinechange'}\nFUNCTION OPC_UA_Server__PRT_OPCUA_Config", stOut);
            // The server's model has one NodeSet GVL per symbol set, named after the set's path.
            Assert.Contains("(* GVL NodeSet_urn_symbolset_Device_Application_SymbolSet *)", stOut);
            Assert.Contains("(* GVL NodeSet_urn_symbolset_Device_Application_Set2 *)", stOut);
            Assert.Contains("Required libraries of OPC UA Server Protocol Lm Provider:\n  interface IecVarAccess3 Interfaces, * (System)\n"
                + "  placeholder IecVarAccess (default IecVarAccess, 3.5.17.0 (System))", stOut);
            // No alarm group is mapped here, so the connector POU is not touched.
            Assert.DoesNotContain("pou:AlarmManagerToOpcUaConnector", stOut);
        }

        [Fact]
        public void TheLateLanguageModelBuildsTheAddressSpaceWithTheSetsOptions()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter");
            // Each option set by script must show up as its own EnableFeature call in the late
            // language model.
            host.RunScript(new[] { "user-management", stSetPath, "true" });
            host.RunScript(new[] { "nodeid-as-string", stSetPath, "true" });

            Assert.True(host.Build());

            string stOut = host.Out.ToString();
            Assert.Contains("---- Late language model of " + TestHost.CommunicationManager + "/OPC_UA_Server ----", stOut);
            Assert.Contains("(* GVL " + BaseName + "_VarAccess *)", stOut);
            Assert.Contains("FUNCTION " + BaseName + "_Init", stOut);
            Assert.Contains("EnableFeature(IecVarAccessLibrary.IecVarAccessFeature.UserManagement);", stOut);
            Assert.Contains("EnableFeature(IecVarAccessLibrary.IecVarAccessFeature.StringNodeId);", stOut);
            Assert.Contains("FUNCTION " + BaseName + "_PrepareOnlineChange", stOut);
        }

        [Theory]
        [InlineData("ARM", true)]
        [InlineData("x86", false)]
        public void OnATargetOtherThanX86TheUnalignedMembersOfAPackedFunctionBlockAreReported(string stProcessor, bool bReported)
        {
            Host host = TestHost.StartWithSymbols(out _, "PLC_PRG.fbMotor");
            host.Project.Devices[0].Target.Processor = stProcessor;

            // A failed build and the report go together: ARM fails and names rSpeed in FB_Motor,
            // while x86 builds and has no such line.
            Assert.Equal(!bReported, host.Build());

            Assert.Equal(bReported, host.Out.ToString().Contains("[Build] Error: " + string.Format(Strings.PublishUnalignedSymbolType_Error, "rSpeed", "FB_Motor")));
        }
    }
}
