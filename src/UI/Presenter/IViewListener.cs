/*
 * Shared view-to-presenter contract for the symbol publishing editor. It covers lifecycle and
 * owning editor, precompile refresh, validation that reports the highest severity through an out
 * parameter, removal, and selection by position. Drag and drop runs in three steps: BeginDrag
 * returns a node list and the allowed effects, GetDragDropEffects judges a target table and its
 * data, and EndDragDrop completes the drop. The listener also exposes its undo/redo, navigation
 * and filter handlers.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using System;
using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
	public interface IViewListener
	{
      void PresentationLayerDestroyed();

	   void SetOwningEditor(IecSymbolPublishingEditor editor);

      void RefreshPrecompileSet();

      IEnumerable<IMessage> ValidateConfiguration(out Severity eMaxSeverity);

      List<TreeNodeWithName> BeginDrag(List<TreeNodeWithName> draggedNodes, out DragDropEffects eDragDropEffects);

      /// <summary>
      /// An overload for alarm group browse nodes; the element type of the list decides which
      /// BeginDrag overload is called.
      /// </summary>
      List<AlarmGroupBrowseTreeTableNode> BeginDrag(List<AlarmGroupBrowseTreeTableNode> draggedNodes, 
         out DragDropEffects eDragDropEffects);

      DragDropEffects GetDragDropEffects(EEditorPosition eInWhichTable, IDataObject dataObject);

      void EndDragDrop(EEditorPosition eInWhichTable, IDataObject dataObject, DragDropEffects eDragDropEffects);

      void RemoveSelectedNodes();
      bool Select(Int64 nPosition);
      bool IsRelevantPosition(EEditorPosition eEditorPosition);

     
		IUndoRedoPerformer UndoRedoPerformer { get; }
		IViewListenerSupportsNavigation NavigationHandler { get; }
      IViewListenerSupportsFilter FilterHandler { get; }
	}
}
