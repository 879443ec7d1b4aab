/*
 * Connects two tree table views, an alarm group browser and an alarm group set, to an
 * IAlarmGroupViewListener that makes all drag-and-drop, selection and removal decisions. The
 * constructor attaches every handler, and DetachEventHandler removes the same seven subscriptions.
 * A drag starts in the browser, where the listener supplies the drag data and effects. DragEnter
 * on the set and DragOver on the browser ask the listener which effects are allowed, and a drop on
 * the set goes to EndDragDrop. Selection changes and the Delete key are handled only for the set
 * view.
 */
using _3S.ElreVia.Controls.Collections;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.AlarmGroup;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    internal class AlarmGroupPublishingControlEventListener
    {
        private readonly TreeTableView _ttvAlarmGroupBrowser;
        private readonly TreeTableView _ttvAlarmGroupSet;
        private readonly IAlarmGroupViewListener _viewListener;

        internal AlarmGroupPublishingControlEventListener(TreeTableView ttvAlarmGroupBrowser, TreeTableView ttvAlarmGroupSet, IAlarmGroupViewListener viewListener)
        {
            _ttvAlarmGroupBrowser   = ttvAlarmGroupBrowser;
            _ttvAlarmGroupSet       = ttvAlarmGroupSet;
            _viewListener           = viewListener;

            // Handlers are attached here, so calling AttachEventHandler again without
            // DetachEventHandler first would subscribe each handler twice, and every event would
            // then run its handler twice.
            AttachEventHandler();
        }

        internal void AttachEventHandler()
        {
            _ttvAlarmGroupBrowser.NodeDrag += OnTreeTableView_NodeDrag;
            _ttvAlarmGroupBrowser.DragEnter += OnTreeTableView_DragEnterSource;
            _ttvAlarmGroupBrowser.DragOver += OnTreeTableView_DragOverOrEnterTarget;

            _ttvAlarmGroupSet.DragEnter += OnTreeTableView_DragOverOrEnterTarget;
            _ttvAlarmGroupSet.DragDrop += OnTreeTableView_DragDrop;
            _ttvAlarmGroupSet.SelectionChanged += OnTtvAlarmGroupSet_SelectionChanged;
            _ttvAlarmGroupSet.KeyUp += OnTreeTableView_KeyUp;
        }

        internal void DetachEventHandler()
        {
            _ttvAlarmGroupBrowser.NodeDrag -= OnTreeTableView_NodeDrag;
            _ttvAlarmGroupBrowser.DragEnter -= OnTreeTableView_DragEnterSource;
            _ttvAlarmGroupBrowser.DragOver -= OnTreeTableView_DragOverOrEnterTarget;

            _ttvAlarmGroupSet.DragEnter -= OnTreeTableView_DragOverOrEnterTarget;
            _ttvAlarmGroupSet.DragDrop -= OnTreeTableView_DragDrop;
            _ttvAlarmGroupSet.SelectionChanged -= OnTtvAlarmGroupSet_SelectionChanged;
            _ttvAlarmGroupSet.KeyUp -= OnTreeTableView_KeyUp;
        }

        /// <summary>
        /// Maps the sending control to the editor position that the listener expects; any other
        /// sender yields Undefined, and that value is still passed on.
        /// </summary>
        private EEditorPosition GetAffectedTreeTableView(object sender)
        {
            if(sender == _ttvAlarmGroupBrowser)
            {
                return EEditorPosition.AlarmGroupBrowser;
            }

            if(sender == _ttvAlarmGroupSet)
            {
                return EEditorPosition.AlarmGroupSet;
            }

            return EEditorPosition.Undefined;
        }

        /// <summary>
        /// Only the browser's DragEnter uses this handler, and it offers Copy and Move whatever the
        /// data is; the browser's following DragOver events replace this with the listener's
        /// answer.
        /// </summary>
        private void OnTreeTableView_DragEnterSource(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
        }

        private void OnTreeTableView_DragOverOrEnterTarget(object sender, DragEventArgs e)
        {
            EEditorPosition eAffectedTreeTableView = GetAffectedTreeTableView(sender);
            e.Effect = _viewListener.GetDragDropEffects(eAffectedTreeTableView, e.Data);
        }

        private void OnTreeTableView_NodeDrag(object sender, TreeTableViewDragEventArgs e)
        {
            if(sender is TreeTableView ttv)
            {
                // Each selected view node is converted to its model node with "as", so any node of
                // another type is added as a null entry rather than skipped.
                List<AlarmGroupBrowseTreeTableNode> modelNodesAlarmGroupBrowse = new List<AlarmGroupBrowseTreeTableNode>();
                foreach (TreeTableViewNode viewNode in ttv.SelectedNodes)
                {
                    ITreeTableNode treeTableNode = ttv.GetModelNode(viewNode);
                    modelNodesAlarmGroupBrowse.Add(treeTableNode as AlarmGroupBrowseTreeTableNode);
                }

                var modelNodes = _viewListener.BeginDrag(modelNodesAlarmGroupBrowse, out DragDropEffects dde);
                
                // A null result from the listener means no drag is started; otherwise the returned
                // nodes become the drag data with the effects the listener chose.
                if(modelNodes != null)
                    ttv.DoDragDrop(modelNodes, dde);
            }
        }

        private void OnTreeTableView_DragDrop(object sender, DragEventArgs e)
        {
            EEditorPosition eAffectedTreeTableView = GetAffectedTreeTableView(sender);
            _viewListener.EndDragDrop(eAffectedTreeTableView, e.Data, e.Effect);
        }

        private void OnTtvAlarmGroupSet_SelectionChanged(object sender, EventArgs e)
        {
            // The hash set makes each membership test in the loop below cheap.
            HashSet<TreeTableViewNode> aTableViewNodes = new HashSet<TreeTableViewNode>();
            aTableViewNodes.AddRange<TreeTableViewNode>(_ttvAlarmGroupSet.SelectedNodes);
            List<IndexedAlarmGroupSetTreeTableNode> indexedAlarmGroupMemberTreeTableNode = new List<IndexedAlarmGroupSetTreeTableNode>();
            // Walks the view's Nodes by position and pairs each selected one with its index;
            // selecting the first and third node reports indices 0 and 2. The cast throws if a
            // model node is not an AlarmGroupSetTreeTableNode.
            for (int i = 0; i < _ttvAlarmGroupSet.GetNodeCount(false); i++)
            {
                if (aTableViewNodes.Contains(_ttvAlarmGroupSet.Nodes[i]))
                {
                    indexedAlarmGroupMemberTreeTableNode.Add(new IndexedAlarmGroupSetTreeTableNode(i, (AlarmGroupSetTreeTableNode)_ttvAlarmGroupSet.GetModelNode(_ttvAlarmGroupSet.Nodes[i])));
                }
            }
            _viewListener.NodeSelectionChanged(indexedAlarmGroupMemberTreeTableNode);
        }

        private void OnTreeTableView_KeyUp(object sender, KeyEventArgs e)
        {
            if ((sender is TreeTableView ttv) && (Keys.Delete == e.KeyCode))
            {
                // The update bracket is closed in finally, so the view resumes redrawing even if
                // removing the selected nodes throws.
                ttv.BeginUpdate();
                try
                {
                    _viewListener.RemoveSelectedNodes();
                }
                finally
                {
                    ttv.EndUpdate();
                }
            }
        }
    }
}
