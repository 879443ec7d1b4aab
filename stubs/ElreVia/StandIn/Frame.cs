// Stand-in for the host: the frame, which opens an object's editor view (from the plug-in's editor-view factory) in a window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.StandIn
{
    internal class Frame : IFrame
    {
        // The host's standard commands Edit > Undo / Redo, which it hands to the active view.
        public static readonly Guid EditUndo = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
        public static readonly Guid EditRedo = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");

        // The open windows, each showing one editor view (its Tag).
        private readonly List<Form> _windows = new List<Form>();

        public object ActiveView { get; private set; }

        // Opens the object's editor view in a window (or brings its open window to the front): the factory of the given
        // type GUID, or else the first that accepts the object's type. The view's editor gets the object, then loads it.
        public IEditorView OpenEditorView(IMetaObjectStub mos, Guid factoryGuid, string stParameters)
        {
            Form open = _windows.FirstOrDefault(window => ViewOf(window).Editor.ProjectHandle == mos.ProjectHandle && ViewOf(window).Editor.ObjectGuid == mos.ObjectGuid);
            if (open != null)
            {
                open.Activate();
                ActiveView = ViewOf(open);
                return ViewOf(open);
            }
            IModelessEditorViewFactory factory = FindFactory(mos, factoryGuid);
            if (factory == null)
            {
                return null;
            }
            IEditorView view = factory.Create();
            view.Editor.SetObject(mos.ProjectHandle, mos.ObjectGuid);
            view.Editor.Reload();
            Show(view);
            // Libraries load lazily once the project is open and an editor needs the language model: the stand-in has
            // none to load, so the load completes now, after the view is shown.
            Host.Current.RaiseAfterLazyLibraryLoad();
            return view;
        }

        // False for the frame of an earlier start whose windows are still open (tests start the host many times).
        private bool IsCurrent => Host.Current.Engine.Frame == this;

        private static IEditorView ViewOf(Form window)
        {
            return (IEditorView)window.Tag;
        }

        private static IModelessEditorViewFactory FindFactory(IMetaObjectStub mos, Guid factoryGuid)
        {
            Type wanted = ComponentModel.Singleton.FindPlugInType(factoryGuid);
            IObject obj = Host.Current.Objects.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid).Object;
            Type[] embeddedTypes = obj.EmbeddedObjects.Select(embedded => embedded.GetType()).ToArray();
            return Host.PlugInInstances<IModelessEditorViewFactory>()
                .FirstOrDefault(factory => (factoryGuid == Guid.Empty || factory.GetType() == wanted) && factory.AcceptsObjectType(mos.ObjectType, embeddedTypes));
        }

        // The window: the view's control, with the host's menu (File > Close, Edit > Undo/Redo to the view, Online > Login/Logout).
        private void Show(IEditorView view)
        {
            var window = new Form { Text = view.Caption, Tag = view, Size = new Size(1100, 700), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            if (view.SmallIcon != null)
            {
                window.Icon = view.SmallIcon;
            }
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Close", null, (sender, e) => window.Close());
            var edit = new ToolStripMenuItem("Edit");
            var undo = new ToolStripMenuItem("Undo", null, (sender, e) => ExecuteStandardCommand(view, EditUndo)) { ShortcutKeys = Keys.Control | Keys.Z };
            var redo = new ToolStripMenuItem("Redo", null, (sender, e) => ExecuteStandardCommand(view, EditRedo)) { ShortcutKeys = Keys.Control | Keys.Y };
            edit.DropDownItems.AddRange(new ToolStripItem[] { undo, redo });
            edit.DropDownOpening += (sender, e) =>
            {
                undo.Enabled = view.CanExecuteStandardCommand(EditUndo);
                redo.Enabled = view.CanExecuteStandardCommand(EditRedo);
            };
            var online = new ToolStripMenuItem("Online");
            online.DropDownItems.Add("Login", null, (sender, e) => Host.Current.Login());
            online.DropDownItems.Add("Logout", null, (sender, e) => Host.Current.Logout());
            menu.Items.AddRange(new ToolStripItem[] { file, edit, online });
            view.Control.Dock = DockStyle.Fill;
            window.Controls.Add(view.Control);
            window.Controls.Add(menu);
            window.MainMenuStrip = menu;
            window.Activated += (sender, e) => ActiveView = view;
            window.FormClosing += (sender, e) =>
            {
                if (IsCurrent)
                {
                    view.Editor.Save(true);
                }
            };
            window.FormClosed += (sender, e) =>
            {
                _windows.Remove(window);
                if (ActiveView == view)
                {
                    ActiveView = null;
                }
                if (_windows.Count == 0)
                {
                    Application.Idle -= SaveEditors;
                }
            };
            if (_windows.Count == 0)
            {
                Application.Idle += SaveEditors;
            }
            _windows.Add(window);
            ActiveView = view;
            window.Show();
        }

        // The editors keep the object they change until the host has them save it: it does so whenever the user is idle
        // (and when a window closes), so builds and other views see the changes; then it shows the caption anew.
        private void SaveEditors(object sender, EventArgs e)
        {
            if (!IsCurrent)
            {
                return;
            }
            foreach (Form window in _windows)
            {
                ViewOf(window).Editor.Save(false);
                window.Text = ViewOf(window).Caption;
            }
        }

        // What the host's Edit > Undo / Redo do: the view runs the command when it can.
        public static void ExecuteStandardCommand(IEditorView view, Guid commandGuid)
        {
            if (view.CanExecuteStandardCommand(commandGuid))
            {
                view.ExecuteStandardCommand(commandGuid);
            }
        }
    }
}
