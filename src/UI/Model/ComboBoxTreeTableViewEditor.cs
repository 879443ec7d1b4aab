/*
 * Provides an in-place drop-down editor for tree-table cells whose value is an
 * EditableComboBoxValue. BeginEdit builds a Panel sized to the cell's content area and fills a
 * docked ComboBox with the value's items, preselecting the current one. AcceptEdit later gets that
 * same panel back and reads the choice from its first child, so both methods rely on the combo box
 * being the panel's only and first control. Every cell opens for editing on a single click.
 */
using System;
using System.Windows.Forms;

using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public class ComboBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        #region ITreeTableViewEditor Members

        public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            // The view is read only for colors and font, so the editor matches the table's look.
            var view = node.View ?? throw new ArgumentException("The node is not associated with a view.");

            var editableComboBoxValue = node.CellValues[nColumnIndex] as EditableComboBoxValue;
            var panel = new Panel {
                                      BackColor   = view.BackColor,
                                      Bounds      = node.GetBounds(nColumnIndex, CellBoundsPortion.RealContent),
                                      Font        = view.Font,
                                      ForeColor   = view.ForeColor,
                                  };
            var comboBox = new ComboBox
                           {
                               BackColor = view.BackColor,
                               Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.RealContent),
                               DropDownStyle = ComboBoxStyle.DropDownList,
                               Font = view.Font,
                               ForeColor = view.ForeColor,
                               IntegralHeight = true,
                               Sorted = false,
                           };
            // Fill docking makes the combo box take the panel's whole area, whatever Bounds was
            // set to above.
            comboBox.Dock = DockStyle.Fill;

            panel.Controls.Add(comboBox);
            foreach (var item in editableComboBoxValue.Items)
            {
                comboBox.Items.Add(item);
            }

            // If the current value is not among the items, nothing is selected and AcceptEdit
            // returns null unless the user picks an entry.
            comboBox.SelectedItem = editableComboBoxValue.Value;

            return panel;
        }

        public object AcceptEdit(TreeTableViewNode node, Control control)
        {
            // The cast expects the panel built by BeginEdit, with the combo box at index 0.
            var comboBox = (ComboBox) ((Panel) control).Controls[0];
            // An index of -1 means no entry is selected, so the edit yields null.
            if (comboBox.SelectedIndex < 0)
            {
                return null;
            }

            return comboBox.Items[comboBox.SelectedIndex];
        }
    
        public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            return true;
        }

        #endregion
    }
}
