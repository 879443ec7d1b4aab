/*
 * Describes the state of the export check flag over a set of selected variable mapping nodes, for
 * use in a context menu. It records whether any node is checked and whether any is unchecked. From
 * these two facts it picks the icon for the menu item and the checked state a toggle should apply.
 * The menu item carries this description in its Tag.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.View;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class ToggleExportFlagDescription
    {
        private readonly bool _bExistsChecked;
        private readonly bool _bExistsUnchecked;

        /// <summary>
        /// Both flags are false for an empty selection, which then counts as the mixed case below.
        /// </summary>
        internal ToggleExportFlagDescription(IEnumerable<VariableMappingNode> selectedNodes)
        {
            _bExistsChecked   = selectedNodes.Any(vmn => vmn.MemberDataTypeEntry.Checked);
            _bExistsUnchecked = selectedNodes.Any(vmn => !vmn.MemberDataTypeEntry.Checked);
        }

        internal Icon Icon
        {
            get
            {
                Icon result;
                // All checked gives the checked icon and all unchecked gives the unchecked icon. A
                // mixed or empty selection gives the grayed icon.
                if (_bExistsChecked && !_bExistsUnchecked)
                {
                    result = global::ELREVIA.IecSymbolPublishing.Icons.Checked;
                }
                else if (!_bExistsChecked && _bExistsUnchecked)
                {
                    result = global::ELREVIA.IecSymbolPublishing.Icons.Unchecked;
                }
                else
                {
                    result = global::ELREVIA.IecSymbolPublishing.Icons.CheckedGrayed;
                }

                return result;
            }
        }

        internal TD.SandBar.MenuButtonItem CreateMenuItem()
        {
            TD.SandBar.MenuButtonItem mi = new TD.SandBar.MenuButtonItem(Strings.ttv_CheckForExport_ColumnHeader);
            // The description is stored in the Tag so whoever handles the click can read
            // NewCheckedState from the menu item.
            mi.Tag = this;
            mi.Icon = Icon;
            return mi;
        }

        internal bool NewCheckedState
        {
            get
            {
                bool result;
                // The toggle inverts a uniform selection: all checked gives false and all
                // unchecked gives true. A mixed or empty selection also gives false, so the toggle
                // unchecks every node.
                if (_bExistsChecked && !_bExistsUnchecked)
                {
                    result = false;
                }
                else if (!_bExistsChecked && _bExistsUnchecked)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                return result;
            }
        }
    }
}
