using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// <see cref="MultiLinkLabelTreeTableViewRenderer"/> implementation indicating additional information through a dedicated symbol.
    /// </summary>
    public class MultiLinkLabelTreeTableViewRendererWithAdditionalSymbol : MultiLinkLabelTreeTableViewRenderer
    {
        /// <summary>
        /// Not disposed here; ownership stays with the caller that passes it in.
        /// </summary>
        private readonly Bitmap _bmpAdditionalSymbol;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bmpAdditionalSymbol"><see cref="Bitmap"/> to use for the indication of additional information.</param>
        public MultiLinkLabelTreeTableViewRendererWithAdditionalSymbol(Bitmap bmpAdditionalSymbol)
        {
            _bmpAdditionalSymbol = bmpAdditionalSymbol;
        }

        private void DrawAdditionalSymbol(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Cell);
            // Right-aligned inside the full cell bounds, not the content bounds, 2 pixels from the
            // edge. It uses the icon height as the horizontal size, which assumes square icons.
            g.DrawImageUnscaled(_bmpAdditionalSymbol, bounds.Right - SystemInformation.SmallIconSize.Height - 2, bounds.Top + (bounds.Height + 2 - SystemInformation.SmallIconSize.Height) / 2, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
        }

        #region Overrides of MultiLinkLabelTreeTableViewRenderer
        /// <summary>
        /// Draws additional content.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">Column index (do not use for selecting node content).</param>
        /// <param name="g">The <see cref="Graphics"/> instance to use for painting.</param>
        /// <param name="iAvailableWidth">Available width.</param>
        protected override void DrawAdditionalContent(TreeTableViewNode node, int nModelColumnIndex, Graphics g, int iAvailableWidth)
        {
            ITreeTableNode modelNode = node.View?.GetModelNode(node);

            if (modelNode == null)
            {
                return;
            }

            // The symbol is skipped when the width left after the text and icon is less than one
            // small icon, so it never overlaps the text.
            if (iAvailableWidth < SystemInformation.SmallIconSize.Width)
            {
                return;
            }

            if (!(modelNode is ITreeTableNodeSupportsAdditionalSymbol tableNodeSupportingAdditionalSymbol))
            {
                return;
            }

            if (tableNodeSupportingAdditionalSymbol.IsToDrawAdditionalSymbol(nModelColumnIndex))
            {
                DrawAdditionalSymbol(node, nModelColumnIndex, g);
            }
        }
        #endregion
    }
}
