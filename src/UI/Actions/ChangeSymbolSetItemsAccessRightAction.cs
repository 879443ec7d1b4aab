/*
 * Applies one access right to several symbol set items as a single undoable step. The constructor
 * snapshots each item's id and current access right into private change records, so Undo can write
 * back each item's own old value even when the items started with different rights. Redo and Undo
 * walk the same records through the undo/redo performer and mark only the final call of the batch
 * as last.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class ChangeSymbolSetItemsAccessRightAction : AbstractSymbolSetItemAction, IUndoableAction
    {
        internal ChangeSymbolSetItemsAccessRightAction(IEnumerable<IecSymbolSetNode> symbolSetNodes, EAccessRight eNewAccessRight,
            ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer)
            : base(null, symbolPublishingUndoRedoPerformer)
        {
            // ToArray builds the records once, here, so the old access rights are read before any
            // change is applied. A lazy query would read them again on each enumeration and would
            // also create fresh record objects on each pass.
            _accessRightChanges = symbolSetNodes.Select(sySeNode =>
                new SymbolSetItemAccessRightChange(sySeNode, eNewAccessRight)).ToArray();
            _eNewAccessRight = eNewAccessRight;
        }

        public string Description => string.Format(Strings.ChangeSymbolSetItemsAccessRightAction_Description, _eNewAccessRight);

        public object Redo()
        {
            foreach (SymbolSetItemAccessRightChange accessRightChange in _accessRightChanges)
            {
                // This compares references with the final record. For an empty selection the loop
                // body never runs, so Last() is never reached.
                bool bLast = accessRightChange == _accessRightChanges.Last();
                _symbolPublishingUndoRedoPerformer.ChangeAccessRightsOfSymbolSetItem(bLast, accessRightChange.Id, accessRightChange.NewAccessRight);
            }

            return this;
        }

        public object Undo()
        {
            foreach (SymbolSetItemAccessRightChange accessRightChange in _accessRightChanges)
            {
                bool bLast = accessRightChange == _accessRightChanges.Last();
                _symbolPublishingUndoRedoPerformer.ChangeAccessRightsOfSymbolSetItem(bLast, accessRightChange.Id, accessRightChange.OldAccessRight);
            }

            return this;
        }

        internal override bool IsAffectedNode(IecSymbolSetNode node, int iIndex)
        {
            // Nodes are matched by symbol set item id; iIndex is not used.
            return _accessRightChanges.Any(change => change.Id == node.SymbolSetItem.Id);
        }

        internal override int AffectedColumn => 4;

        private class SymbolSetItemAccessRightChange
        {
            internal int Id { get; private set; }
            internal EAccessRight OldAccessRight { get; private set; }
            internal EAccessRight NewAccessRight { get; private set; }

            internal SymbolSetItemAccessRightChange(IecSymbolSetNode sySeNode, EAccessRight eAccessRightNew)
            {
                Id = sySeNode.SymbolSetItem.Id;
                OldAccessRight = sySeNode.SymbolSetItem.AccessRights;
                NewAccessRight = eAccessRightNew;
            }
        }
        private readonly IEnumerable<SymbolSetItemAccessRightChange> _accessRightChanges;
        private readonly EAccessRight _eNewAccessRight;
    }
}
