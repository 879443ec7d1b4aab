using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// <see cref="ITreeTableViewRenderer"/> which supports the display of <see cref="AttributedString"/> within its <see cref="ITreeTableViewCell.CellValues"/>.
    /// </summary>
    public class MultiLinkLabelTreeTableViewRenderer : LabelTreeTableViewRenderer 
        , ITreeTableViewRendererSupportsFilter
    {
        public MultiLinkLabelTreeTableViewRenderer() : base(false) { }

        /// <summary>
        /// Gets the one and only instance of this class.
        /// </summary>
        public static ITreeTableViewRenderer Renderer => s_renderer;

        /// <returns>The width that remains for additional drawing.</returns>
        private int DrawImage(ITreeTableNode modelNode, int nModelColumnIndex, Graphics g, ref Rectangle bounds)
        {
            Image image = null;
            if (modelNode is ITreeTableNodeProvidesIcon nodeProvidesIcon)
            {
                // this node provides an icon. Only display it if there is enough space.
                if (bounds.Width > SystemInformation.SmallIconSize.Width + 4)
                    image = nodeProvidesIcon.GetImage(nModelColumnIndex);
            }
            if (null != image)
            {
                // the node provides an icon and there is enough space for it. Lets display it!
                g.DrawImageUnscaled(image, bounds.Left, bounds.Top + (bounds.Height - SystemInformation.SmallIconSize.Height) / 2, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
                // Moves the text start past the icon plus a 3-pixel gap. With a 16-pixel icon in a
                // 100-pixel cell, X grows by 19 and Width becomes 81.
                bounds.X = bounds.X + (SystemInformation.SmallIconSize.Width + 3);
                bounds.Width = bounds.Width - (SystemInformation.SmallIconSize.Width + 3);
                // The icon width is taken off a second time, so the example above returns 65, not
                // 81; callers get a deliberately smaller budget.
                return bounds.Width - SystemInformation.SmallIconSize.Width;
            }

            return bounds.Width;
        }
        /// <returns>The width that remains for additional drawing.</returns>
        private int DrawStringTokens(TreeTableView view, TreeTableViewNode node, int nModelColumnIndex, Graphics g,
            Rectangle bounds, ILinkLabelControlContentProvider contentProvider, int iAvailableWidth)
        {
            StringFormat sf = GetStringFormat(view, nModelColumnIndex);

            IEnumerable<AttributedString> contentTokens = contentProvider.GetStringTokens();

            // If any problem token is disabled, every link token in the cell is drawn red instead
            // of blue.
            Color linkLabelColor = contentTokens.OfType<ProblemIndicatingAttributedString>().Any(pas => !pas.Enabled)
                ? Color.Red
                : Color.Blue ;

            using (Brush textBrush = GetForeColorBrush(node, nModelColumnIndex))
            using (Brush linkLabelBrush = new SolidBrush(linkLabelColor))
            {
                FontStyle style = GetFontStyle(node, nModelColumnIndex);
                using (Font textFont = new Font(view.Font, style))
                using (Font linkLabelFont = new Font(view.Font, style | FontStyle.Underline))
                {
                    // draw the filter highlighting with the normal font (not the link-label font)
                    Utilities.DrawHighlightCellBackground(g, textFont, node, nModelColumnIndex, GetStringRepresentation(node, nModelColumnIndex), this);
                    foreach (AttributedString attributedString in contentTokens)
                    {
                        Brush stringBrush = attributedString.DrawAsLinkLabel ? linkLabelBrush : textBrush;
                        Font stringFont = attributedString.DrawAsLinkLabel ? linkLabelFont : textFont;
                        g.DrawString(attributedString.Text, stringFont, stringBrush, bounds, sf);
                        int iUsedWidth = Utilities.GetTextWidth(attributedString.Text, g, stringFont, bounds.Width, sf);
                        if (attributedString is AttributedStringWithPosition attributedStringWithPosition)
                        {
                            // Records where each token was drawn, presumably so later clicks can
                            // be matched to a token; X is the token's left edge before the bounds
                            // move on.
                            attributedStringWithPosition.X = bounds.X;
                            attributedStringWithPosition.Width = iUsedWidth;
                        }
                        // Each token starts where the previous one ended. Width can go negative on
                        // overflow, and the tokens that follow are then clipped by DrawString.
                        bounds = new Rectangle(bounds.X + iUsedWidth, bounds.Top, bounds.Width - iUsedWidth, bounds.Height);
                        iAvailableWidth -= iUsedWidth;
                    }
                }
            }
            return iAvailableWidth;
        }

        /// <summary>
        /// <see cref="ITreeTableViewRenderer"/> considering the <see cref="ITreeTableViewCell.CellValues"/> for text display.
        /// Besides this it highlights the assigned background colour for the filter matches.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">Column index (do not use for selecting node content).</param>
        /// <param name="g">The <see cref="Graphics"/> instance to use for painting.</param>
        public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (g == null) throw new ArgumentNullException("g");
            TreeTableView view = node.View;
            if (view == null) throw new ArgumentException("The node is not associated with a view.");
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            bounds.X += 3; // Add a bit space to the left, looks a bit nicer then.
            ITreeTableNode modelNode = view.GetModelNode(node);
            // Empty or negative bounds, or no model node, fall back to plain label drawing; no
            // icon or tokens are drawn.
            if ((null == modelNode) || (0 >= bounds.Width) || (0 >= bounds.Height))
            {
                base.DrawCell(node, nModelColumnIndex, g);
                return;
            }

            if (!(node.CellValues[nModelColumnIndex] is ILinkLabelControlContentProvider contentProvider))
            {
                base.DrawCell(node, nModelColumnIndex, g);
                return;
            }

            int iAvailableWidth = DrawImage(modelNode, nModelColumnIndex, g, ref bounds);
            iAvailableWidth = DrawStringTokens(view, node, nModelColumnIndex, g, bounds, contentProvider, iAvailableWidth);
            DrawAdditionalContent(node, nModelColumnIndex, g, iAvailableWidth);
        }

        /// <summary>
        /// Gets the string representation of the specified node and column.
        /// </summary>
        /// <param name="node">The node to get the string representation for.</param>
        /// <param name="nModelColumnIndex">Index of the model column. </param>
        /// <returns>The string representation of the specified node and column.</returns>
        public override string GetStringRepresentation(TreeTableViewNode node, int nModelColumnIndex)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            TreeTableView view = node.View;
            if (view == null)
                throw new ArgumentException("The node is not associated with a view.");

            // Reads the value from the model node, not from node.CellValues as DrawCell does, so
            // the two must agree for filter matches to line up with the drawn text.
            if (!(view.GetModelNode(node).GetValue(nModelColumnIndex) is ILinkLabelControlContentProvider contentProvider))
                return base.GetStringRepresentation(node, nModelColumnIndex);
            StringBuilder stringBuilder = new StringBuilder();
            foreach (AttributedString attributedString in contentProvider.GetStringTokens())
                stringBuilder.Append(attributedString.Text);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        public string Filter { get; set; }

        public uint RelevantColumns { get; set; }

        public int GetXOffsetIcon(ITreeTableNodeProvidesIcon iconProvidingNode, int nModelColumnIndex)
        {
            // With an icon the offset is 4 + SmallIconSize.Width + 2, for example 22 with 16-pixel
            // icons.
            int iSmallIconXOffset = 4; // 3 dragging area + 1 border
            if (null != iconProvidingNode)
            {
                Image iconForColumn = iconProvidingNode.GetImage(nModelColumnIndex);
                if (null != iconForColumn)
                    iSmallIconXOffset += SystemInformation.SmallIconSize.Width + 2;
            }
            return iSmallIconXOffset;
        }

        #region Protected members
        /// <summary>
        /// Draws additional content.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">Column index (do not use for selecting node content).</param>
        /// <param name="g">The <see cref="Graphics"/> instance to use for painting.</param>
        /// <param name="iAvailableWidth">Available width.</param>
        protected virtual void DrawAdditionalContent(TreeTableViewNode node, int nModelColumnIndex, Graphics g, int iAvailableWidth) { }
        #endregion
        /// <summary>
        /// Shared instance used through the Renderer property; it holds mutable Filter state, so
        /// every view using it shares the same filter.
        /// </summary>
        private static ITreeTableViewRenderer s_renderer = new MultiLinkLabelTreeTableViewRenderer();
    }
}
