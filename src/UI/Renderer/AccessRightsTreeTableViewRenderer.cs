using _3S.ElreVia.Controls.Controls;
using System;
using System.Drawing;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using System.Windows.Forms;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// This <see cref="TreeTableViewRenderer"/> is used for displaying and editing of an access 
    /// right.
    /// </summary>
    public class AccessRightsTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        private readonly int _iIconWidth;
        private readonly bool _bVisualizeEditingPossibility;

        /// <summary>
        /// Constructor.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        internal AccessRightsTreeTableViewRenderer(bool bIsStruct)
            : base(false)
        {
            // With absolute certainty _iIconWidth has to be positive!
            _iIconWidth = Icons.None.Width;
            // Struct rows get no dropdown arrow, since the arrow signals a value that can be
            // edited.
            _bVisualizeEditingPossibility = !bIsStruct;
        }
        
        /// <summary>
        /// This method returns the desired number of pixels to show an element with node and nColumnIndex.
        /// </summary>
        /// <param name="node">The given node.</param>
        /// <param name="nColumnIndex">The given column index.</param>
        /// <param name="g">The graphics object.</param>
        /// <returns>The desired number of pixels.</returns>
        public override int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            // Every cell asks only for the icon width, so a column may be sized too narrow for the
            // text.
            return _iIconWidth;
        }

        /// <summary>
        /// Paints cell with node in the column nModelColumnIndex on the graphics object g.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">The column index.</param>
        /// <param name="g">The graphics object.</param>
        public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            ITreeTableNode modelNode = node.View.GetModelNode(node);
            if (null == modelNode)
            {
                return;
            }
            AccessRightComboBoxValue arcbv = modelNode.GetValue(nModelColumnIndex) as AccessRightComboBoxValue;
            if (null == arcbv)
            {
                return;
            }
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Default);

            DrawAccessRightIcon(g, arcbv, bounds);
            // Space left after icon and text, e.g. cell 120, icon 16, text 60 gives 44; the
            // dropdown arrow is drawn only if this exceeds the icon width.
            int remainingWidth = bounds.Width - SystemInformation.SmallIconSize.Width;
            int drawnTextWidth = DrawText(node, nModelColumnIndex, g, arcbv, bounds);
            remainingWidth -= drawnTextWidth;
            
            if (_bVisualizeEditingPossibility 
                && (SystemInformation.SmallIconSize.Width) < remainingWidth)
            {
                DrawDropdownIcon(node, nModelColumnIndex, g, arcbv);
            }
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        // ReSharper disable once SuggestBaseTypeForParameter
        private static void DrawAccessRightIcon(Graphics g, AccessRightComboBoxValue arcbv, Rectangle bounds)
        {
            // clip the bounds of the icon for a prettier looking grid
            bounds.X++;
            // Shrinks by 1 pixel on each side, so the icon is never drawn over the grid lines.
            bounds.Y++;
            bounds.Width -= 2;
            bounds.Height -= 2;
            // Converts the icon to a bitmap each paint; the bitmap is disposed once drawn.
            Bitmap bm = Bitmap.FromHicon(arcbv.Value.Icon.Handle);
            // draw the icon at the left of the cell with a small gap of 1 px from the left of the cell
            g.DrawImageUnscaled(bm, (bounds.Left + 2), bounds.Top + ((bounds.Height + 2) - SystemInformation.SmallIconSize.Height) / 2,
                SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
            bm.Dispose();
        }

        /// <summary>
        /// Draws text onto given graphics object, returns the drawn widths.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">The column index.</param>
        /// <param name="g">The graphics object.</param>
        /// <param name="arcbv">The <see cref="AccessRightComboBoxValue"/>.</param>
        /// <param name="bounds">Bounds of the cell.</param>
        private int DrawText(TreeTableViewNode node, int nModelColumnIndex, Graphics g, AccessRightComboBoxValue arcbv, Rectangle bounds)
        {
            int result = 0;
            
            // Shrink the Bounds by a small gap for a prettier looking grid as the icon and a small margin from the text to the icon.
            bounds = new Rectangle(bounds.Left + (1 + 1) + SystemInformation.SmallIconSize.Width, bounds.Y, bounds.Width - (1 + 1) - SystemInformation.SmallIconSize.Width, bounds.Height);
            TreeTableView view = node.View;

            string stText = arcbv.Value.Text;
            using (Brush brush = GetForeColorBrush(node, nModelColumnIndex))
            {
                using (Font font = new Font(view.Font, GetFontStyle(node, nModelColumnIndex)))
                {
                    StringFormat strFormat = GetStringFormat(view, nModelColumnIndex);
                    TextFormatFlags tff = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                    switch (strFormat.Alignment)
                    {
                        case StringAlignment.Near:
                            tff |= TextFormatFlags.Default;
                            break;
                        case StringAlignment.Center:
                            tff |= TextFormatFlags.HorizontalCenter;
                            break;
                        case StringAlignment.Far:
                            tff |= TextFormatFlags.Right;
                            break;
                    }
                    // The cast assumes GetForeColorBrush returns a SolidBrush; any other brush
                    // type throws here.
                    TextRenderer.DrawText(g, stText, font, bounds, ((SolidBrush)brush).Color
                        , Color.Transparent, tff);
                    // Returns the full measured width, not the clipped width, so ellipsized text
                    // still counts as its whole length.
                    Size szText = TextRenderer.MeasureText(stText, font);
                    result = szText.Width;
                }
            }

            return result;
        }

        /// <summary>
        /// Draws the dropdown icon at the right of the cell if there is more than one item to choose from.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">The column index.</param>
        /// <param name="g">The graphics object.</param>
        /// <param name="arcbv">The <see cref="AccessRightComboBoxValue"/>.</param>
        private static void DrawDropdownIcon(TreeTableViewNode node, int nModelColumnIndex, Graphics g, AccessRightComboBoxValue arcbv)
        {
            // A single choice gives nothing to pick, so no arrow is shown.
            if (arcbv.Items.Count() > 1)
            {
                Bitmap bm = Bitmap.FromHicon(Icons.OpenDropdown.Handle);
                Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Default);
                // Right aligned with a 2 pixel margin, using the icon height as its width, which
                // matches for square small icons.
                g.DrawImageUnscaled(bm, bounds.Right - (SystemInformation.SmallIconSize.Height + 1) - 1, bounds.Top + ((bounds.Height + 2) - SystemInformation.SmallIconSize.Height) / 2, 
                    SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
                bm.Dispose();
            }
        }
    }
}
