// Stand-in for the host API namespace `_3S.ElreVia.ControlsContrib.Menus`, declared from the plug-in's calls.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using _3S.ElreVia.ControlsContrib.Collections;

namespace _3S.ElreVia.ControlsContrib.Menus
{
    public class MenuCommand
    {
        public MenuCommand(string stText)
        {
            Text = stText;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public bool Checked { get; set; }

        public bool Enabled { get; set; } = true;

        internal void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PopupMenu
    {
        public MenuCommandCollection MenuCommands { get; } = new MenuCommandCollection();

        // Stand-in only, for automation: when set, TrackPopup does not open the menu but clicks the command this picks (or none).
        public static Func<PopupMenu, MenuCommand> Choose { get; set; }

        // Shows the commands at the screen position, waits until the menu closes and returns the chosen command.
        public MenuCommand TrackPopup(Point screenPos)
        {
            MenuCommand chosen = null;
            if (Choose != null)
            {
                chosen = Choose(this);
                chosen?.PerformClick();
                return chosen;
            }
            using (var menu = new ContextMenuStrip())
            {
                foreach (MenuCommand command in MenuCommands)
                {
                    var item = new ToolStripMenuItem(command.Text) { Checked = command.Checked, Enabled = command.Enabled };
                    MenuCommand current = command;
                    item.Click += (sender, e) => chosen = current;
                    menu.Items.Add(item);
                }
                menu.Show(screenPos);
                menu.WaitUntilClosed();
            }
            chosen?.PerformClick();
            return chosen;
        }
    }

    internal static class ContextMenuStripExtensions
    {
        // Waits until the shown menu closes, letting the UI handle its clicks meanwhile.
        internal static void WaitUntilClosed(this ContextMenuStrip menu)
        {
            while (menu.Visible)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
