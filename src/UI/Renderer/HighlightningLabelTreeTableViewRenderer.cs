using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// <see cref="ITreeTableViewRenderer"/> supporting searching.
    /// </summary>
    internal class HighlightningLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
        , ITreeTableViewRendererSupportsFilter
    {
        internal HighlightningLabelTreeTableViewRenderer(bool bPathEllipses) : base(bPathEllipses) {}

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        public string Filter { get; set; }

        public uint RelevantColumns { get; set; }

        /// <summary>
        /// Always zero because this renderer draws no icon, so text starts at the cell's left edge.
        /// </summary>
        public int GetXOffsetIcon(ITreeTableNodeProvidesIcon iconProvidingNode, int nModelColumnIndex)
        {
            return 0;
        }

        /// <summary>
        /// Highlights the assigned background colour for the filter matches.
        /// Always draws with ellipses.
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
            // The background fill uses the content bounds before the two-pixel indent, so the fill
            // covers the whole content area.
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            string stringValue = base.ConvertToString(node.CellValues[nModelColumnIndex]);
            using (Brush backColorBrush = base.GetBackColorBrush(node, nModelColumnIndex))
                g.FillRectangle(backColorBrush, bounds);
            bounds.X += 2; // Add a bit space to the left, looks a bit nicer then.
            TextFormatFlags format = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            using (Brush foreColorBrush = GetForeColorBrush(node, nModelColumnIndex))
            {
                // Starts as null so the finally block can tell whether the Font constructor ran;
                // if it threw, there is nothing to dispose.
                Font drawFont = null;
                try
                {
                    // Ensure that the font is disposed by the finally block:
                    // ReSharper disable AssignNullToNotNullAttribute
                    drawFont = new Font(view.Font, GetFontStyle(node, nModelColumnIndex));
                    // ReSharper restore AssignNullToNotNullAttribute
                    Utilities.DrawHighlightCellBackground(g, drawFont, node, nModelColumnIndex, stringValue, this);
                    // TextRenderer takes a Color, not a Brush; black is used whenever the fore
                    // brush is not a SolidBrush, for example a gradient brush.
                    Color textColor = Color.Black;
                    SolidBrush solidBrush = foreColorBrush as SolidBrush;
                    if (solidBrush != null)
                        textColor = solidBrush.Color;
                    TextRenderer.DrawText(g, stringValue, drawFont, bounds, textColor, format);
                }
                finally
                {
                    if (drawFont != null)
                        drawFont.Dispose();
                }
            }
        }
    }
}
