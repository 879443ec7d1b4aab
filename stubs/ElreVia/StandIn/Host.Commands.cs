// Stand-in for the host: the browser selection, the plug-in's commands (context menu and batch) and the scripting interface.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.BrowserCommands;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        private static readonly string[] ScriptActions = { "add-symbol", "change-symbol-type", "user-management", "nodeid-as-string" };

        static partial void AddCommandActions(Dictionary<string, HostAction> actions)
        {
            actions["select"] = new HostAction("select POU[.VAR]", 1, (host, arguments) => host.Select(arguments[0]));
            actions["answer"] = new HostAction("answer ENTRY", 1, (host, arguments) => host.AnswerNextDialog(arguments[0]));
            actions["command"] = new HostAction("command NAME", 1, (host, arguments) => host.RunContextMenuCommand(arguments[0]));
            actions["batch"] = new HostAction("batch WORD... -- ARG...", -1, (host, arguments) => host.RunBatch(arguments));
            actions["script"] = new HostAction("script ACTION ARG...", -1, (host, arguments) => host.RunScript(arguments));
            // The editor windows commands open stay open: the host closes them when it ends (Mono fails finalizing open ones).
            AppDomain.CurrentDomain.ProcessExit += CloseWindows;
        }

        // Selects a POU or one of its variables of the active application in the browser.
        public void Select(string stIdentifier)
        {
            var browser = SharedService<BrowserCommandHelper>(typeof(IBrowserCommandHelper3));
            if (browser.Select(Engine.PrimaryProject.ActiveApplication, stIdentifier))
            {
                Out.WriteLine("Selected " + stIdentifier);
            }
            else
            {
                Out.WriteLine("select: the application has no POU or variable " + stIdentifier);
            }
        }

        // Runs a plug-in command (by its class name or its menu text) as its context menu entry does: only when the menu shows
        // it enabled; it gathers its arguments itself (a dialog may ask) and runs with them.
        public void RunContextMenuCommand(string stName)
        {
            IStandardCommand command = PlugInInstances<IStandardCommand>()
                .FirstOrDefault(candidate => candidate.GetType().Name.Equals(stName, StringComparison.OrdinalIgnoreCase)
                    || candidate.Name.Equals(stName, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                Out.WriteLine("command: the plug-in has no command " + stName);
                return;
            }
            if (!command.IsVisible(true))
            {
                Out.WriteLine("command: the context menu does not show \"" + command.Name + "\"");
                return;
            }
            if (!command.Enabled)
            {
                Out.WriteLine("command: \"" + command.Name + "\" is disabled in the context menu");
                return;
            }
            Out.WriteLine("Context menu: \"" + command.Name + "\"");
            string[] arguments = command.CreateBatchArguments();
            if (arguments == null)
            {
                Out.WriteLine("\"" + command.Name + "\" gave no arguments: nothing done");
                return;
            }
            Execute(command, arguments);
        }

        // The host's batch interface: the command whose BatchCommand words are the words before "--", with the words after it.
        public void RunBatch(string[] words)
        {
            string[] commandWords = words.TakeWhile(word => word != "--").ToArray();
            string[] arguments = words.Skip(commandWords.Length + 1).ToArray();
            ICommand command = Engine.FindBatchCommand(commandWords);
            if (command == null)
            {
                Out.WriteLine("batch: no command \"" + string.Join(" ", commandWords) + "\"");
                return;
            }
            Execute(command, arguments);
        }

        // Like the host, shows what a command throws in a message box.
        private void Execute(ICommand command, string[] arguments)
        {
            Out.WriteLine("Running \"" + string.Join(" ", command.BatchCommand) + "\" with " + string.Join(" ", arguments.Select(argument => "\"" + argument + "\"")));
            try
            {
                command.ExecuteBatch(arguments);
                // The focus goes back to where the command was given: an editor view it worked in saves its object.
                (Engine.Frame.ActiveView as IEditorView)?.Editor.Save(false);
                Out.WriteLine("\"" + string.Join(" ", command.BatchCommand) + "\" done");
            }
            catch (Exception exception)
            {
                MessageService.Show("Error", exception.Message);
            }
        }

        // The next modal dialog the plug-in shows (a command's or an editor's) is answered through its own controls by a timer
        // of the message loop it runs in (until a later start of the host): in a file dialog ENTRY is typed as the file name
        // (its editable list) and its accept button pressed; in another dialog ENTRY is picked in its list and its OK button
        // pressed (Cancel when no entry has that text). Without an answer the user answers the dialog in its window.
        public void AnswerNextDialog(string stAnswer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                if (Current == this && dialog == null)
                {
                    return;
                }
                timer.Dispose();
                if (Current == this)
                {
                    Button button = FillIn(dialog, stAnswer, out string stDone);
                    Out.WriteLine("Dialog \"" + dialog.Text + "\": " + stDone + ", pressed " + button.Text.Replace("&", string.Empty));
                    button.PerformClick();
                }
            };
            timer.Start();
        }

        // Fills the answer into the dialog; the button to press.
        private static Button FillIn(Form dialog, string stAnswer, out string stDone)
        {
            List<Control> controls = ControlsOf(dialog).ToList();
            ComboBox fileName = controls.OfType<ComboBox>().FirstOrDefault(box => box.DropDownStyle == ComboBoxStyle.DropDown);
            if (fileName != null)
            {
                fileName.Text = stAnswer;
                stDone = "typed \"" + stAnswer + "\"";
                return (Button)dialog.AcceptButton;
            }
            ComboBox list = controls.OfType<ComboBox>().FirstOrDefault();
            int nIndex = list == null ? -1 : list.Items.Cast<object>().ToList().FindIndex(item => item.ToString() == stAnswer);
            if (nIndex >= 0)
            {
                list.SelectedIndex = nIndex;
            }
            stDone = (nIndex >= 0 ? "picked \"" : "no entry \"") + stAnswer + "\"";
            DialogResult result = nIndex >= 0 ? DialogResult.OK : DialogResult.Cancel;
            return controls.OfType<Button>().First(candidate => candidate.DialogResult == result);
        }

        private static void CloseWindows(object sender, EventArgs e)
        {
            foreach (Form window in Application.OpenForms.Cast<Form>().ToList())
            {
                window.Close();
            }
        }

        private static IEnumerable<Control> ControlsOf(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(ControlsOf(child)));
        }

        // The scripting interface of the plug-in's test automation service, on a symbol set given by its name or path:
        // add-symbol SET PATH, change-symbol-type SET SYMBOL TYPE, user-management SET true|false, nodeid-as-string SET true|false.
        // Like a script, it takes the object to modify, lets the service change it and stores it.
        public void RunScript(string[] words)
        {
            string stAction = words.FirstOrDefault();
            string[] arguments = words.Skip(1).ToArray();
            if (!ScriptActions.Contains(stAction) || arguments.Length != (stAction == "change-symbol-type" ? 3 : 2))
            {
                Out.WriteLine("script: one of add-symbol SET PATH | change-symbol-type SET SYMBOL TYPE | user-management SET true|false | nodeid-as-string SET true|false");
                return;
            }
            Guid setGuid = FindObject(arguments[0]);
            if (setGuid == Guid.Empty)
            {
                Out.WriteLine("script: there is no object " + arguments[0]);
                return;
            }
            ITestAutomationSupportService2 service = PlugInInstances<ITestAutomationSupportService2>().First();
            IMetaObject metaObject = Objects.GetObjectToModify(ProjectHandle, setGuid);
            try
            {
                switch (stAction)
                {
                    case "add-symbol":
                        service.AddSymbol(metaObject, arguments[1]);
                        break;
                    case "change-symbol-type":
                        service.ChangeSymbolType(metaObject, arguments[1], arguments[2]);
                        break;
                    case "user-management":
                        service.UseUsermanagmentForAccessRights(metaObject, bool.Parse(arguments[1]));
                        break;
                    default:
                        service.NodeIdAsString(metaObject, bool.Parse(arguments[1]));
                        break;
                }
                Objects.SetObject(metaObject, true, null);
                Out.WriteLine("script " + string.Join(" ", words) + ": done");
            }
            catch (Exception exception)
            {
                MessageService.Show("Error", "script " + stAction + ": " + exception.Message);
            }
        }
    }
}
