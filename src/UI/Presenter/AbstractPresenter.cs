/*
 * Shared base for the editor's presenters, which answer view callbacks for one part of the editor.
 * Subclasses supply validation, drop handling, selection by position and their own undo,
 * navigation and filter handlers. The base decides which dragged nodes may leave a tree and
 * whether a drop is allowed, using the subclass's IsExpectedDataAvailable check. SetOwningEditor
 * fills the editor field that subclasses use for every edit.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.View;

// ReSharper disable once CheckNamespace
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal abstract class AbstractPresenter : IViewListener
    {
        /// <summary>
        /// Assigned either in a subclass constructor or through SetOwningEditor; it is read by the
        /// subclasses, not by this base.
        /// </summary>
        protected IecSymbolPublishingEditor _iecSymbolPublishingEditor;

        public abstract void PresentationLayerDestroyed();
        public abstract void RefreshPrecompileSet();
        public abstract IEnumerable<IMessage> ValidateConfiguration(out Severity eMaxSeverity);
        public abstract void EndDragDrop(EEditorPosition eInWhichTable, IDataObject dataObject, DragDropEffects eDragDropEffects);
        public abstract void RemoveSelectedNodes();
        public abstract bool Select(long nPosition);
        public abstract bool IsRelevantPosition(EEditorPosition eEditorPosition);
        public abstract IUndoRedoPerformer UndoRedoPerformer { get; }
        public abstract IViewListenerSupportsNavigation NavigationHandler { get; }
        public abstract IViewListenerSupportsFilter FilterHandler { get; }

        /// <summary>
        /// All or nothing: one null, category or library node in the selection yields an empty list
        /// with DragDropEffects.None. Otherwise every node is returned with Copy|Move. For example,
        /// two variable nodes plus one category node give no nodes at all. An empty input list
        /// gives an empty list but still allows Copy|Move.
        /// </summary>
        public List<TreeNodeWithName> BeginDrag(List<TreeNodeWithName> draggedNodes, out DragDropEffects eDragDropEffects)
        {
            eDragDropEffects = DragDropEffects.None;
            List<TreeNodeWithName> dragableNodes = new List<TreeNodeWithName>();
            foreach (TreeNodeWithName selectedNode in draggedNodes)
            {
                // Do not let drag&drop it if we have selected "null" node or category node or library node
                if (selectedNode == null || selectedNode.IsCategoryNode || selectedNode.IsLibraryIdNode)
                {
                    return new List<TreeNodeWithName>();
                }

                dragableNodes.Add(selectedNode);
            }

            eDragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;
            return dragableNodes;
        }

        /// <summary>
        /// Same all-or-nothing rule as the tree-node overload, except that only null and category
        /// nodes block the drag.
        /// </summary>
        public List<AlarmGroupBrowseTreeTableNode> BeginDrag(List<AlarmGroupBrowseTreeTableNode> draggedNodes, out DragDropEffects eDragDropEffects)
        {
            eDragDropEffects = DragDropEffects.None;
            List<AlarmGroupBrowseTreeTableNode> dragableNodes = new List<AlarmGroupBrowseTreeTableNode>();
            foreach (AlarmGroupBrowseTreeTableNode selectedNode in draggedNodes)
            {
                // Do not let drag&drop it if we have selected "null" node or category node
                if (selectedNode == null || selectedNode.IsCategoryNode)
                {
                    return new List<AlarmGroupBrowseTreeTableNode>();
                }

                dragableNodes.Add(selectedNode);
            }

            eDragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;
            return dragableNodes;
        }

        /// <summary>
        /// Gives Copy|Move whenever the subclass recognises both the target table and the data
        /// format, and None otherwise.
        /// </summary>
        public DragDropEffects GetDragDropEffects(EEditorPosition eInWhichTable, IDataObject dataObject)
        {
            if (!IsExpectedDataAvailable(eInWhichTable, dataObject))
            {
                return DragDropEffects.None;
            }

            return DragDropEffects.Copy | DragDropEffects.Move;
        }

        public void SetOwningEditor(IecSymbolPublishingEditor editor)
        {
            _iecSymbolPublishingEditor = editor;
        }

        protected abstract bool IsExpectedDataAvailable(EEditorPosition eInWhichTable, IDataObject dataObject);
    }
}
