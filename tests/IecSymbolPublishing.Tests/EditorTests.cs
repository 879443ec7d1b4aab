/*
 * Drives the symbol set editor through its real WinForms controls in a host window. The
 * constructor opens a fresh host and editor for each test and looks up the precompile tree (the
 * drag source) and the symbol tree (the drop target). Dispose closes the window and clears the
 * static menu-choice hooks. Helpers turn names, rows and columns into control lookups, drags and
 * clicks at computed cell points. Assertions read either the editor's symbol set (SymbolNames, in
 * model order) or the rows the symbol tree shows (RowNames, after any filter or sort).
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.ControlsContrib.Menus;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using TD.SandBar;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    // The symbol set's editor as the frame opens it in a window, driven through its own controls.
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Returned through the out parameter of the opening helper; tests use it for Undo, Redo,
        /// Build, Login and project edits.
        /// </summary>
        private readonly Host _host;
        private readonly IEditorView _view;
        private readonly IecSymbolPublishingEditor _editor;
        /// <summary>
        /// The tree of compiled application variables that Drag selects from; link clicks in the
        /// symbol tree change its selection.
        /// </summary>
        private readonly TreeTableView _precompile;
        private readonly TreeTableView _symbols;

        public EditorTests()
        {
            // Opens the first symbol set's editor in a window and hands back both the view and the
            // host that owns the project.
            _view = TestHost.OpenFirstSymbolSetEditor(out _host);
            _editor = (IecSymbolPublishingEditor)_view.Editor;
            _precompile = Find<TreeTableView>("_ttvPrecompileSet");
            _symbols = Find<TreeTableView>("_ttvSymbolSet");
        }

        /// <summary>
        /// Runs after every test, including tests that already closed the window themselves.
        /// </summary>
        public void Dispose()
        {
            // Choose is static, so an answer left from one test would pick items in the next
            // test's menus; both hooks are cleared.
            MenuBarItem.Choose = null;
            PopupMenu.Choose = null;
            // The ?. skips Close when FindForm returns null, because some tests close the form
            // before Dispose runs.
            _view.Control.FindForm()?.Close();
        }

        [Fact]
        public void DraggingVariablesIntoTheSetAddsThemAndTheirTypesAndDelRemovesThem()
        {
            // stPosition is of type ST_Point, so dropping it must also put ST_Point into the data
            // type set, as the next assertions check.
            Drag("PLC_PRG", "stPosition");
            Drag("GVL", "gdiCycles");

            Assert.Equal(new[] { "stPosition", "gdiCycles" }, SymbolNames());
            Assert.Contains(_editor.IecDataTypeSetToRead.AllDataTypes(), type => type.SymbolType == "ST_Point");

            // Delete acts on the selected rows, so the first row (stPosition) is selected before
            // the key is sent to the symbol tree.
            Row(0).Selected = true;
            _symbols.PerformKey(Keys.Delete);
            Assert.Equal(new[] { "gdiCycles" }, SymbolNames());
        }

        [Fact]
        public void TheOptionCheckBoxesChangeTheObjectAndTheHostsUndoAndRedoGoToTheEditor()
        {
            // The checkbox is hosted in a tool strip item, so the item is cast to reach its inner
            // CheckBox.
            var nodeIdAsString = (ToolStripCheckBox)Find<ToolStrip>("_toolStrip").Items["_nodeIdAsStringCheckBox"];
            nodeIdAsString.CheckBox.Checked = true;
            Drag("PLC_PRG", "iCounter");

            // Undo goes in reverse order: the first Undo removes the drag, the second takes back
            // the option change.
            _host.Undo();
            Assert.Empty(SymbolNames());
            _host.Undo();
            Assert.False(SymbolSetObject().NodeIdAsString);
            _host.Redo();
            Assert.True(SymbolSetObject().NodeIdAsString);
            // After Redo the checkbox is checked again, so the toolbar follows the object and not
            // only the click.
            Assert.True(nodeIdAsString.CheckBox.Checked);
        }

        [Fact]
        public void CellEditorsRenameAndSetAccessRightsAndSoDoesTheContextMenu()
        {
            Drag("PLC_PRG", "iCounter");

            // BeginEdit places an in-place editor inside the symbol tree; the single TextBox child
            // found below is that editor.
            Row(0).BeginEdit(IecSymbolSetTreeTableModel.COLUMNIDX_NAME);
            _symbols.Controls.OfType<TextBox>().Single().Text = "Counter";
            // EndEdit with true commits the typed text as the new name.
            Row(0).EndEdit(IecSymbolSetTreeTableModel.COLUMNIDX_NAME, true);
            Row(0).BeginEdit(IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS);
            ComboBox comboBox = _symbols.Controls.OfType<ComboBox>().Single();
            // The combo box item is picked by its display text, because its items are not compared
            // by value here.
            comboBox.SelectedItem = comboBox.Items.Cast<object>().Single(item => item.ToString() == "Write");
            Row(0).EndEdit(IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS, true);
            Assert.Equal(new[] { "Counter" }, SymbolNames());
            Assert.Equal(EAccessRight.Write, _editor.IecSymbolSetToRead.All().Single().AccessRights);

            // The answer looks one level below the top menu items for the entry whose Tag is
            // EAccessRight.Read; the next right-click shows the menu this hook answers.
            MenuBarItem.Choose = menu => menu.Items.OfType<MenuButtonItem>().SelectMany(item => item.Items.OfType<MenuButtonItem>())
                .First(item => EAccessRight.Read.Equals(item.Tag));
            Row(0).Selected = true;
            // A right-click on the selected row's name cell opens the context menu, and the hook
            // picks Read from it.
            _symbols.PerformClick(Center(Row(0), IecSymbolSetTreeTableModel.COLUMNIDX_NAME), MouseButtons.Right);
            Assert.Equal(EAccessRight.Read, _editor.IecSymbolSetToRead.All().Single().AccessRights);
        }

        [Fact]
        public void TheFilterWithItsColumnMenuAndAColumnClickSortTheRowsShown()
        {
            Drag("PLC_PRG", "iCounter");
            Drag("GVL", "gdiCycles");
            Drag("PLC_PRG", "bEnable");

            // The filter applies as soon as the text changes; only the GVL variable stays among
            // the shown rows, while the set still holds all three.
            Find<TextBox>("_tbFilter").Text = "GVL.";
            Assert.Equal(new[] { "gdiCycles" }, RowNames());
            PopupMenu.Choose = menu => menu.MenuCommands.Single(command => command.Text == Strings.ttv_FullPath_ColumnHeader);
            // With the Full path command chosen from the filter button's menu, the same text no
            // longer matches any row.
            Find<Button>("_btnFilter").PerformClick();
            Assert.Empty(RowNames());

            Find<TextBox>("_tbFilter").Text = string.Empty;
            // The point (5, 5) lies in the header of the first column, so the click sorts; the
            // first click sorts ascending by name and the second reverses it.
            _symbols.PerformClick(new Point(5, 5), MouseButtons.Left);
            Assert.Equal(new[] { "bEnable", "gdiCycles", "iCounter" }, RowNames());
            _symbols.PerformClick(new Point(5, 5), MouseButtons.Left);
            Assert.Equal(new[] { "iCounter", "gdiCycles", "bEnable" }, RowNames());
        }

        [Fact]
        public void LinksJumpToThePrecompileTreeAndTheDataTypesTabAndBackReturns()
        {
            Drag("PLC_PRG", "stPosition");
            Drag("PLC_PRG", "iCounter");

            // Row 1 is iCounter; its full path link selects that variable in the precompile tree.
            ClickLink(Row(1), IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH);
            Assert.Equal("iCounter", ((TreeNodeWithName)_precompile.GetModelNode(_precompile.SelectedNodes.Single())).Name);
            // Clicking the symbol type cell of stPosition opens a link label editor in the cell;
            // its link is clicked near the left edge, at mid height.
            _symbols.PerformClick(Center(Row(0), IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE), MouseButtons.Left);
            LinkLabelControl symbolTypeEditor = _symbols.Controls.Find("_linkLabelControl", true).Single() as LinkLabelControl;
            symbolTypeEditor.PerformClick(new Point(5, symbolTypeEditor.Height / 2));
            Assert.Equal("_tabPageDataTypeEditor", Find<TabControl>("_tabControlEditor").SelectedTab.Name);

            // Back undoes the jump to the data types tab.
            Find<ToolStrip>("_toolStrip").Items["_NavigateBackButton"].PerformClick();
            Assert.Equal("_tabPageSymbolEditor", Find<TabControl>("_tabControlEditor").SelectedTab.Name);

            // A new jump after going back replaces the entries ahead, so Back returns to where the user came from.
            ClickLink(Row(0), IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH);
            Find<ToolStrip>("_toolStrip").Items["_NavigateBackButton"].PerformClick();
            Assert.Equal("_tabPageSymbolEditor", Find<TabControl>("_tabControlEditor").SelectedTab.Name);
            // iCounter, not stPosition, is still selected, so Back also undid the second jump's
            // selection in the precompile tree.
            Assert.Equal("iCounter", ((TreeNodeWithName)_precompile.GetModelNode(_precompile.SelectedNodes.Single())).Name);
        }

        [Fact]
        public void AfterAProjectChangeRefreshShowsHintsAndSyncAppliesTheChange()
        {
            Drag("PLC_PRG", "iCounter");
            // The variable's type is changed in the project model, and Build makes the change
            // visible to the editor's refresh.
            _host.Project.Devices[0].Applications[0].Pous.Single(pou => pou.Name == "PLC_PRG").Variables.Single(variable => variable.Name == "iCounter").Type = "DINT";
            _host.Build();

            // Refresh only marks differences: the IEC type cell gets a tooltip hint and Sync
            // becomes enabled, but the set keeps the old type until Sync.
            Find<ToolStrip>("_toolStrip").Items["_RefreshToolStripButton"].PerformClick();
            var node = (IecSymbolSetNode)_symbols.GetModelNode(Row(0));
            Assert.NotEmpty(node.GetToolTipText(IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE));
            // Sync sits on the strip named toolStrip1, not on _toolStrip where Refresh is.
            ToolStripItem sync = Find<ToolStrip>("toolStrip1").Items["_SyncToolStripButton"];
            Assert.True(sync.Enabled);

            sync.PerformClick();
            Assert.Equal("DINT", _editor.IecSymbolSetToRead.All().Single().IecType.ToString());
            // With no difference left, Sync is disabled again.
            Assert.False(sync.Enabled);
        }

        [Fact]
        public void SyncOfARemovedVariableIsOneStepThatUndoTakesBackAndRedoAppliesAgain()
        {
            Drag("PLC_PRG", "iCounter");
            Drag("PLC_PRG", "bEnable");
            // The variable is removed from the project, so Refresh reports it and Sync drops it
            // from the set.
            _host.Remove("PLC_PRG.iCounter");
            Find<ToolStrip>("_toolStrip").Items["_RefreshToolStripButton"].PerformClick();

            Find<ToolStrip>("toolStrip1").Items["_SyncToolStripButton"].PerformClick();
            Assert.Equal(new[] { "bEnable" }, SymbolNames());
            _host.Undo();
            Assert.Equal(new[] { "iCounter", "bEnable" }, SymbolNames());
            // Undo restores both the set and the shown rows in their original order, not only the
            // model.
            Assert.Equal(new[] { "iCounter", "bEnable" }, RowNames());
            _host.Redo();
            Assert.Equal(new[] { "bEnable" }, SymbolNames());
        }

        [Fact]
        public void TheResultsTabCountsThePublishedTagsAndItsLinkGeneratesCodeFromTheSavedSet()
        {
            Drag("PLC_PRG", "stPosition");
            Find<TabControl>("_tabControlEditor").SelectedTab = Find<TabPage>("_tabPageResults");
            // The exported symbol count is read from the Results tab's text box after that tab is
            // selected.
            Assert.Equal("4", Find<TextBox>("_tbExportedSymbols").Text);

            // Raising Idle lets idle-time handlers run before GenerateCode is called through the
            // presenter's listener interface.
            Application.RaiseIdle(EventArgs.Empty);
            ((IResultViewListener)_editor.ResultPresenter).GenerateCode();
            // The generated code lands in the host's output and takes the address of the published
            // variable.
            Assert.Contains("ADR(PLC_PRG.stPosition)", _host.Out.ToString());
        }

        [Fact]
        public void EachChangeIsCheckedIntoTheMessagesAndTheTabsShowTheWorstHint()
        {
            Drag("PLC_PRG", "stPosition");
            TabControl tabs = Find<TabControl>("_tabControlEditor");
            tabs.SelectedTab = Find<TabPage>("_tabPageDataTypeEditor");
            TreeTableView dataTypes = Find<TreeTableView>("_ttvDataTypeSet");
            // The first data type row is ST_Point, which stPosition still needs, so deleting it
            // leaves the set invalid.
            dataTypes.Nodes[0].Selected = true;
            dataTypes.PerformKey(Keys.Delete);
            tabs.SelectedTab = Find<TabPage>("_tabPageSymbolEditor");

            IMessage[] messages = APEnvironment.MessageStorage.GetMessages(IecSymbolPublishingMessageCategory.Instance);
            Assert.Contains(messages, message => message.Text.StartsWith("SP0000") && message.Severity == Severity.Error);
            // The Symbols tab's image index changes to show the error hint.
            Assert.Equal(1, Find<TabPage>("_tabPageSymbolEditor").ImageIndex);

            // Undo brings the data type back, and the revalidation removes every error message of
            // the category.
            _host.Undo();
            Assert.DoesNotContain(APEnvironment.MessageStorage.GetMessages(IecSymbolPublishingMessageCategory.Instance), message => message.Severity == Severity.Error);
        }

        [Fact]
        public void TheEditorLocksWhileTheApplicationIsLoggedIn()
        {
            _host.Login();
            // Login disables the whole editor control; Logout enables it again.
            Assert.False(_view.Control.Enabled);
            _host.Logout();
            Assert.True(_view.Control.Enabled);
        }

        [Fact]
        public void AnEditorOpenedWhileTheApplicationIsLoggedInStartsLocked()
        {
            // The constructor's editor is closed first so that the editor opened after Login is a
            // new one.
            _view.Control.FindForm().Close();
            _host.Login();
            IEditorView view = _host.OpenEditor(StringsOpcUa.FirstSymbolSetDefaultName);
            Assert.False(view.Control.Enabled);
            _host.Logout();
            Assert.True(view.Control.Enabled);
            view.Control.FindForm().Close();
        }

        [Fact]
        public void ClosingTheWindowSavesTheEditor()
        {
            Drag("PLC_PRG", "iCounter");

            _view.Control.FindForm().Close();
            // Close has to save: the stored object is read back through the object manager by the
            // editor's object GUID, not through the editor.
            var stored = (IecSymbolPublishingObject)APEnvironment.ObjectMgr.GetObjectToRead(Host.ProjectHandle, _editor.ObjectGuid).Object;
            Assert.Equal("iCounter", stored.IecSymbolSet.All().Single().Name);
        }

        // The control of that name; names the Symbols tab and the Data types tab share are taken from the Symbols tab.
        private T Find<T>(string stName) where T : Control
        {
            Control[] found = _view.Control.Controls.Find(stName, true);
            // Zero matches also take the fallback path; inside the inner control the name must
            // then be unique, or Single throws.
            return (T)(found.Length == 1 ? found[0] : _view.Control.Controls.Find("_iecSymbolPublishingControl", true).Single().Controls.Find(stName, true).Single());
        }

        private IecSymbolPublishingObject SymbolSetObject()
        {
            return (IecSymbolPublishingObject)_editor.GetObjectToRead().Object;
        }

        // Selects the variable in the precompile tree and drags it into the symbol set.
        private void Drag(string stPou, string stVariable)
        {
            // The first node of the precompile tree is the application; its children are POUs and
            // theirs are variables, and Single throws if a name is missing or appears twice.
            var application = (TreeNodeWithName)_precompile.GetModelNode(_precompile.Nodes[0]);
            TreeNodeWithName variable = application.Children.Single(node => node.Name == stPou).Children.Single(node => node.Name == stVariable);
            // Earlier selections are cleared so that only this variable is dragged.
            foreach (TreeTableViewNode selected in _precompile.SelectedNodes)
            {
                selected.Selected = false;
            }
            TreeTableViewNode viewNode = _precompile.GetViewNode(variable);
            // The row is scrolled into view before it is selected and dragged.
            viewNode.EnsureVisible(0);
            viewNode.Selected = true;
            // Moves every selected precompile row into the symbol tree, as a drop by the user
            // would.
            _precompile.DragSelectedNodesTo(_symbols);
        }

        // Clicks the first link of the cell where it was drawn.
        private void ClickLink(TreeTableViewNode node, int nColumn)
        {
            // Refresh paints the tree first, because the link's position is only known once the
            // cell has been drawn.
            _symbols.Refresh();
            Rectangle bounds = node.GetBounds(nColumn, CellBoundsPortion.Content);
            // The click lands a fixed offset into the cell's content from its left edge, at mid
            // height, where the first link begins.
            _symbols.PerformClick(new Point(bounds.X + 12, bounds.Y + bounds.Height / 2), MouseButtons.Left);
        }

        private string[] SymbolNames()
        {
            // Names in the editor's own set, in model order, whatever the view filters or sorts.
            return _editor.IecSymbolSetToRead.All().Select(item => item.Name).ToArray();
        }

        private string[] RowNames()
        {
            // Names of the rows the symbol tree shows, so filtering and sorting change this list
            // but not SymbolNames.
            return _symbols.Nodes.Select(row => ((IecSymbolSetNode)_symbols.GetModelNode(row)).SymbolSetItem.Name).ToArray();
        }

        private TreeTableViewNode Row(int nIndex)
        {
            return _symbols.Nodes[nIndex];
        }

        private static Point Center(TreeTableViewNode node, int nColumn)
        {
            // The whole cell's bounds are used, unlike ClickLink, which aims at the content part.
            Rectangle bounds = node.GetBounds(nColumn, CellBoundsPortion.Cell);
            return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }
    }
}
