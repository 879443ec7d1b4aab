/*
 * Tests the symbol set editor's Data types tab and the variable-mapping dialog opened from a row's
 * details image. The constructor selects the "_tabPageDataTypeEditor" page and finds the type
 * browser and the data type set inside its DataTypeControl. Tests drag types into the set, edit
 * cells, filter and sort, and read the results back from the editor's data type set. The mapping
 * dialog is modal, so InMappingDialog drives it from a timer and rethrows anything its steps throw
 * once the dialog is closed. The static menu choosers are reset after use (PopupMenu.Choose in
 * Dispose, MenuBarItem.Choose in InMappingDialog) so they do not leak into other tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.ControlsContrib.Menus;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.View;
using TD.SandBar;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    // The symbol set editor's Data types tab and the variable-mapping dialog its details button opens, driven through their
    // own controls.
    public class DataTypeTests : IDisposable
    {
        private readonly Host _host;
        private readonly IEditorView _view;
        private readonly IecSymbolPublishingEditor _editor;
        private readonly DataTypeControl _control;
        private readonly TreeTableView _browser;
        private readonly TreeTableView _types;

        public DataTypeTests()
        {
            _view = TestHost.OpenFirstSymbolSetEditor(out _host);
            _editor = (IecSymbolPublishingEditor)_view.Editor;
            var tabs = (TabControl)_view.Control.Controls.Find("_tabControlEditor", true).Single();
            tabs.SelectedTab = (TabPage)tabs.Controls.Find("_tabPageDataTypeEditor", false).Single();
            _control = tabs.SelectedTab.Controls.OfType<DataTypeControl>().Single();
            _browser = Find<TreeTableView>(_control, "_ttvDataTypeBrowser");
            _types = Find<TreeTableView>(_control, "_ttvDataTypeSet");
        }

        public void Dispose()
        {
            // PopupMenu.Choose is static and would otherwise answer menus in later tests.
            PopupMenu.Choose = null;
            _view.Control.FindForm()?.Close();
        }

        [Fact]
        public void DraggingATypeAddsItWithTheTypesItNeedsAndDelRemovesIt()
        {
            Drag("PLC_PRG");
            // Dragging PLC_PRG also adds ST_Point and FB_Motor, the types it needs.
            Assert.Equal(new[] { "PLC_PRG", "ST_Point", "FB_Motor" }, SymbolTypes());

            _types.Nodes[1].Selected = true;
            // Deleting ST_Point, the row at index 1, leaves PLC_PRG in the set even though it
            // needs that type.
            _types.PerformKey(Keys.Delete);
            Assert.Equal(new[] { "PLC_PRG", "FB_Motor" }, SymbolTypes());
        }

        [Fact]
        public void ASymbolTypeIsRenamedInItsCellAndItsLinkSelectsTheTypeInTheBrowser()
        {
            Drag("ST_Point");

            _types.Nodes[0].BeginEdit(0);
            // BeginEdit on column 0 shows a single TextBox editor in the table; EndEdit with true
            // commits its text as the new symbol type.
            _types.Controls.OfType<TextBox>().Single().Text = "Point";
            _types.Nodes[0].EndEdit(0, true);
            Assert.Equal(new[] { "Point" }, SymbolTypes());

            // Refresh lays out the rows so GetBounds returns current coordinates.
            _types.Refresh();
            Rectangle link = _types.Nodes[0].GetBounds(2, CellBoundsPortion.Content);
            _types.PerformClick(new Point(link.X + 30, link.Y + link.Height / 2), MouseButtons.Left);
            // The link in column 2 still selects ST_Point in the browser after the rename, so it
            // follows the underlying type rather than the symbol type.
            Assert.Equal("ST_Point", ((TreeNodeWithName)_browser.GetModelNode(_browser.SelectedNodes.Single())).Name);
        }

        [Fact]
        public void TheFilterWithItsColumnMenuAndAColumnClickSortTheRows()
        {
            Drag("PLC_PRG");

            Find<TextBox>(_control, "_tbFilter").Text = "Motor";
            Assert.Equal(new[] { "FB_Motor" }, RowNames(_types));
            PopupMenu.Choose = menu => menu.MenuCommands.Single(command => command.Text == Strings.MenuCommandNone);
            Find<Button>(_control, "_btnFilter").PerformClick();
            Assert.Empty(RowNames(_types));

            Find<TextBox>(_control, "_tbFilter").Text = string.Empty;
            _types.PerformClick(new Point(5, 5), MouseButtons.Left);
            // The header click orders the rows alphabetically, unlike the drag order PLC_PRG,
            // ST_Point, FB_Motor.
            Assert.Equal(new[] { "FB_Motor", "PLC_PRG", "ST_Point" }, RowNames(_types));
        }

        [Fact]
        public void TheDetailsButtonShowsTheMembersAndOkAppliesTheirChangesAsOneUndoStep()
        {
            Drag("ST_Point");

            InMappingDialog("_btnOk", (dialog, members) =>
            {
                Assert.Equal(new[] { "rX", "rY", "rZ" }, RowNames(members));
                members.Nodes[0].Selected = true;
                // The right-click on rX's name cell opens a menu; the chooser picks the item that
                // toggles the export flag, which turns rX to False.
                MenuBarItem.Choose = menu => menu.Items.OfType<MenuButtonItem>().Single(item => item.Tag is ToggleExportFlagDescription);
                members.PerformClick(Center(members.Nodes[0], VariableMappingTreeTableModel.COLUMNIDX_IECNAME), MouseButtons.Right);
                members.Nodes[1].BeginEdit(VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS);
                ComboBox accessRights = members.Controls.OfType<ComboBox>().Single();
                accessRights.SelectedItem = accessRights.Items.Cast<object>().Single(item => item.ToString() == "Read");
                members.Nodes[1].EndEdit(VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS, true);
                // An edit still open when OK is pressed is applied too.
                members.Nodes[2].Focus(VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS, false);
                members.Nodes[2].BeginEdit(VariableMappingTreeTableModel.COLUMNIDX_ACCESSRIGHTS);
                accessRights = members.Controls.OfType<ComboBox>().Single();
                accessRights.SelectedItem = accessRights.Items.Cast<object>().Single(item => item.ToString() == "Write");
            });
            // Applied are the rX flag, the committed Read on rY and the still-open Write on rZ.
            Assert.Equal(new[] { "rX:False:ReadWrite", "rY:True:Read", "rZ:True:Write" }, Members());

            // A single undo restores all three members, so OK recorded the changes as one step.
            _host.Undo();
            Assert.Equal(new[] { "rX:True:ReadWrite", "rY:True:ReadWrite", "rZ:True:ReadWrite" }, Members());
        }

        [Fact]
        public void TheDialogsFilterAndAColumnClickSortTheMembersAndCancelDiscardsItsChanges()
        {
            Drag("ST_Point");

            InMappingDialog("_btnCancel", (dialog, members) =>
            {
                Find<TextBox>(dialog, "_tbFilter").Text = "z";
                Assert.Equal(new[] { "rZ" }, RowNames(members));
                Find<TextBox>(dialog, "_tbFilter").Text = string.Empty;
                // Five pixels past the first two columns lands in the third column's header;
                // clicking it twice leaves the members in reverse order.
                Point header = new Point(members.Columns[0].Width + members.Columns[1].Width + 5, 5);
                members.PerformClick(header, MouseButtons.Left);
                members.PerformClick(header, MouseButtons.Left);
                Assert.Equal(new[] { "rZ", "rY", "rX" }, RowNames(members));
                // This edit is left open; Cancel must discard it along with everything else.
                members.Nodes[0].BeginEdit(VariableMappingTreeTableModel.COLUMNIDX_CHECKED);
            });
            Assert.Equal(new[] { "rX:True:ReadWrite", "rY:True:ReadWrite", "rZ:True:ReadWrite" }, Members());
        }

        [Fact]
        public void SyncAddsMissingMembersRemovesUnknownOnesAndStoresTheChecksum()
        {
            Drag("ST_Point");
            uint uiChecksum = Entry().Checksum;
            _host.Project.Devices[0].Applications[0].Duts.Single(dut => dut.Name == "ST_Point").Variables.Single(member => member.Name == "rZ").Name = "rW";
            // The member rename in the project is only seen after a build and the editor's
            // Refresh, which then enables Sync in the dialog.
            _host.Build();
            Find<ToolStrip>(_view.Control, "_toolStrip").Items["_RefreshToolStripButton"].PerformClick();

            InMappingDialog("_btnOk", (dialog, members) =>
            {
                ToolStripItem sync = Find<ToolStrip>(dialog, "toolStrip1").Items["_SyncToolStripButton"];
                Assert.True(sync.Enabled);
                sync.PerformClick();
                Assert.Equal(new[] { "rX", "rY", "rW" }, RowNames(members));
                Assert.False(sync.Enabled);
            });
            // Sync removed rZ and added rW unchecked; OK stored a new checksum for the changed
            // type.
            Assert.Equal(new[] { "rX:True:ReadWrite", "rY:True:ReadWrite", "rW:False:ReadWrite" }, Members());
            Assert.NotEqual(uiChecksum, Entry().Checksum);
        }

        // Clicks the first row's details button; in the (modal) dialog it opens, runs the steps with the dialog's table and
        // presses the button. What the steps throw fails the test after the dialog is closed.
        private void InMappingDialog(string stButton, Action<VariableMappingDialog, TreeTableView> steps)
        {
            ExceptionDispatchInfo failure = null;
            // A WinForms timer ticks inside the modal dialog's message loop, so it can act while
            // the click below is still blocked.
            var timer = new Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                VariableMappingDialog dialog = Application.OpenForms.OfType<VariableMappingDialog>().FirstOrDefault();
                if (dialog == null)
                {
                    return;
                }
                // Disposed on the first tick that finds the dialog, so the steps run only once.
                timer.Dispose();
                try
                {
                    steps(dialog, Find<TreeTableView>(dialog, "_ttvVariableMapping"));
                }
                catch (Exception exception)
                {
                    failure = ExceptionDispatchInfo.Capture(exception);
                    // Cancel is pressed after a failure so the dialog still closes and the click
                    // returns; the captured failure is rethrown with its original stack
                    // afterwards.
                    stButton = "_btnCancel";
                }
                Find<Button>(dialog, stButton).PerformClick();
            };
            timer.Start();
            _types.Refresh();
            Rectangle details = _types.Nodes[0].GetBounds(1, CellBoundsPortion.Image);
            // Clicks 4 pixels inside the image of the first row's column 1, which opens the
            // dialog.
            _types.PerformClick(new Point(details.X + 4, details.Y + 4), MouseButtons.Left);
            MenuBarItem.Choose = null;
            failure?.Throw();
        }

        // Selects the type in the browser and drags it into the data type set.
        private void Drag(string stType)
        {
            var application = (TreeNodeWithName)_browser.GetModelNode(_browser.Nodes[0]);
            // The browser's top node is the application; Single throws unless exactly one of its
            // children has this name.
            TreeTableViewNode node = _browser.GetViewNode(application.Children.Single(type => type.Name == stType));
            foreach (TreeTableViewNode selected in _browser.SelectedNodes)
            {
                selected.Selected = false;
            }
            // Scrolls the row into view before it is selected and dragged.
            node.EnsureVisible(0);
            node.Selected = true;
            _browser.DragSelectedNodesTo(_types);
        }

        private static T Find<T>(Control parent, string stName) where T : Control
        {
            return (T)parent.Controls.Find(stName, true).First();
        }

        private string[] SymbolTypes()
        {
            return _editor.IecDataTypeSetToRead.AllDataTypes().Select(type => type.SymbolType).ToArray();
        }

        private UserDefDataTypeEntry Entry()
        {
            // Valid only while the set holds exactly one type; Single throws otherwise.
            return _editor.IecDataTypeSetToRead.AllDataTypes().Single();
        }

        private IEnumerable<string> Members()
        {
            // Formats each member as name:checked:access rights, the form the assertions compare.
            return _editor.IecDataTypeSetToRead.GetMemberEntriesFor(Entry()).Select(member => member.Name + ":" + member.Checked + ":" + member.AccessRights);
        }

        // The first column's text of each row shown.
        private static string[] RowNames(TreeTableView view)
        {
            // Rows in the mapping dialog are VariableMappingNode and give the member name; rows in
            // the type set give the symbol type. Any other node type fails the cast.
            return view.Nodes.Select(row => view.GetModelNode(row)).Select(node => node is VariableMappingNode member
                ? member.MemberDataTypeEntry.Name : ((IecDataTypeNode)node).DataTypeEntry.SymbolType).ToArray();
        }

        private static Point Center(TreeTableViewNode node, int nColumn)
        {
            Rectangle bounds = node.GetBounds(nColumn, CellBoundsPortion.Cell);
            // The midpoint of the whole cell, used as a right-click target.
            return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }
    }
}
