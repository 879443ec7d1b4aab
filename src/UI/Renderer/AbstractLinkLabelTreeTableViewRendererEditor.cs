using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// The class <see cref="AbstractLinkLabelTreeTableViewRendererEditor"/> represents a kind of renderer which allows to draw cells
    /// in a <see cref="ITreeTableView"/> containing <see cref="LinkLabel"/> controls. Additionally, it is possible to create editors that are 
    /// capable to modify computed values.
    /// <para />
    /// </summary>
    internal abstract class AbstractLinkLabelTreeTableViewRendererEditor : LabelTreeTableViewRenderer
    {
        /// <summary>
        /// Light gray marks the focused cell in editor mode and overrides the presenter's graying.
        /// </summary>
        private static Color s_colorLightGray = Color.FromArgb(240, 240, 240);
        private static Color s_colorSelectionBlue = Color.FromArgb(185, 217, 244);
        /// <summary>
        /// Shared by control placement and bitmap drawing so the drawn and edited labels line up at
        /// the same height.
        /// </summary>
        private static int s_iVerticalOffset = 1;

        /// <summary>
        /// Creates a <see cref="Control"/> instance which represents a <see cref="LinkLabel"/> control.
        /// </summary>
        /// <param name="node"><see cref="TreeTableViewNode"/> which would be drawn.</param>
        /// <param name="nColumnIndex">Index of the column in the <see cref="ITreeTableView"/>.</param>
        /// <param name="view">Table, in which the node is.</param>
        /// <param name="bForEditor">Whether the created <see cref="Control"/> should be used for editing purpose or not.</param>
        /// <returns>
        /// A <see cref="Control"/> instance which represents a <see cref="LinkLabel"/> control or
        /// <c>null</c> if it was not possible to create the control.
        /// </returns>
        protected abstract Control CreateLinkLabelControl(TreeTableViewNode node, int nColumnIndex, TreeTableView view, bool bForEditor);

        /// <summary>
        /// Accepts the edited value and converts it to object.
        /// </summary>
        /// <param name="node">Node within an <see cref="ITreeTableView"/> whose value was edited.</param>
        /// <param name="control">Control, which contains data within.</param>
        /// <returns>Object representation of the edited value.</returns>
        public abstract object AcceptEdit(TreeTableViewNode node, Control control);
            
        /// <summary>
        /// Passes false to the label renderer base, the same choice the access rights renderer
        /// makes.
        /// </summary>
        protected AbstractLinkLabelTreeTableViewRendererEditor() : base(false) { }

        /// <summary>
        /// Returns the control usable for editing the specified cell value.
        /// </summary>
        /// <param name="node">Node within an <see cref="ITreeTableView"/> which is to be edited.</param>
        /// <param name="nColumnIndex">A column within the view.</param>
        /// <param name="cImmediate">
        /// If editing was initiated by a key press this is the key character. Depending on the renderer's nature 
        /// this character could be part of the value.</param>
        /// <param name="bEditComplete">Output of whether editing should be finished immediately.</param>
        /// <returns>
        /// A control that holds an editable value.
        /// </returns>
        public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            if (null == node)
            {
                throw new ArgumentNullException("node");
            }

            TreeTableView view = node.View;
            if (null == view)
            {
                throw new ArgumentException("The node is not associated with a view.");
            }
            // Always requests an editor control; may return null if the subclass cannot build one.
            return CreateLinkLabelControl(node, nColumnIndex, view, true);
        }

        /// <summary>
        /// Returns whether to start editing just by one click in a cell instead of a double click.
        /// </summary>
        /// <param name="node">The current node within the view.</param>
        /// <param name="nColumnIndex">The currently accessed column.</param>
        /// <returns>
        /// <c>true</c>, if the editing shall be started immediately by one click.
        /// </returns>
        public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            // Always true, so a single click on the cell starts editing.
            return true;
        }
        
        /// <inheritdoc />
        public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            Utilities.DrawLinkLabelOrHighlightedCell(this as ITreeTableViewRendererSupportsLinkLabels, node, nModelColumnIndex, g);
        }

        /// <inheritdoc />
        public override string GetStringRepresentation(TreeTableViewNode node, int nModelColumnIndex)
        {
            if (null == node)
            {
                throw new ArgumentNullException("node");
            }
            TreeTableView view = node.View;
            if (null == view)
            {
                throw new ArgumentException("The node is not associated with a view.");
            }
            // Cells without a content provider fall back to the plain label text; otherwise the
            // tokens are joined with no separator, so ["Var", "1"] gives "Var1".
            ILinkLabelControlContentProvider contentProvider = view.GetModelNode(node).GetValue(nModelColumnIndex) as ILinkLabelControlContentProvider;
            if (null == contentProvider)
            {
                return base.GetStringRepresentation(node, nModelColumnIndex);
            }
            else
            {
                StringBuilder stBuilder = new StringBuilder();
                foreach (AttributedString attributedString in contentProvider.GetStringTokens())
                {
                    stBuilder.Append(attributedString.Text);
                }

                return stBuilder.ToString();
            }
        }

        #region IIplaceEdit Member
        
        /// <summary>
        /// Gets the vertical offset.
        /// </summary>
        /// <value>
        /// The vertical offset.
        /// </value>
        public int YOffset
        {
			get
			{
                // The in-place editor is placed 2 pixels lower, which is separate from the 1 pixel
                // offset used for drawing.
                return 2;
			}
        }

        /// <summary>
        /// Converts the specified <see cref="TreeTableViewNode"/>'s cell value to a textual representation.
        /// </summary>
        /// <param name="node">The node to convert.</param>
        /// <param name="nModelColumnIndex">Index of the node's column.</param>
        /// <returns>The textual representation of the cell value.</returns>
        public string ConvertToString(TreeTableViewNode node, int nModelColumnIndex)
        {
            return base.ConvertToString(node.CellValues[nModelColumnIndex]);
        }

        /// <summary>
        /// Gets the back color of the specified node for painting.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nColumnIndex">Index of the node's column.</param>
        /// <returns>A Brush instance.</returns>
        public Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            return base.GetBackColorBrush(node, nColumnIndex);
        }

        /// <summary>
        /// Gets the fore color of the specified node for painting.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nColumnIndex">Index of the node's column.</param>
        /// <returns>A Brush instance.</returns>
        public Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            return base.GetForeColorBrush(node, nColumnIndex);
        }

        /// <summary>
        /// Creates a new font for drawing using the view's font and the actual font style.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nModelColumnIndex">Index of the node's column.</param>
        /// <returns>A new Font instance.</returns>
        public Font CreateFont(TreeTableViewNode node, int nModelColumnIndex)
        {
            TreeTableView view = node.View;
            // One point larger than the view font, e.g. a 8.25 pt view font gives 9.25 pt.
            return new Font(view.Font.FontFamily, view.Font.Size + 1, GetFontStyle(node, nModelColumnIndex));
        }
        
        public string Filter { get; set; }
        public uint RelevantColumns { get; set; }

        #endregion

        #region ILinkLabelControlSupport Member
        
        /// <summary>
        /// Initializes the view's contained <see cref="LinkLabelControl"/> instance.
        /// </summary>
        /// <remarks>
        /// This method initializes the control for drawing as well as editing.
        /// <para />
        /// This method <em>does not</em> handle color used for drawing.
        /// </remarks>
        /// <param name="linkLabelControl">A <see cref="LinkLabelControl"/> instance.</param>
        /// <param name="contentProvider">Provides the content for the LinkLabelControl.</param>
        /// <param name="node">A <see cref="TreeTableViewNode"/> instance.</param>
        /// <param name="nColumnIndex">Index of a column.</param>
        /// <param name="view">Table, in which the node is.</param>
        /// <param name="bForEditor">Whether to initialize the controls for editing purpose or not.</param>
        protected void InitializeLinkLabelControl(Control containerControl, LinkLabelControl linkLabelControl, ILinkLabelControlContentProvider contentProvider, 
            TreeTableViewNode node, int nColumnIndex, TreeTableView view, bool bForEditor)
        {
            if (null != contentProvider) // do init only when there is something to display
            {
                // Nothing is set up for a null provider, so the control keeps whatever bounds and
                // colors it had.
                linkLabelControl.SetContent(contentProvider);

                linkLabelControl.VerticalOffset = s_iVerticalOffset; 

                // Drawing uses the label width; the editor takes the full content width so the
                // link label covers the whole cell while editing.
                Rectangle onlyForDrawRect = node.GetBounds(nColumnIndex, CellBoundsPortion.Label);
                int iWidth = onlyForDrawRect.Width;
                Rectangle completeCell;
                if (bForEditor)
                {
                    completeCell = node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
                    iWidth = completeCell.Width;
                }
                Rectangle finalBounds = new Rectangle(onlyForDrawRect.X, onlyForDrawRect.Y + s_iVerticalOffset, iWidth, onlyForDrawRect.Height);
                containerControl.Bounds = finalBounds;

                // Colors are applied in order of priority: selection or view color first, then a
                // provider's own background, then the focused editor cell's gray.
                containerControl.BackColor = node.Selected ? s_colorSelectionBlue : view.BackColor;
                ILinkLabelControlBackgroundProvider backgroundProvider = contentProvider as ILinkLabelControlBackgroundProvider;
                if (null != backgroundProvider)
                {
                    containerControl.BackColor = backgroundProvider.BackgroundColor;
                }
                int iColumn;// Mark the label if the node is marked as cursor node
                if (bForEditor && node.IsFocused(out iColumn) && iColumn ==nColumnIndex)
                {
                    // overwriting graying policy of presenter
                    linkLabelControl.BackColor = s_colorLightGray;
                }
                
                containerControl.Font = view.Font;
                linkLabelControl.TextAlign = ContentAlignment.MiddleLeft;
            }
        }

        /// <summary>
        /// Method for drawing a node's cell that needs to be drawn on a link label control.
        /// </summary>
        /// <param name="node">Node of the model.</param>
        /// <param name="nModelColumnIndex">Index of cell-value in node.</param>
        /// <param name="g">The graphics object to draw in.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="node"/> or <paramref name="g"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The node is not associated with a view.</exception>
        public void DrawLinkLabelCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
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

            Rectangle rectCell = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            // Shifts the measured area 3 pixels right; the image is drawn back at Left - 3, so
            // only the right edge of the usable width moves.
            rectCell.X += 3;
            ITreeTableNode modelNode = view.GetModelNode(node);
            // Zero width or height would make the Bitmap constructor throw, so such cells skip
            // straight to plain drawing.
            if ((null != modelNode && 0 < rectCell.Width && 0 < rectCell.Height)) // draw when there is a valid area
            {
                Control control = CreateLinkLabelControl(node, nModelColumnIndex, view, false);
                if (null != control) // draw only, when a LinkLabelControl was available
                {
                    var bmp = new Bitmap(rectCell.Width, rectCell.Height);
                    // Renders the control 1 pixel down inside the bitmap to match the placement
                    // offset of the editor control.
                    control.DrawToBitmap(bmp, new Rectangle(0, s_iVerticalOffset, rectCell.Width, rectCell.Height));

                    g.DrawImageUnscaled(bmp, rectCell.Left - 3, rectCell.Top, rectCell.Width, rectCell.Height);
                    bmp.Dispose();
                    control.Dispose();
                    // Returning here keeps the label cell from being painted over by the base
                    // drawing below.
                    return;
                }
                base.DrawCell(node, nModelColumnIndex, g);
            }
            //no valid LinkLabelControl was drawn, because one of the parameters was wrong (see comment above), then draw empty cell
            base.DrawCell(node, nModelColumnIndex, g);
        }
        #endregion
    }
}
