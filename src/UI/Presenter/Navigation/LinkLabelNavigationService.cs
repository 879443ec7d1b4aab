namespace ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation
{
    using System.Windows.Forms;
    using _3S.ElreVia.Controls.Controls;
    using Model;

    /// <summary>
    /// Provides link label navigation service
    /// </summary>
    internal class LinkLabelNavigationService
    {
        /// <summary>
        /// The constructor is private, so the Instance singleton is the only instance.
        /// </summary>
        private LinkLabelNavigationService()
        {
        }

        /// <summary>
        /// Registers a given treetable view to the link label event handling
        /// </summary>
        /// <param name="ttv">The treetable view</param>
        internal void RegisterTreeTableView(TreeTableView ttv)
        {
            // The same handler instances are attached here and removed in UnregisterTreeTableView.
            // Registering a view twice attaches the handlers twice.
            ttv.MouseUp += this.OnTreeTableView_MouseUp;
            ttv.MouseMove += this.OnTreeTableView_MouseMove;
        }

        /// <summary>
        /// Unregisters a given treetable view from the link label event handling
        /// </summary>
        /// <param name="ttv">The treetable view</param>
        internal void UnregisterTreeTableView(TreeTableView ttv)
        {
            ttv.MouseUp -= this.OnTreeTableView_MouseUp;
            ttv.MouseMove -= this.OnTreeTableView_MouseMove;
        }

        /// <summary>
        /// Event handler for the treetableview's mouse move event.
        /// </summary>
        /// <param name="sender">The treetableview fired the event</param>
        /// <param name="e">the mouse arguments</param>
        private void OnTreeTableView_MouseMove(object sender, MouseEventArgs e)
        {
            TreeTableView ttv = sender as TreeTableView;
            if (ttv is null)
            {
                return;
            }

            // The hand cursor is shown only over a link token, not over a whole link cell.
            this.GetLinkLabel(ttv, e.X, e.Y, out _, out AttributedStringWithPosition stringWithPosition);

            if (stringWithPosition is null)
            {
                ttv.Cursor = Cursors.Default;
                return;
            }

            ttv.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Tries to detect the link label for a given (examples) mouse position
        /// </summary>
        /// <param name="ttv">The treetableview which fired the mouse position event</param>
        /// <param name="iX">The mouse coordinate x relative to the given treetable view</param>
        /// <param name="iY">The mouse coordinate y relative to the given treetable view</param>
        /// <param name="llnContentProvider">The link label navigation content provide at the given mouse position. Null otherwise</param>
        /// <param name="stringWithPosition">The attributed string at the given mouse position. Null otherwise</param>
        private void GetLinkLabel(TreeTableView ttv, int iX, int iY, out LinkLabelNavigationContentProvider llnContentProvider, out AttributedStringWithPosition stringWithPosition)
        {
            llnContentProvider = null;
            stringWithPosition = null;
            int columnIndex = -1;

            int iMaxColumns = ttv.Columns.Count;
            int currentColumnWidth = 0;
            // The loop sums column widths until the running total reaches X, and the column is the
            // one before that point. For widths 50,80: X=60 gives total 50, then 130, so index 1.
            // X=0 stops on the first pass with index -1 and is rejected.
            for (int currentColumn = 0; currentColumn < iMaxColumns; currentColumn++)
            {
                if (iX <= currentColumnWidth)
                {
                    columnIndex = currentColumn - 1;
                    break;
                }

                currentColumnWidth += ttv.Columns[currentColumn].Width;
            }

            // If the loop ends without stopping, the last column's right edge was never tested
            // inside the loop, so this check catches X falling in the last column.
            if ((columnIndex < 0) && (iX <= currentColumnWidth))
            {
                columnIndex = iMaxColumns - 1;
            }

            if (columnIndex < 0)
            {
                return;
            }

            var currentNode = ttv.GetNodeAt(iX, iY);
            if (currentNode is null)
            {
                return;
            }

            var modelNode = ttv.GetModelNode(currentNode);
            if (modelNode is null)
            {
                return;
            }

            llnContentProvider = modelNode.GetValue(columnIndex) as LinkLabelNavigationContentProvider;
            if (llnContentProvider is null)
            {
                return;
            }

            // Only X is passed to the provider, so the token lookup depends on the horizontal
            // position alone.
            stringWithPosition = llnContentProvider.FindTokenAtPosition(iX);
        }

        /// <summary>
        /// Event handler for the treetableview's mouse up event.
        /// </summary>
        /// <param name="sender">The treetableview fired the event</param>
        /// <param name="e">the mouse arguments</param>
        private void OnTreeTableView_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (sender is TreeTableView ttv))
            {
                this.GetLinkLabel(ttv, e.X, e.Y, out LinkLabelNavigationContentProvider llnContentProvider, out AttributedStringWithPosition stringWithPosition);

                // A non-null token implies the provider was found, because GetLinkLabel returns
                // before setting the token whenever the provider is null.
                if (stringWithPosition is not null)
                {
                    llnContentProvider.LinkLabelClicked(stringWithPosition);
                }
            }
        }

        /// <summary>
        /// Instance for the link label navigation service.
        /// </summary>
        internal static LinkLabelNavigationService Instance { get; } = new();
    }
}
