/*
 * Tests the symbol set editor's Alarms tab. The constructor opens the first symbol set editor
 * through the test host, selects the one tab page that holds an AlarmsGroupPublishingControl, and
 * finds its alarm group browser, its mapped group set and its own tool strip by control name. Each
 * test first maps groups by dragging them from the browser. It then drives keys, buttons, the
 * filter and a column header, and checks the rows shown against the editor's alarm group entry set
 * or the plug-in's stored messages. Dispose clears the static PopupMenu.Choose and closes the
 * editor form, so nothing carries over to the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.ControlsContrib.Menus;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.StandIn;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.View;
using Xunit;

namespace IecSymbolPublishing.Tests
{
    // The symbol set editor's Alarms tab (shown with the assembly version 4.6.0.0), driven through its own controls.
    public class AlarmTests : IDisposable
    {
        private readonly Host _host;
        private readonly IEditorView _view;
        private readonly IecSymbolPublishingEditor _editor;
        private readonly AlarmsGroupPublishingControl _control;
        /// <summary>
        /// _browser lists the groups that can be mapped and _groups lists those mapped into the
        /// set; "toolStrip1" is the alarm control's own bar with Sync and Export, while Refresh
        /// sits on the editor's "_toolStrip".
        /// </summary>
        private readonly TreeTableView _browser;
        private readonly TreeTableView _groups;
        private readonly ToolStrip _toolStrip;

        public AlarmTests()
        {
            _view = TestHost.OpenFirstSymbolSetEditor(out _host);
            _editor = (IecSymbolPublishingEditor)_view.Editor;
            var tabs = (TabControl)_view.Control.Controls.Find("_tabControlEditor", true).Single();
            // Picks the page by the control it holds rather than by its name; Single throws if no
            // page, or more than one, holds the alarm control.
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(page => page.Controls.OfType<AlarmsGroupPublishingControl>().Any());
            _control = tabs.SelectedTab.Controls.OfType<AlarmsGroupPublishingControl>().Single();
            _browser = Find<TreeTableView>("_ttvAlarmGroupBrowser");
            _groups = Find<TreeTableView>("_ttvAlarmGroupSet");
            _toolStrip = Find<ToolStrip>("toolStrip1");
        }

        public void Dispose()
        {
            // Choose is static, so a chooser left set by one test would answer popup menus in
            // later tests.
            PopupMenu.Choose = null;
            _view.Control.FindForm()?.Close();
        }

        [Fact]
        public void DraggingGroupsInMapsThemAndDelRemovesThem()
        {
            Drag("MotorAlarms", "MotorTemplate");
            Assert.Equal(new[] { "MotorAlarms", "MotorTemplate" }, RowNames());
            // A mapped group is stored as an entry keyed by the object guid found at its project
            // path, so row and entry are checked separately.
            Assert.True(_editor.AlarmGroupEntrySetToRead.ExistsEntry(_host.GuidAtPath("Device/Application/AlarmConfiguration/MotorAlarms")));

            _groups.Nodes[0].Selected = true;
            _groups.PerformKey(Keys.Delete);
            Assert.Equal(new[] { "MotorTemplate" }, RowNames());
            Assert.False(_editor.AlarmGroupEntrySetToRead.ExistsEntry(_host.GuidAtPath("Device/Application/AlarmConfiguration/MotorAlarms")));
        }

        [Fact]
        public void SyncDropsAGroupThatNoLongerExists()
        {
            Drag("MotorAlarms");
            // After the group leaves the project, Refresh lets the editor see that the set still
            // references it, which enables Sync.
            _host.Remove("MotorAlarms");
            Find<ToolStrip>("_toolStrip").Items["_RefreshToolStripButton"].PerformClick();
            ToolStripItem sync = _toolStrip.Items["_SyncToolStripButton"];
            Assert.True(sync.Enabled);

            sync.PerformClick();
            Assert.Empty(RowNames());
            Assert.False(sync.Enabled);
        }

        [Fact]
        public void OnlyAlarmsWhoseClassAcknowledgesAllWithACommentAreStandard()
        {
            Drag("MotorTemplate");
            var row = (AlarmGroupSetTreeTableNode)_groups.GetModelNode(_groups.Nodes[0]);
            Assert.Contains("'All'", row.GetToolTipText(0));
            // Before the alarm class changes, both the row's tooltip and a stored message starting
            // with SP0016 name the acknowledge method 'All'.
            Assert.Contains(APEnvironment.MessageStorage.GetMessages(IecSymbolPublishingMessageCategory.Instance), message => message.Text.StartsWith("SP0016") && message.Text.Contains("'All'"));

            // Changing the project's alarm class only takes effect in the editor after Refresh;
            // then the tooltip shrinks to the bare name and no SP0016 message remains.
            _host.Project.Devices[0].Applications[0].AlarmConfiguration.AlarmClasses.Single(alarmClass => alarmClass.Name == "Info").AcknowledgeMethod = AcknowledgeMethod.AllAndComment;
            Find<ToolStrip>("_toolStrip").Items["_RefreshToolStripButton"].PerformClick();
            row = (AlarmGroupSetTreeTableNode)_groups.GetModelNode(_groups.Nodes[0]);
            Assert.Equal("MotorTemplate", row.GetToolTipText(0));
            Assert.DoesNotContain(APEnvironment.MessageStorage.GetMessages(IecSymbolPublishingMessageCategory.Instance), message => message.Text.StartsWith("SP0016"));
        }

        [Fact]
        public void TheFilterWithItsColumnMenuAndAColumnClickSortTheGroups()
        {
            Drag("MotorAlarms", "MotorTemplate");

            // The match ignores case: "temp" keeps MotorTemplate.
            Find<TextBox>("_tbFilter").Text = "temp";
            Assert.Equal(new[] { "MotorTemplate" }, RowNames());
            PopupMenu.Choose = menu => menu.MenuCommands.Single(command => command.Text == Strings.MenuCommandNone);
            // Choosing None in the filter button's column menu leaves no column to match, so even
            // "temp" hides every row.
            Find<Button>("_btnFilter").PerformClick();
            Assert.Empty(RowNames());

            Find<TextBox>("_tbFilter").Text = string.Empty;
            // (5, 5) lies in the first column's header; the click reverses the alphabetical drag
            // order, putting MotorTemplate first.
            _groups.PerformClick(new System.Drawing.Point(5, 5), MouseButtons.Left);
            Assert.Equal(new[] { "MotorTemplate", "MotorAlarms" }, RowNames());
        }

        [Fact]
        public void ExportConditionIdsWritesTheFileTheUserNamesWithARowPerAlarmAndAlarmInstance()
        {
            Drag("MotorAlarms");
            string stFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // Answers the save dialog the export button opens, so the export writes to this unique
            // temporary file.
            _host.AnswerNextDialog(stFile);

            _toolStrip.Items["_ExportConditionIdsButton"].PerformClick();
            string[] rows = File.ReadAllLines(stFile);
            // The file is deleted before the assertions, so a failing assertion still leaves
            // nothing behind.
            File.Delete(stFile);
            // Skip(1) drops the header row. Only MotorAlarms is mapped, yet a MotorTemplate row
            // also appears: one row per alarm and one per alarm instance.
            Assert.Equal(new[] { "MotorAlarms(ID 1)", "MotorAlarms(ID 2)", "MotorTemplate(ID 1)" }, rows.Skip(1).Select(row => row.Split(',')[1]));
            Assert.All(rows.Skip(1), row => Assert.StartsWith("nsu=urn:symbolset:", row.Split(',').Last()));
        }

        [Fact]
        public void AFailedExportShowsAndStoresTheCodesMessage()
        {
            string stFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            _host.AnswerNextDialog(stFile);
            string stShown = null;
            // The error box is modal and blocks PerformClick; a WinForms timer still ticks inside
            // the box's message loop, so it can find the box by caption, record it and close it,
            // which lets the click return.
            var timer = new Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Text == Strings.ExportConditionId_Error);
                if (box != null)
                {
                    // Disposed as soon as the box is found, so the handler runs only once.
                    timer.Dispose();
                    stShown = box.Text;
                    box.Close();
                }
            };
            timer.Start();

            _toolStrip.Items["_ExportConditionIdsButton"].PerformClick();
            Assert.Equal(Strings.ExportConditionId_Error, stShown);
            Assert.Contains(APEnvironment.MessageStorage.GetMessages(IecSymbolPublishingMessageCategory.Instance), message => message.Text.Contains("Unsupported file format: .txt"));
            // The unsupported .txt format is refused before any file is created.
            Assert.False(File.Exists(stFile));
        }

        // Selects the alarm groups in the browser and drags them into the set.
        private void Drag(params string[] groupNames)
        {
            // Expanding creates view nodes for the group rows, which GetViewNode needs below.
            _browser.ExpandAll();
            // Clears any earlier selection, so only the named groups are dragged.
            foreach (TreeTableViewNode row in _browser.SelectedNodes)
            {
                row.Selected = false;
            }
            ITreeTableNode groups = _browser.GetModelNode(_browser.Nodes[0]).GetChild(0);
            // The groups are the children of the first child of the browser's top node; names with
            // no matching row are skipped without error.
            foreach (int nIndex in Enumerable.Range(0, groups.ChildCount).Where(i => groupNames.Contains(groups.GetChild(i).GetValue(0) as string)))
            {
                _browser.GetViewNode(groups.GetChild(nIndex)).Selected = true;
            }
            _browser.DragSelectedNodesTo(_groups);
        }

        private T Find<T>(string stName) where T : Control
        {
            // Searches the alarm control first, then the whole editor view; First throws if the
            // name is in neither.
            return (T)(_control.Controls.Find(stName, true).FirstOrDefault() ?? _view.Control.Controls.Find(stName, true).First());
        }

        private string[] RowNames()
        {
            // Names in displayed order, so the result reflects the current filter and sort.
            return _groups.Nodes.Select(row => ((AlarmGroupSetTreeTableNode)_groups.GetModelNode(row)).Name).ToArray();
        }
    }
}
