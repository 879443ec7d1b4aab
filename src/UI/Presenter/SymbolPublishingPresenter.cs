/*
 * Connects the symbol publishing view to the table models of the precompile set and the symbol
 * set, and turns view events into undoable actions. The constructor wires both models, the filter
 * handler and the navigation handler into the view, and gives the undo/redo performer a callback
 * that reselects the affected node after each undo or redo. Refresh methods rebuild table contents
 * from the editor's current symbol and data type sets and then recompute the configuration hint.
 * Selection state arrives through NodeSelectionChanged and is read by removal, context menu and
 * access right operations. Publishing a variable or signature refreshes the precompile set before
 * looking the node up.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using _3S.ElreVia;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;
    using ELREVIA.IecSymbolPublishing.Domain;
    using ELREVIA.IecSymbolPublishing.UI.Actions;
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using ELREVIA.IecSymbolPublishing.UI.AccessRights;
    using ELREVIA.IecSymbolPublishing.UI.Model;
    using ELREVIA.IecSymbolPublishing.UI.View;

    /// <summary>
    /// Handle the behavior and the configurations.
    /// </summary>
    internal class SymbolPublishingPresenter : AbstractPresenter, ISymbolPublishingViewListener, IViewListener, IViewListenerSupportsAccessRightsContextMenu
    {
        private readonly ISymbolPublishingModelListener _symbolPublishingModelListener;
        private readonly IecPrecompileSetTreeTableModel _iecPrecompileSetTreeTableModel;
        private readonly IecSymbolSetTreeTableModel _iecSymbolSetTreeTableModel;
        /// <summary>
        /// Holds the last selection reported by the view; null until NodeSelectionChanged is called
        /// and set back to null after RemoveSelectedNodes, so removal and the context menu do
        /// nothing without a fresh selection.
        /// </summary>
        private IEnumerable<IndexedIecSymbolSetNode> _selectedSymbolSetNodes;
        private readonly ISymbolPublishingUndoRedoPerformer _symbolPublishingUndoRedoPerformer;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;
        private readonly IViewListenerSupportsNavigation _symbolPublishingNavigationHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        internal SymbolPublishingPresenter(ISymbolPublishingModelListener view, IecSymbolPublishingEditor iecSymbolPublishingEditor)
        {
            _symbolPublishingModelListener = view;
            _iecSymbolPublishingEditor = iecSymbolPublishingEditor;

            // OnActionUndoneOrRedone is passed here so that every undo or redo done by this
            // performer can move the selection to the node it changed.
            _symbolPublishingUndoRedoPerformer = new SymbolPublishingUndoRedoPerformer(iecSymbolPublishingEditor,
                                                                                       OnActionUndoneOrRedone);

            // With the null-conditional access, the field is null when the editor has no data type
            // presenter; the drag and drop actions receive it as it is.
            _dataTypeUndoRedoPerformer = (IDataTypeUndoRedoPerformer)(iecSymbolPublishingEditor.DataTypePresenter?.UndoRedoPerformer);
            _iecPrecompileSetTreeTableModel = new IecPrecompileSetTreeTableModel();
            _iecSymbolSetTreeTableModel = new IecSymbolSetTreeTableModel(view);
            // The filter handler needs the symbol set model, so it must exist before it is
            // registered as view listener on that model and on the view below.
            FilterHandler = new SymbolPublishingFilterHandler(_symbolPublishingModelListener, _iecSymbolSetTreeTableModel);
            _iecSymbolSetTreeTableModel.SetViewListener(FilterHandler);

            _symbolPublishingModelListener.SetTableModel(EEditorPosition.PrecompileSet, _iecPrecompileSetTreeTableModel);
            _symbolPublishingModelListener.SetTableModel(EEditorPosition.SymbolSet, _iecSymbolSetTreeTableModel);
            _symbolPublishingModelListener.SetViewListener(FilterHandler);
            // The filter column descriptions and the column list both come from the model's
            // FilterColumns, so the view's filter choices match the columns the model can filter.
            _symbolPublishingModelListener.SetFilterColumnsDescription(_iecSymbolSetTreeTableModel.GetFilterColumnsDescription(_iecSymbolSetTreeTableModel.FilterColumns), _iecSymbolSetTreeTableModel.GetFilterColumns(_iecSymbolSetTreeTableModel.FilterColumns));
            // The navigation handler gets the precompile model and is registered with the editor,
            // and the same instance is passed to the symbol nodes built in
            // RefreshIecSymbolSetView.
            _symbolPublishingNavigationHandler = new SymbolPublishingNavigationHandler(_symbolPublishingModelListener,
                                                                                       _iecSymbolPublishingEditor,
                                                                                       _iecPrecompileSetTreeTableModel);
            _iecSymbolPublishingEditor.RegisterNavigationHandler(_symbolPublishingNavigationHandler);
        }

        internal void RefreshPrecompileSetView(IEnumerable<PrecompileInfoItem> appItems,
                                             IEnumerable<PrecompileInfoItem> poolItems,
                                             List<KeyValuePair<string, List<PrecompileInfoItem>>> libItems,
                                             Guid owningAppGuid)
        {
            // The precompile model is cleared and filled inside the refreshing action handed to
            // the view, so the old rows are dropped before application, pool and library items are
            // added for the owning application.
            _symbolPublishingModelListener.RefreshOfTableModelInProgress(
              EEditorPosition.PrecompileSet,
              new TableModelRefreshingAction(
              () =>
              {
                  _iecPrecompileSetTreeTableModel.Clear();
                  _iecPrecompileSetTreeTableModel.Fill(appItems, poolItems, libItems, owningAppGuid);
              }));
        }

        internal void RefreshIecSymbolSetView()
        {
            IecSymbolSet symbolSetToRead = _iecSymbolPublishingEditor.IecSymbolSetToRead;
            IecDataTypeSet dataTypeSetToRead = _iecSymbolPublishingEditor.IecDataTypeSetToRead;

            // Nothing is refreshed unless both the symbol set and the data type set are available,
            // because the nodes are built from the pair.
            if ((symbolSetToRead != null) && (dataTypeSetToRead != null))
            {
                // The nodes get the undo/redo performer and the navigation handler, so edits made
                // on them are undoable and can navigate.
                IEnumerable<IecSymbolSetNode> symbolSet = symbolSetToRead.CreateSymbolNodesFrom(dataTypeSetToRead, _iecSymbolPublishingEditor.APEnvironmentFacade, _symbolPublishingUndoRedoPerformer, _symbolPublishingNavigationHandler);
                _symbolPublishingModelListener.RefreshOfTableModelInProgress(
                  EEditorPosition.SymbolSet,
                  new TableModelRefreshingAction(
                  () =>
                  {
                      _iecSymbolSetTreeTableModel.Refresh(symbolSet);
                  }));

                // Synchronizations are read from the symbol set model; the Sync control is enabled
                // when at least one of them can create an action, and its tooltip lists them
                // through the same check.
                IEnumerable<ISynchronization> syncs = IecSymbolSetTreeTableModelSynchronizationHelper.Instance.GetSynchronizations(_iecSymbolSetTreeTableModel);
                string tooltipSync = HintSeverityHelper.BuildTooltipText(syncs, string.Empty, new GenericSynchronizationCheckingAction((sync) => sync.CanCreateAction));
                _symbolPublishingModelListener.SetTooltip(EEditorPosition.Sync, tooltipSync);
                _symbolPublishingModelListener.SetEnabled(EEditorPosition.Sync, syncs.Any(sync => sync.CanCreateAction));

                Severity eMaxSeverity;
                // Recomputes the most severe hint of the model and shows it in the view; the
                // returned messages are ignored.
                ValidateConfiguration(out eMaxSeverity);
            }
        }

        private bool IsSymbolRelatedControl(EEditorPosition eInWhichTable)
        {
            return (EEditorPosition.PrecompileSet == eInWhichTable) || (EEditorPosition.SymbolSet == eInWhichTable);
        }

        protected override bool IsExpectedDataAvailable(EEditorPosition eInWhichTable, System.Windows.Forms.IDataObject dataObject)
        {
            // A drop counts only over the precompile or symbol set table and only when the data
            // carries a List<TreeNodeWithName>.
            return IsSymbolRelatedControl(eInWhichTable) && dataObject.GetDataPresent(typeof(List<TreeNodeWithName>));
        }

        /// <summary>
        /// Undo/redo callback. Only symbol set item actions are handled: the model is searched with
        /// the action's IsAffectedNode test, the found node is selected in the action's column, and
        /// EnsureVisible runs even when no node was found.
        /// </summary>
        private void OnActionUndoneOrRedone(AbstractAction abstractAction)
        {
            AbstractSymbolSetItemAction action = abstractAction as AbstractSymbolSetItemAction;
            if (action != null)
            {
                IecSymbolSetNode affectedNode = IecSymbolSetTreeTableModelNodeTraverser.Instance.FindNode(_iecSymbolSetTreeTableModel, new IecSymbolSetTreeTableModelNodeTraverser.GenericSymbolSetNodeFindingAction(action.IsAffectedNode));
                if (affectedNode != null)
                {
                    _symbolPublishingModelListener.Select(affectedNode, (byte)action.AffectedColumn);
                }

                _symbolPublishingModelListener.EnsureVisible();
            }
        }

        public override void PresentationLayerDestroyed()
        {
            // nothing to do here
        }

        /// <summary>
        /// Collects the precompile symbols again and then checks the configuration, in that order,
        /// so the check sees the newly collected symbols.
        /// </summary>
        public override void RefreshPrecompileSet()
        {
            _iecSymbolPublishingEditor.CollectIecPrecompileSymbols();
            _iecSymbolPublishingEditor.CheckConfiguration();
        }

        public override IEnumerable<IMessage> ValidateConfiguration(out Severity eMaxSeverity)
        {
            // The severity is derived from the nodes of the symbol set model, not from any
            // messages, which is why the returned collection is empty.
            eMaxSeverity = HintSeverityHelper.DetermineMostImportantSeverity(_iecSymbolSetTreeTableModel);
            _symbolPublishingModelListener.ShowConfigurationHint(eMaxSeverity);

            return new IMessage[] { }; //we don't generate messages here, so we don't have to release them
        }

        public void RefreshDataTypes()
        {
            IecDataTypeSet dataTypeSetToRead = _iecSymbolPublishingEditor.IecDataTypeSetToRead;
            if (dataTypeSetToRead != null)
            {
                // Each root node re-reads its data type from the current data type set;
                // RaiseColumnsChanged then lets the view redraw the columns that depend on it, and
                // validation updates the hint.
                foreach (IecSymbolSetNode node in _iecSymbolSetTreeTableModel.RootNodes)
                {
                    node.RefreshDataType(dataTypeSetToRead);
                }

                _iecSymbolSetTreeTableModel.RaiseColumnsChanged();

                Severity eMaxSeverity;
                ValidateConfiguration(out eMaxSeverity);
            }
        }

        public override void EndDragDrop(EEditorPosition eInWhichTable, System.Windows.Forms.IDataObject dataObject,
                                         System.Windows.Forms.DragDropEffects eDragDropEffects)
        {
            if (IsExpectedDataAvailable(eInWhichTable, dataObject) && IsSymbolRelatedControl(eInWhichTable))
            {
                // The filter and the view's filter text are reset before the drop is applied, so
                // the symbol set is shown unfiltered afterward.
                FilterHandler.FilterChanged(string.Empty);
                _symbolPublishingModelListener.ResetFilterText();

                List<IUndoableAction> actionsToExecute = new List<IUndoableAction>();

                List<TreeNodeWithName> droppedNodes = (List<TreeNodeWithName>)dataObject.GetData(typeof(List<TreeNodeWithName>));
                List<IecPrecompileSetNode> nodesWithInvalidType = new List<IecPrecompileSetNode>();

                List<IecPrecompileSetNode> precNodesWithValidType = new List<IecPrecompileSetNode>();
                // Every dropped node is taken as a precompile node and split by
                // IsTopLevelTypeValid; the valid ones go into one drag and drop action and the
                // others are reported in one error message.
                foreach (IecPrecompileSetNode node in droppedNodes)
                {
                    if (node.IsTopLevelTypeValid())
                    {
                        precNodesWithValidType.Add(node);
                    }
                    else
                    {
                        nodesWithInvalidType.Add(node);
                    }
                }
                actionsToExecute.Add(new DragAndDropPrecompileNodesAction(precNodesWithValidType, _iecSymbolSetTreeTableModel, _symbolPublishingUndoRedoPerformer, _dataTypeUndoRedoPerformer));
                ReportNodesWithInvalidType(nodesWithInvalidType);

                // The list is executed through the symbol set performer, which is what makes the
                // drop undoable as one step.
                _symbolPublishingUndoRedoPerformer.ExecuteUndoableActions(actionsToExecute);
            }
        }

        private void ReportNodesWithInvalidType(IEnumerable<IecPrecompileSetNode> nodesWithInvalidType)
        {
            // An empty list shows no message at all.
            if (!nodesWithInvalidType.Any())
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Despite its name, the flag is true once an item has been written, so a comma and
            // line break come before every item but the first: nodes a of type FOO and b of type
            // BAR give "\ta : FOO,\n\tb : BAR".
            bool isFirst = false;
            foreach (IecPrecompileSetNode item in nodesWithInvalidType)
            {
                if (isFirst)
                {
                    sb.AppendLine(",");
                }

                sb.Append($"\t{item.Name} : {item.IecType}");
                isFirst = true;
            }

            var errorMsg = string.Format(Strings.InvalidSymbols_Error, sb);

            _iecSymbolPublishingEditor.APEnvironmentFacade.ShowErrorMessage(errorMsg, "InvalidSymbols");
        }

        private void AddItemToSymbolSet(IecPrecompileSetNode node)
        {
            // A single node is published by wrapping it in the same drag and drop action used for
            // drops, so it is undoable the same way.
            IUndoableAction action = new DragAndDropPrecompileNodesAction(new List<IecPrecompileSetNode> { node }, _iecSymbolSetTreeTableModel, _symbolPublishingUndoRedoPerformer, _dataTypeUndoRedoPerformer);
            _symbolPublishingUndoRedoPerformer.ExecuteUndoableAction(action);
        }

        public void NodeSelectionChanged(IEnumerable<IndexedIecSymbolSetNode> selectedNodes)
        {
            _selectedSymbolSetNodes = selectedNodes;
        }

        public override void RemoveSelectedNodes()
        {
            if (_selectedSymbolSetNodes != null)
            {
                List<IUndoableAction> actionsToExecute = new List<IUndoableAction>();

                // Each selected node is turned into its symbol set item paired with its index in
                // the view.
                IEnumerable<RemoveNodeInfo> nodesToRemove = _selectedSymbolSetNodes.Select(x => new RemoveNodeInfo(x.SymbolSetNode.SymbolSetItem, x.Index));

                actionsToExecute.Add(new RemoveItemsFromSymbolSetAction(nodesToRemove, _symbolPublishingUndoRedoPerformer));

                _symbolPublishingUndoRedoPerformer.ExecuteUndoableActions(actionsToExecute);
                _selectedSymbolSetNodes = null;
            }
        }

        public override bool Select(long nPosition)
        {
            EConfigurationAspect eAspect;
            int nCounter;
            EEditorPosition eEditorPosition;
            EEditorSubPosition eEditorSubposition;

            // The position value is decoded into the configuration aspect, a counter, the editor
            // position and a sub position; the counter is used below as the node index.
            PositionCalculator.Instance.EvaluatePosition(nPosition, out eAspect, out nCounter, out eEditorPosition, out eEditorSubposition);

            // The column index is worked out before the checks and is used only if a node is
            // found.
            byte columnIndex = PositionToColumnMappingService.Instance.MapToColumnIndex(eEditorPosition, eEditorSubposition);

            // A position is handled only when it belongs to the symbol set aspect and points at
            // the precompile or symbol set table; otherwise, or if no node has that index, false
            // is returned.
            if (EConfigurationAspect.SymbolSet == eAspect && IsSymbolRelatedControl(eEditorPosition))
            {
                IecSymbolSetNode node = IecSymbolSetTreeTableModelNodeTraverser.Instance.FindNode(_iecSymbolSetTreeTableModel, nCounter /* Index */);
                if (node != null)
                {
                    _symbolPublishingModelListener.Select(node, columnIndex);
                    return true;
                }
            }

            return false;
        }

        public override bool IsRelevantPosition(EEditorPosition eEditorPosition)
        {
            return IsSymbolRelatedControl(eEditorPosition);
        }

        public override IUndoRedoPerformer UndoRedoPerformer
        {
            get { return _symbolPublishingUndoRedoPerformer; }
        }

        public override IViewListenerSupportsNavigation NavigationHandler
        {
            get { return _symbolPublishingNavigationHandler; }
        }

        /// <summary>
        /// The performer applies the synchronization actions of the symbol set model, the same
        /// synchronizations counted when the Sync control is enabled.
        /// </summary>
        public void Synchronize()
        {
            _symbolPublishingUndoRedoPerformer.ApplySynchronizationActions(_iecSymbolSetTreeTableModel);
        }

        public override IViewListenerSupportsFilter FilterHandler { get; }

        public bool CanDisplayContextMenu(EEditorPosition eForWhichControl)
        {
            // The context menu is offered only on the symbol set table and only while at least one
            // node is selected.
            return (EEditorPosition.SymbolSet == eForWhichControl) && (_selectedSymbolSetNodes != null) && _selectedSymbolSetNodes.Any();
        }

        /// <summary>
        /// A selection yields a single access right only if the selected items share it: for
        /// example, two Read items give Read, while one Read and one Write item give None.
        /// </summary>
        public EAccessRight GetUniqueAccessRight()
        {
            if (_selectedSymbolSetNodes == null)
            {
                return EAccessRight.None;
            }

            bool hasNone = _selectedSymbolSetNodes.Any(sySeNode => sySeNode.SymbolSetNode.SymbolSetItem.AccessRights == EAccessRight.None);
            bool hasRead = _selectedSymbolSetNodes.Any(sySeNode => EAccessRight.Read == sySeNode.SymbolSetNode.SymbolSetItem.AccessRights);
            bool hasWrite = _selectedSymbolSetNodes.Any(sySeNode => EAccessRight.Write == sySeNode.SymbolSetNode.SymbolSetItem.AccessRights);
            bool hasReadWrite = _selectedSymbolSetNodes.Any(sySeNode => EAccessRight.ReadWrite == sySeNode.SymbolSetNode.SymbolSetItem.AccessRights);

            // Each branch needs its right to be present and the other three checked values absent;
            // any mix, any None item, or an empty selection falls through to None.
            if (!hasNone && hasRead && !hasWrite && !hasReadWrite)
            {
                return EAccessRight.Read;
            }
            else if (!hasNone && !hasRead && hasWrite && !hasReadWrite)
            {
                return EAccessRight.Write;
            }
            else if (!hasNone && !hasRead && !hasWrite && hasReadWrite)
            {
                return EAccessRight.ReadWrite;
            }

            return EAccessRight.None;
        }

        public void SetAccessRights(EAccessRight eAccessRight)
        {
            // The change covers the symbol set nodes of the current selection and runs as one
            // undoable action.
            IUndoableAction action = new ChangeSymbolSetItemsAccessRightAction(_selectedSymbolSetNodes.Select(x => x.SymbolSetNode),
                                                                               eAccessRight,
                                                                               _symbolPublishingUndoRedoPerformer);
            _symbolPublishingUndoRedoPerformer.ExecuteUndoableAction(action);
        }

        public void PublishTopLevelVariable(IecPrecompileVariableId variable)
        {
            // The precompile set is collected again first, so the lookup finds variables declared
            // since the last refresh.
            RefreshPrecompileSet();

            IecPrecompileSetNode node = _iecPrecompileSetTreeTableModel.FindNode(variable);
            if (node == null)
            {
                // The message names the variable as POU name, a dot and variable name, for example
                // "MainPou.counter".
                _iecSymbolPublishingEditor.APEnvironmentFacade.ShowErrorMessage(
                    string.Format(Strings.Error_CannotPublishVariable, variable.DeclarationLocation.POUName + "." + variable.Name),
                    "Error_CannotPublishVariable");
                return;
            }
            AddItemToSymbolSet(node);
        }

        public void PublishTopLevelSignature(IecPrecompileSignatureId signId)
        {
            // Same order as PublishTopLevelVariable, but the lookup searches only top level nodes
            // by signature and the error names just the POU.
            RefreshPrecompileSet();

            IecPrecompileSetNode node = _iecPrecompileSetTreeTableModel.FindTopLevelNode(signId);
            if (node == null)
            {
                _iecSymbolPublishingEditor.APEnvironmentFacade.ShowErrorMessage(
                    string.Format(Strings.Error_CannotPublishSignature, signId.POUName),
                    "Error_CannotPublishSignature");
                return;
            }

            AddItemToSymbolSet(node);
        }
    }
}
