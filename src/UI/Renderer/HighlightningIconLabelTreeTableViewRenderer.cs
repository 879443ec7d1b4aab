/*
 * Paints tree-table cells whose value is IconLabelTreeTableViewCellData in four steps: it fills
 * the background, draws an optional small icon, frames the substrings that match the filter, and
 * then draws the text with an end ellipsis. Cells holding any other value are drawn by the base
 * icon-label renderer. Filter and RelevantColumns are plain settable properties, and DrawCell
 * passes the renderer itself to the highlight helper. GetEditableArea widens the edit area to the
 * whole content rectangle when the cell has no image.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// This <see cref="TreeTableViewRenderer"/> is used for displaying a highlighted text and an icon.
    /// </summary>
    internal class HighlightningIconLabelTreeTableViewRenderer : IconLabelTreeTableViewRenderer, ITreeTableViewRendererSupportsFilter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bPathEllipses">Indicates whether the displayed text should show path ellipses.</param>
        internal HighlightningIconLabelTreeTableViewRenderer(bool bPathEllipses)
            : base(bPathEllipses)
        { }

        /// <summary>
        /// Set from outside; this class only stores it and exposes the renderer to the highlight
        /// helper.
        /// </summary>
        public string Filter { get; set; }
        public uint RelevantColumns { get; set; }

        /// <summary>
        /// Returns the offset to draw the node's cell based on whether there is an icon in the cell or not.
        /// </summary>
        /// <param name="iconProvidingNode">The node interface.</param>
        /// <param name="nModelColumnIndex">Index of the node's column.</param>
        /// <returns>X-Offset of the node's cell</returns>
        public int GetXOffsetIcon(ITreeTableNodeProvidesIcon iconProvidingNode, int nModelColumnIndex)
        {
            // A null node or a null image for that column both give no offset.
            if (null != iconProvidingNode && null != iconProvidingNode.GetImage(nModelColumnIndex))
            {
                // With a 16-pixel small icon this gives 16 + 5 = 21 pixels, which is the icon
                // width plus a gap before the text.
                return SystemInformation.SmallIconSize.Width + 5;
            }
            return 0;
        }

        /// <summary>
        /// Paints cell with node in the column <paramref name="nModelColumnIndex"/> on the 
        /// graphics object <paramref name="g"/>.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">The column index.</param>
        /// <param name="g">The graphics object.</param>
        public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            if (null == node)
            {
                throw new ArgumentNullException("node");
            }
            if (null == g)
            {
                throw new ArgumentNullException("g");
            }
            TreeTableView view = node.View;
            if (null == view)
            {
                throw new ArgumentException("The node is not associated with a view.");
            }
            // The cast gives null for other value types and for a null cell value, and both cases
            // fall back to the base drawing.
            IconLabelTreeTableViewCellData iconLabelValue = node.CellValues[nModelColumnIndex] 
                as IconLabelTreeTableViewCellData;
            if (null == iconLabelValue)
            {
                base.DrawCell(node, nModelColumnIndex, g);
                return;
            }
            
            // The content portion is used, so the background fill and the text stay inside the
            // cell's content area.
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            string strValue = ConvertToString(node.CellValues[nModelColumnIndex]);

            // The brush is disposed right after the fill, so each paint gets a new background
            // brush.
            using (Brush bkBrush = GetBackColorBrush(node, nModelColumnIndex))
            {
                g.FillRectangle(bkBrush, bounds);
            }
            // This shifts the icon and the text 2 pixels right of the filled area without
            // narrowing the rectangle.
            bounds.X += 2;
            TextFormatFlags tff = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | 
                TextFormatFlags.NoPadding;

            using (Brush highlightBrush = GetForeColorBrush(node, nModelColumnIndex))
            {
                Font font = null;
                try
                {
                    // The font is created inside the try block, so the finally block may see it as
                    // null if the constructor throws.
                    font = new Font(view.Font, GetFontStyle(node, nModelColumnIndex));
                    
                    Image image = iconLabelValue.Image;
                    if (null != image)
                    {
                        // The icon is drawn only if the cell is wider than icon + 4, which is 20
                        // pixels for a 16-pixel icon. Narrower cells show the text alone, starting
                        // at the left edge.
                        if (bounds.Width > SystemInformation.SmallIconSize.Width + 4)
                        {
                            // This centres the icon vertically: a 20-pixel-high cell with a
                            // 16-pixel icon puts it (20 - 16) / 2 = 2 pixels below the top.
                            g.DrawImageUnscaled(image, bounds.Left + 2, bounds.Top + (bounds.Height - SystemInformation.SmallIconSize.Height) / 2,
                                SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
                            // The text rectangle moves past the icon plus a 6-pixel gap, which is
                            // 22 pixels for a 16-pixel icon, and the next line narrows it by the
                            // same amount.
                            bounds.X += (SystemInformation.SmallIconSize.Width + 6);
                            bounds.Width -= (SystemInformation.SmallIconSize.Width + 6);
                        }
                    }

                    // Frame all relevant substrings
                    Utilities.DrawHighlightCellBackground(g, font, node, nModelColumnIndex, strValue, this);
                    
                    // Writes the whole text
                    SolidBrush foreColorBrush = highlightBrush as SolidBrush;
                    // Black is used only when the foreground brush is not a SolidBrush, since only
                    // then is there no colour to read from it.
                    Color textColor = Color.Black;
                    if (null != foreColorBrush)
                    {
                        textColor = foreColorBrush.Color;
                    }
                    // EndEllipsis cuts long text with "…" inside the narrowed bounds, and
                    // VerticalCenter keeps it level with the icon.
                    TextRenderer.DrawText(g, strValue, font, bounds, textColor, tff);
                }
                finally
                {
                    // The font is disposed even if a drawing call throws, and the null-conditional
                    // covers a failed construction.
                    font?.Dispose();
                }
            }
        }
        
        /// <inheritdoc />
        public override Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            IconLabelTreeTableViewCellData iconLabelValue = node.CellValues[nColumnIndex] 
                as IconLabelTreeTableViewCellData;
            if (null == iconLabelValue)
            {
                return base.GetEditableArea(node, nColumnIndex, g);
            }
            
            // Without an image there is no icon to skip, so the whole content rectangle can be
            // edited. With an image the base renderer decides.
            if (null == iconLabelValue.Image)
            {
                return node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
            }

            return base.GetEditableArea(node, nColumnIndex, g);
        }
    }
}
