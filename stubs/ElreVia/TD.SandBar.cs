// Stand-in for `TD.SandBar`, declared from the plug-in's calls.
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.ControlsContrib.Menus;

namespace TD.SandBar
{
    public class ToolbarItemBase
    {
        public string Text { get; set; }

        public object Tag { get; set; }

        public bool Enabled { get; set; } = true;
    }

    public class ToolbarItemBaseCollection : Collection<ToolbarItemBase>
    {
    }

    public class MenuButtonItem : ToolbarItemBase
    {
        public MenuButtonItem(string stText)
        {
            Text = stText;
        }

        public bool BeginGroup { get; set; }

        public Icon Icon { get; set; }

        public ToolbarItemBaseCollection Items { get; } = new ToolbarItemBaseCollection();
    }

    public class MenuBarItem : ToolbarItemBase
    {
        public MenuBarItem(string stText)
        {
            Text = stText;
        }

        public ToolbarItemBaseCollection Items { get; } = new ToolbarItemBaseCollection();

        // Stand-in only, for automation: when set, Show does not open the menu but returns the item this picks (or null).
        public static System.Func<MenuBarItem, MenuButtonItem> Choose { get; set; }

        // Shows the items as a context menu, waits until it closes and returns the clicked item (or null).
        public MenuButtonItem Show(Control control, Point position)
        {
            if (Choose != null)
            {
                return Choose(this);
            }
            MenuButtonItem clicked = null;
            using (var menu = new ContextMenuStrip())
            {
                AddItems(menu.Items, Items, item => clicked = item);
                menu.Show(control, position);
                menu.WaitUntilClosed();
            }
            return clicked;
        }

        private static void AddItems(ToolStripItemCollection target, IEnumerable<ToolbarItemBase> items, System.Action<MenuButtonItem> onClick)
        {
            foreach (MenuButtonItem item in items.OfType<MenuButtonItem>())
            {
                if (item.BeginGroup && target.Count > 0)
                {
                    target.Add(new ToolStripSeparator());
                }
                var menuItem = new ToolStripMenuItem(item.Text, item.Icon?.ToBitmap()) { Enabled = item.Enabled };
                if (item.Items.Count > 0)
                {
                    AddItems(menuItem.DropDownItems, item.Items, onClick);
                }
                else
                {
                    menuItem.Click += (sender, e) => onClick(item);
                }
                target.Add(menuItem);
            }
        }
    }

    public class MenuBar
    {
        public ToolbarItemBaseCollection Items { get; } = new ToolbarItemBaseCollection();
    }
}
