/*
 * Variable mapping view callbacks with filtering and the access-rights menu: member
 * synchronization, adding an undoable action, applying changes, selection changes, and creating an
 * export-toggle toolbar item, while Execute receives a ToolbarItemBase from the context menu.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Model;
using System.Collections.Generic;
using TD.SandBar;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IVariableMappingViewListener : IViewListenerSupportsFilter, IViewListenerSupportsAccessRightsContextMenu
   {
      void SynchronizeMembers();

      void AddAction(IUndoableAction action);

      void ApplyChanges();

      void NodeSelectionChanged(IEnumerable<IndexedVariableMappingNode> selectedNodes);

      TD.SandBar.ToolbarItemBase CreateToggleExportMenuButtonItem();

      void Execute(TD.SandBar.ToolbarItemBase contextMenuItem);

   }
}
