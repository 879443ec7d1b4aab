/*
 * Edits access-right cells of a tree table. BeginEdit lays a drop-down-only IconComboBox over the
 * cell's value area, styled like the view, fills it from the cell's AccessRightComboBoxValue and
 * preselects that value's item. AcceptEdit returns the selected item, or null when nothing is
 * selected. OneClickEdit returns true for every cell.
 */
using ELREVIA.IecSymbolPublishing.Domain;
using _3S.ElreVia.Controls.Controls;
using System;
using System.Windows;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.AccessRights
{
    internal class AccessRightsTreeTableViewEditor : ITreeTableViewEditor
    {
        public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            TreeTableView ttv = node.View;
            if (ttv == null)
                throw new ArgumentException("The node is not associated with a view.");

            // The cell must hold an AccessRightComboBoxValue. For any other type, as yields null
            // and reading Items below throws.
            AccessRightComboBoxValue portValues = node.CellValues[nColumnIndex] as AccessRightComboBoxValue;
            IconComboBox combo = new IconComboBox
            {
                BackColor = ttv.BackColor,
                Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Value),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = ttv.Font,
                ForeColor = ttv.ForeColor,
                IntegralHeight = true,
                Sorted = false,
            };

            foreach (AccessRightComboBoxItem item in portValues.Items)
            {
                combo.Items.Add(item);
            }
            // ComboBox finds SelectedItem through Equals, so an item created separately for the
            // same right is still selected.
            combo.SelectedItem = portValues.Value;

            return combo;
        }

        public object AcceptEdit(TreeTableViewNode node, Control control)
        {
            ComboBox combo = (ComboBox)control;
            if (combo.SelectedIndex < 0)
                return null;

            // The result is the AccessRightComboBoxItem object itself, not its EAccessRight.
            return combo.Items[combo.SelectedIndex];
        }

        public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            return true;
        }
    }
}
