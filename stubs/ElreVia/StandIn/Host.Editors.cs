// Stand-in for the host: opening an object's editor in a window, online login/logout, and deleting from the project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        // With the switch --close-editors-after=SECONDS a window opened by "open" closes itself that long after it is shown.
        private const string CloseEditorsAfterSwitch = "close-editors-after=";

        static partial void AddEditorActions(Dictionary<string, HostAction> actions)
        {
            actions["open"] = new HostAction("open OBJECTPATH-or-NAME", 1, (host, arguments) => host.OpenAndWait(arguments[0]));
            actions["login"] = new HostAction("login", 0, (host, arguments) => host.Login());
            actions["logout"] = new HostAction("logout", 0, (host, arguments) => host.Logout());
            actions["remove"] = new HostAction("remove OBJECTPATH-or-NAME | POU.VAR", 1, (host, arguments) => host.Remove(arguments[0]));
        }

        // What the user deletes in the project while editors are open (they see it after their Refresh): an object of the
        // project tree ("MotorAlarms"), with its declaration when it is a POU, GVL or DUT; or a variable declaration
        // ("ST_Point.rZ"). The language model is rebuilt from the project.
        public void Remove(string stName)
        {
            string[] names = stName.Split('.');
            if (names.Length == 2 && FindDeclaration(names[0], out _, out _, out PouData pou)
                && pou.Variables.RemoveAll(variable => variable.Name.Equals(names[1], StringComparison.OrdinalIgnoreCase)) > 0)
            {
                PrecompileModel.Load(Project);
                Out.WriteLine("Removed the declaration " + stName);
                return;
            }
            Guid objectGuid = names.Length == 1 ? FindObject(stName) : Guid.Empty;
            if (objectGuid == Guid.Empty)
            {
                Out.WriteLine("remove: there is no object or variable " + stName);
                return;
            }
            PouData declaration = (Objects.GetObjectToRead(ProjectHandle, objectGuid).Object as PouObject)?.Data;
            if (!Objects.RemoveObject(ProjectHandle, objectGuid))
            {
                Out.WriteLine("remove: a plug-in keeps " + stName);
                return;
            }
            if (declaration != null)
            {
                Project.Devices.SelectMany(device => device.Applications).ToList()
                    .ForEach(application => new[] { application.Pous, application.Gvls, application.Duts }.ToList().ForEach(list => list.Remove(declaration)));
                PrecompileModel.Load(Project);
            }
            Out.WriteLine("Removed " + stName);
        }

        // Opens the object's editor view in a window of the frame; the object is given by its path or by its name.
        public IEditorView OpenEditor(string stObjectPathOrName)
        {
            Guid objectGuid = FindObject(stObjectPathOrName);
            if (objectGuid == Guid.Empty)
            {
                Out.WriteLine("open: there is no object " + stObjectPathOrName);
                return null;
            }
            IMetaObjectStub stub = Objects.GetMetaObjectStub(ProjectHandle, objectGuid);
            IEditorView view = Engine.Frame.OpenEditorView(stub, Guid.Empty, null);
            if (view == null)
            {
                Out.WriteLine("open: the plug-in offers no editor for " + stObjectPathOrName);
            }
            return view;
        }

        // The "open" action: the window stays until the user closes it (or the --close-editors-after time is over).
        private void OpenAndWait(string stObjectPathOrName)
        {
            IEditorView view = OpenEditor(stObjectPathOrName);
            if (view == null)
            {
                return;
            }
            Form window = view.Control.FindForm();
            Out.WriteLine("Opened \"" + window.Text + "\" in a window; close it to go on");
            string stSeconds = Switches.Where(s => s.StartsWith(CloseEditorsAfterSwitch)).Select(s => s.Substring(CloseEditorsAfterSwitch.Length)).FirstOrDefault();
            if (stSeconds != null)
            {
                var timer = new Timer { Interval = (int)(double.Parse(stSeconds, CultureInfo.InvariantCulture) * 1000) };
                timer.Tick += (sender, e) =>
                {
                    timer.Dispose();
                    window.Close();
                };
                timer.Start();
            }
            Application.Run(window);
            Out.WriteLine("Closed \"" + window.Text + "\"");
        }

        // The object at the path ("Device/Application/PLC_PRG"), else the first object in tree order with that name (IEC
        // names ignore case); Guid.Empty when there is none.
        private Guid FindObject(string stPathOrName)
        {
            return stPathOrName.Contains("/") ? GuidAtPath(stPathOrName)
                : Objects.GetDescendants(Guid.Empty).FirstOrDefault(metaObject => metaObject.Name.Equals(stPathOrName, StringComparison.OrdinalIgnoreCase))?.ObjectGuid ?? Guid.Empty;
        }

        // The host's Edit > Undo / Redo: they go to the active editor view.
        public void Undo()
        {
            Frame.ExecuteStandardCommand((IEditorView)Engine.Frame.ActiveView, Frame.EditUndo);
        }

        public void Redo()
        {
            Frame.ExecuteStandardCommand((IEditorView)Engine.Frame.ActiveView, Frame.EditRedo);
        }

        // Online login / logout of the project's active application.
        public void Login()
        {
            OnlineManager.Login(Engine.PrimaryProject.ActiveApplication);
            Out.WriteLine("Logged in to the application");
        }

        public void Logout()
        {
            OnlineManager.Logout(Engine.PrimaryProject.ActiveApplication);
            Out.WriteLine("Logged out of the application");
        }
    }
}
