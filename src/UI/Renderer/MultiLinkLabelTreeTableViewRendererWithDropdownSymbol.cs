/*
 * Renderer that adds a dropdown icon to the right edge of a cell when the cell's model node
 * supports selection from a list for that column. DrawAdditionalContent runs its checks first,
 * then calls the static drawing helper.
 */
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    public class MultiLinkLabelTreeTableViewRendererWithDropdownSymbol : MultiLinkLabelTreeTableViewRenderer
    {
        
        private static void DrawDropdownIcon(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            var dropdownImage = Bitmap.FromHicon(Icons.OpenDropdown.Handle);
            // The icon is placed using the cell's border bounds. Horizontally it sits the
            // small-icon height plus 2 pixels left of the right edge. Vertically it is centred
            // with integer division, e.g. Top 100, Height 20 and a 16-pixel icon give 100 + (20 +
            // 2 - 16) / 2 = 103.
            var nodeBounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Borders);

            g.DrawImageUnscaled(dropdownImage,
                nodeBounds.Right - SystemInformation.SmallIconSize.Height - 2,
                nodeBounds.Top + (nodeBounds.Height + 2 - SystemInformation.SmallIconSize.Height) / 2,
                SystemInformation.SmallIconSize.Width,
                SystemInformation.SmallIconSize.Height);
            // A new bitmap is made from the icon handle on every draw, so it is disposed here.
            dropdownImage.Dispose();
        }

        protected override void DrawAdditionalContent(TreeTableViewNode node, int nModelColumnIndex, Graphics g, int iAvailableWidth)
        {
            // A node that has no view yields null here, and nothing is drawn.
            var modelNode = node.View?.GetModelNode(node);
            if (modelNode == null)
                return;
            // Nothing is drawn if the remaining width cannot hold one small icon.
            if (iAvailableWidth < SystemInformation.SmallIconSize.Width)
                return;

            var selectionFromListNode = modelNode as ITreeTableNodeSupportsSelectionFromList;
            if (selectionFromListNode == null)
                return;

            if (selectionFromListNode.IsSelectionFromListSupported(nModelColumnIndex))
            {
                DrawDropdownIcon(node, nModelColumnIndex, g);
            }
        }
    }
}
