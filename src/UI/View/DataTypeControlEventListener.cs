using System;
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Utilities;
using System.Drawing;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    /// <summary>
    /// The class DataTypeControlEventListener is used for handling all the user interface events of the DataTypeControl.
    /// </summary>
    internal class DataTypeControlEventListener
    {
        /// <summary>
        /// Keep a reference to the drag source
        /// </summary>
        private readonly TreeTableView _ttvDataTypeBrowser;
        private readonly TreeTableView _ttvDataTypeSet;
        /// <summary>
        /// Keep a reference to the actual listener
        /// </summary>
        private readonly IDataTypeViewListener _viewListener;

        /// <summary>
        /// Constructor for the DataTypeControlEventListener
        /// </summary>
        internal DataTypeControlEventListener(TreeTableView ttvDataTypeBrowser, TreeTableView ttvDataTypeSet, IDataTypeViewListener viewListener)
        {
            // The browser is the drag source and the set is the drop target; the handlers below
            // rely on this split.
            this._ttvDataTypeBrowser = ttvDataTypeBrowser;
            this._ttvDataTypeSet = ttvDataTypeSet;
            this._viewListener = viewListener;
            this.AttachEventHandler();
        }

        /// <summary>
        /// Attach all events of the DataTypeControl user interface controls, that need to be handled.
        /// </summary>
        internal void AttachEventHandler()
        {
            // The browser also gets DragOver with the target handler, so the listener decides the
            // effect while the pointer is still over the source.
            this._ttvDataTypeBrowser.NodeDrag +=new TreeTableViewDragEventHandler(OnTreeTableView_NodeDrag);
            this._ttvDataTypeBrowser.DragEnter += new DragEventHandler(OnTreeTableView_DragEnterSource);
            this._ttvDataTypeBrowser.DragOver += new DragEventHandler(OnTreeTableView_DragOverOrEnterTarget);

            // The set handles only DragEnter, not DragOver, so the effect chosen on entry stays in
            // force while the pointer moves inside it.
            this._ttvDataTypeSet.DragEnter += new DragEventHandler(OnTreeTableView_DragOverOrEnterTarget);
            this._ttvDataTypeSet.DragDrop += new DragEventHandler(OnTreeTableView_DragDrop);
            this._ttvDataTypeSet.SelectionChanged += new EventHandler(OnTtvDataTypeSet_SelectionChanged);
            this._ttvDataTypeSet.KeyUp += new KeyEventHandler(OnTreeTableView_KeyUp);
            this._ttvDataTypeSet.MouseDown += OnTtvDataTypeSet_MouseDown;
        }

        /// <summary>
        /// Detach all events of the user interface controls, that need to be handled.
        /// </summary>
        internal void DetachEventHandler()
        {
            // Removal takes a fresh delegate made from the same instance method, and this works
            // because delegates compare equal by target and method. Each line must match its
            // subscription, or the handler stays attached and keeps this listener alive.
            this._ttvDataTypeBrowser.NodeDrag -= new TreeTableViewDragEventHandler(OnTreeTableView_NodeDrag);
            this._ttvDataTypeBrowser.DragEnter -= new DragEventHandler(OnTreeTableView_DragEnterSource);
            this._ttvDataTypeBrowser.DragOver -= new DragEventHandler(OnTreeTableView_DragOverOrEnterTarget);

            this._ttvDataTypeSet.DragEnter -= new DragEventHandler(OnTreeTableView_DragOverOrEnterTarget);
            this._ttvDataTypeSet.DragDrop -= new DragEventHandler(OnTreeTableView_DragDrop);
            this._ttvDataTypeSet.SelectionChanged -= new EventHandler(OnTtvDataTypeSet_SelectionChanged);
            this._ttvDataTypeSet.KeyUp -= new KeyEventHandler(OnTreeTableView_KeyUp);
            this._ttvDataTypeSet.MouseDown -= OnTtvDataTypeSet_MouseDown;
        }

        /// <summary>
        /// Gets the EEditorPosition of the TreeTableView.
        /// </summary>
        /// <returns>EEditorPosition or EEditorPosition.Undefined</returns>
        private EEditorPosition GetAffectedTreeTableView(object sender)
        {
            // Reference comparison is used, so only the two controls given to the constructor map
            // to a position and any other sender gives Undefined.
            if (sender == this._ttvDataTypeBrowser)
            {
                return EEditorPosition.DataTypeBrowser;
            }
            if (sender == this._ttvDataTypeSet)
            {
                return EEditorPosition.DataTypeSet;
            }
            return EEditorPosition.Undefined;
        }

        /// <summary>
        /// Event handler for the DragEnter event of a TreeTableView
        /// </summary>
        private void OnTreeTableView_DragEnterSource(object sender, DragEventArgs e)
        {
            // Accepts both Copy and Move whatever the payload is, so the source side never rejects
            // its own drag.
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
        }

        /// <summary>
        /// Event handler for the DragEnter and DragOver events of a TreeTableView
        /// </summary>
        private void OnTreeTableView_DragOverOrEnterTarget(object sender, DragEventArgs e)
        {
            EEditorPosition eAffecteEditorPosition = this.GetAffectedTreeTableView(sender);
            // The listener decides the effect for each position. Returning None blocks the drop,
            // and DragDrop will not be raised.
            e.Effect = this._viewListener.GetDragDropEffects(eAffecteEditorPosition, e.Data);
        }

        /// <summary>
        /// Event handler for the NodeDrag event of the TreeTableView _ttvDataTypeBrowser.
        /// </summary>
        private void OnTreeTableView_NodeDrag(object sender, TreeTableViewDragEventArgs e)
        {
            TreeTableView ttvSource = sender as TreeTableView;
            if (ttvSource != null)
            {
                var lstSelectedNodes =new List<TreeNodeWithName>() ;
                foreach (TreeTableViewNode ttvNode in ttvSource.SelectedNodes)
                {
                    // A model node that is not a TreeNodeWithName is added as null, so BeginDrag
                    // may receive null entries.
                    TreeNodeWithName modelNode = ttvSource.GetModelNode(ttvNode) as TreeNodeWithName;
                    lstSelectedNodes.Add(modelNode);
                }
                DragDropEffects eDragDropEffect;
                // BeginDrag can veto the drag by returning null; otherwise its list, not the raw
                // selection, becomes the drag payload.
                List<TreeNodeWithName> lstNodes = this._viewListener.BeginDrag(lstSelectedNodes, out eDragDropEffect);
                if (lstNodes != null)
                {
                    // DoDragDrop blocks until the drop finishes or is cancelled.
                    ttvSource.DoDragDrop(lstNodes, eDragDropEffect);
                }
            }
        }

        /// <summary>
        /// Event handler for the DragDrop event of a TreeTableView.
        /// </summary>
        private void OnTreeTableView_DragDrop(object sender, DragEventArgs e)
        {
            EEditorPosition eAffecteEditorPosition = this.GetAffectedTreeTableView(sender);
            // The effect negotiated during DragEnter/DragOver is passed on so the listener can
            // tell a copy from a move.
            this._viewListener.EndDragDrop(eAffecteEditorPosition, e.Data, e.Effect);
        }

        private void OnTtvDataTypeSet_SelectionChanged(object sender, EventArgs e)
        {
            // A hash set gives constant-time membership checks in the loop below, so the selection
            // is matched against the nodes without a nested scan.
            HashSet<TreeTableViewNode> hashSelectedNodes = new HashSet<TreeTableViewNode>();
            hashSelectedNodes.AddRange(this._ttvDataTypeSet.SelectedNodes);
            List<IndexedIecDataTypeSetNode> lstSelectedIecDataTypeSetNodes = new List<IndexedIecDataTypeSetNode>();
            // Only top-level nodes are counted (false). The index i is the node's position among
            // the set's top-level rows, and selected child nodes are ignored. For example,
            // selecting rows 0 and 2 out of 3 yields entries with indices 0 and 2, in row order.
            int cnt = this._ttvDataTypeSet.GetNodeCount(false);
            for (int i = 0; i < cnt; i++)
            {
                if (hashSelectedNodes.Contains(this._ttvDataTypeSet.Nodes[i]))
                {
                    lstSelectedIecDataTypeSetNodes.Add(
                        new IndexedIecDataTypeSetNode(i,
                            (IecDataTypeSetNode)this._ttvDataTypeSet.GetModelNode(this._ttvDataTypeSet.Nodes[i])));
                }
            }
            // This is also called with an empty list when nothing is selected.
            this._viewListener.NodeSelectionChanged(lstSelectedIecDataTypeSetNodes);
        }

        /// <summary>
        /// Event handler for the TreeTableView event KeyUp.
        /// </summary>
        private void OnTreeTableView_KeyUp(object sender, KeyEventArgs e)
        {
            TreeTableView treeTableView = sender as TreeTableView;
            // Acts only on Delete, on key release, so a held key removes nodes once rather than
            // once per repeat.
            if ((treeTableView != null) && ((Keys.Delete == e.KeyCode)))
            {
                // Suspend Painting of tree table view while List is modified for correct scrolling after removing nodes
                treeTableView.BeginUpdate();

                // The finally block makes sure EndUpdate runs even when removal throws; otherwise
                // painting would stay suspended.
                try
                {
                    // Remove selected nodes
                    this._viewListener.RemoveSelectedNodes();
                }
                finally
                {
                    // Resume Painting of tree table view
                    treeTableView.EndUpdate();
                }
            }
        }

        private void OnTtvDataTypeSet_MouseDown(object sender, MouseEventArgs e)
        {
            // A click on empty space returns null and is ignored.
            TreeTableViewNode node = this._ttvDataTypeSet.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                // The details button is the image area of column 1. Clicks elsewhere in the row,
                // or with any button other than the left one, do nothing here.
                Rectangle rectDetailsButton = node.GetBounds(1, CellBoundsPortion.Image);
                if (e.Button == MouseButtons.Left
                    && rectDetailsButton.Contains(e.X, e.Y))
                {
                    // This is null if the model node is of another type, and the null is passed on
                    // to the listener unchanged.
                    IecDataTypeSetNode iecDataTypeSetNode
                        = this._ttvDataTypeSet.GetModelNode(node) as IecDataTypeSetNode;
                    this._viewListener.DisplayVariableMapping(iecDataTypeSetNode);
                }
            }
        }
    }
}
