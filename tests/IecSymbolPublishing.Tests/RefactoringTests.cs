/*
 * Each test starts a host whose symbol set already publishes one variable. It then renames a
 * variable, POU, data type or member through the host, or asks for cross references. Most checks
 * read the set back through TestHost.SymbolSet and look at paths, variable IDs, IEC types and
 * member mappings. One test inspects the trees of an open editor, and the cross reference test
 * reads the host's output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    // Renames through the host's refactoring, which hands them to the plug-in's refactoring support; cross references.
    public class RefactoringTests
    {
        private static VariableSymbolSetItem Published(Host host, string stSetPath)
        {
            // Throws unless the set holds exactly one variable item, which each test's start-up
            // ensures.
            return TestHost.SymbolSet(host, stSetPath).IecSymbolSet.All().OfType<VariableSymbolSetItem>().Single();
        }

        [Fact]
        public void RenamingAPublishedVariableUpdatesItsPathAndId()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.stPosition");

            // Host.Actions is a static table of named commands; the rename command takes the
            // variable's full path and its new name.
            Host.Actions["rename"].Run(host, new[] { "PLC_PRG.stPosition", "stPos" });

            VariableSymbolSetItem item = Published(host, stSetPath);
            Assert.Equal("PLC_PRG.stPos", item.FullPath);
            Assert.Equal("stPos", item.VariableId.Name);
            // The host's output must report that the symbol set was refactored.
            Assert.Contains("Refactored " + stSetPath, host.Out.ToString());
        }

        [Fact]
        public void AnOpenEditorReReadsTheRenamedPou()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter");
            IEditorView view = host.OpenEditor(stSetPath);

            host.Rename("PLC_PRG", "MAIN");

            // TreeCells is lazy, so ToList reads the cells while the window and its trees still
            // exist.
            List<string> cells = TreeCells(view.Control).ToList();
            view.Control.FindForm().Close();
            Assert.Contains("MAIN", cells);
            Assert.DoesNotContain("PLC_PRG", cells);
        }

        // The first column of every row of the editor's trees.
        private static IEnumerable<string> TreeCells(Control control)
        {
            // A control contributes its own rows only if it is a tree with a model; the recursion
            // then goes through all child controls.
            IEnumerable<string> own = control is TreeTableView tree && tree.Model != null ? FirstColumn(tree.Model.Sentinel) : Enumerable.Empty<string>();
            return own.Concat(control.Controls.Cast<Control>().SelectMany(TreeCells));
        }

        private static IEnumerable<string> FirstColumn(ITreeTableNode node)
        {
            // Depth first: each child's first cell comes before its descendants' cells, and a null
            // value yields a null entry.
            return Enumerable.Range(0, node.ChildCount).Select(node.GetChild).SelectMany(child => new[] { child.GetValue(0)?.ToString() }.Concat(FirstColumn(child)));
        }

        [Fact]
        public void RenamingAPouRenamesThePathsAndDeclarationsOfItsSymbols()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.iCounter");

            // Rename returns whether the host's refactoring succeeded.
            Assert.True(host.Rename("PLC_PRG", "MAIN"));

            VariableSymbolSetItem item = Published(host, stSetPath);
            Assert.Equal("MAIN.iCounter", item.FullPath);
            Assert.Equal("MAIN", item.VariableId.DeclarationLocation.POUName);
        }

        // The set stays valid against the rebuilt language model: types and members carry the new names.
        [Fact]
        public void RenamingADataTypeAndAMemberUpdatesTypesAndMappings()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.stPosition");

            Assert.True(host.Rename("ST_Point", "ST_Position"));
            Assert.True(host.Rename("ST_Position.rX", "rPosX"));

            IecSymbolPublishingObject set = TestHost.SymbolSet(host, stSetPath);
            UserDefDataTypeEntry dataType = set.IecDataTypeSet.AllDataTypes().Single();
            Assert.Equal("ST_Position", Published(host, stSetPath).IecType.BaseIecTypeName);
            Assert.Equal("ST_Position", dataType.IecType.BaseIecTypeName);
            Assert.Equal(new[] { "rPosX", "rY", "rZ" }, set.IecDataTypeSet.GetMemberEntriesFor(dataType).Select(member => member.Name));
            // The validation messages are joined into the assertion text, so a failure shows why
            // the set became invalid.
            Assert.True(set.IsValid(host.GuidAtPath("Device/Application"), out IEnumerable<IMessage> messages), string.Join("; ", messages.Select(m => m.Text)));
        }

        [Fact]
        public void CrossReferencesOfADataTypeMemberComeFromTheMappings()
        {
            Host host = TestHost.StartWithSymbols(out string stSetPath, "PLC_PRG.stPosition");

            // The name is given in lower case, and the output still lists the member as
            // ST_Point.rX, so the lookup ignores case.
            Host.Actions["crossref"].Run(host, new[] { "st_point.rx" });

            Assert.Contains("Cross references of st_point.rx: 1", host.Out.ToString());
            Assert.Contains("  ST_Point.rX  Read  " + stSetPath + "  ", host.Out.ToString());
        }
    }
}
