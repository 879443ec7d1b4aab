/*
 * Shows a context menu at a point in a tree table view and returns the button the user clicked, or
 * null. The menu has a set-access-rights entry with one sub-item per right from AllItems, each
 * tagged with its EAccessRight, followed by any extra items the caller passes. When the clicked
 * button carries an access-right tag, the listener applies that right here; any other click is
 * only returned to the caller.
 */
using TD.SandBar;
using ELREVIA.IecSymbolPublishing.Domain;
using _3S.ElreVia;
using _3S.ElreVia.Controls.Controls;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.AccessRights
{
    internal class AccessRightsContextMenuBuilder
    {
        internal MenuButtonItem DisplayContextMenu(TreeTableView ttv, Point pt, IViewListenerSupportsAccessRightsContextMenu viewListener, IEnumerable<ToolbarItemBase> additionalMenuButtonItems = null)
        {
            // Initialize return value
            MenuButtonItem clickedMenuButton = null;
            MenuBar menuBar = new MenuBar();

            // The root

            MenuBarItem barItem = new MenuBarItem(string.Empty);

            // Access rights item

            MenuButtonItem accessRightsMenuButton = new MenuButtonItem(Strings.SetAccessRightsMenuItemText);
            // The parent entry shows the icon of the right reported by GetUniqueAccessRight. A
            // value with no icon in the table leaves the icon null.
            accessRightsMenuButton.Icon = AccessRightComboBoxItem.GetIcon(viewListener.GetUniqueAccessRight());
            barItem.Items.Add(accessRightsMenuButton);

            // Sub items

            foreach (AccessRightComboBoxItem accessRight in AccessRightComboBoxItem.AllItems)
            {
                MenuButtonItem menuButton = new MenuButtonItem(accessRight.Text);
                // The enum in Tag is how the click handling below tells access-right choices apart
                // from the caller's additional items.
                menuButton.Tag = accessRight.AccessRight;
                menuButton.Enabled = true;
                menuButton.BeginGroup = false;
                menuButton.Icon = accessRight.Icon;
                accessRightsMenuButton.Items.Add(menuButton);
            }

            // Additional items

            if (additionalMenuButtonItems != null)
            {
                // The extra items follow the access-rights entry at the root level, in the order
                // the caller gives them.
                barItem.Items.AddRange(additionalMenuButtonItems.ToArray());
            }

            // Show root item

            menuBar.Items.Add(barItem);
            clickedMenuButton = barItem.Show(ttv, pt);

            // Handle user's choice

            if (clickedMenuButton?.Tag is EAccessRight)
            {
                // Redrawing of the view is held off while the listener applies the chosen right
                // and is resumed afterwards.
                ttv.BeginUpdate();
                viewListener.SetAccessRights((EAccessRight)clickedMenuButton.Tag);
                ttv.EndUpdate();
            }

            return clickedMenuButton;
        }
    }
}
