/*
 * Renders and edits cells of symbol set nodes with a control that combines a link label and a
 * button. One shared instance is exposed through Editor. A LinkLabelAndButtonControl is created
 * only when the model node is an IecSymbolSetNode and the cell value supplies link label content;
 * otherwise null is returned. AcceptEdit reads the item the control currently holds.
 */
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// The <see cref="ITreeTableViewEditor"/>, <see cref="ITreeTableViewRendererSupportsFilter"/> implementatoin for editing and displaying cells containing a <see cref="LinkLabelAndButtonControl"/>.
    /// </summary>
    internal class LinkLabelAndButtonTreeTableViewRendererEditor : AbstractLinkLabelTreeTableViewRendererEditor
                                                                 , ITreeTableViewEditor
                                                                 , ITreeTableViewRendererSupportsFilter
                                                                 , ITreeTableViewRendererSupportsLinkLabels
    {
        /// <summary>
        /// Gets the one and only instance of this class.
        /// </summary>
        public static ITreeTableViewEditor Editor { get; } = new LinkLabelAndButtonTreeTableViewRendererEditor();

        /// <summary>
        /// No extra icon offset is applied, whatever the node.
        /// </summary>
        public int GetXOffsetIcon(ITreeTableNodeProvidesIcon iconProvidingNode, int nModelColumnIndex)
        {
            return 0;
        }

        # region Overrides of AbstractLinkLabelTreeTableViewRendererEditor
        protected override Control CreateLinkLabelControl(TreeTableViewNode node, int nColumnIndex, TreeTableView view, bool bForEditor)
        {
            LinkLabelAndButtonControl result = null;

            IecSymbolSetNode iecSymbolSetNode = view.GetModelNode(node) as IecSymbolSetNode;

            // Both conditions must hold. A plain cell value, or a node of another type, yields
            // null.
            if (node.CellValues[nColumnIndex] is ILinkLabelControlContentProvider labelContentProvider &&
                null != iecSymbolSetNode)
            {
                // Supporting the symbol type means supporting selectable types as well.
                result = new LinkLabelAndButtonControl(iecSymbolSetNode.SupportsSelectionOfSymbolType(), bForEditor, iecSymbolSetNode);

                LinkLabelControl linkLabelControl = result.LinkLabelControl;
                InitializeLinkLabelControl(result, linkLabelControl, labelContentProvider, node, nColumnIndex,
                    view, bForEditor);

                // Only the display path sizes the control to the cell content area; the editor
                // path leaves size alone. X is shifted but the width is not reduced, so SetSize
                // receives the full content width.
                if (!bForEditor)
                {
                    Rectangle bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
                    bounds.X += 3; // space between icon and label
                    result.SetSize(bounds.Width, bounds.Height);
                }
            }

            return result;
        }

        public override object AcceptEdit(TreeTableViewNode node, Control control)
        {
            // Assumes the control is a LinkLabelAndButtonControl.
            IecTypeComboBoxItem currentItem = (control as LinkLabelAndButtonControl).GetCurrentItem();
            // Returns the selected IecTypeComboBoxItem, or the integer 0 when nothing is selected,
            // so callers receive an object of either type.
            return currentItem == null ? 0 : currentItem;
        }
        #endregion

        #region Implementation of ITreeTableViewEditor
        /// <summary>
        /// Fixed horizontal offset of 5 pixels for the editor.
        /// </summary>
        public int XOffset => 5;

        /// <summary>
        /// Draws nothing and returns the given bounds unchanged.
        /// </summary>
        public Rectangle DrawIcon(TreeTableViewNode node, int nColumnIndex, Rectangle bounds, Graphics g) => bounds;
        #endregion
    }
}
