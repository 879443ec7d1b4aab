/*
 * Base for actions that apply one kind of change to several members at once. The subclass builds
 * one change description per variable-mapping node through DetermineChanges, and Redo and Undo
 * replay the stored descriptions through the subclass's per-change overloads.
 */
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractDataTypeMembersModifyingAction : AbstractDataTypeMemberAction
    {
        protected IEnumerable<AbstractMemberDataTypeEntryChangeDescription> _changes;

        /// <summary>
        /// No member entry is stored here, because the per-member data lives in _changes.
        /// </summary>
        protected AbstractDataTypeMembersModifyingAction(int iParentId, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(iParentId, null, dataTypeUndoRedoPerformer)
        {
        }

        protected abstract AbstractMemberDataTypeEntryChangeDescription CreateDescription(VariableMappingNode variableMappingNode);

        protected abstract void Redo(AbstractMemberDataTypeEntryChangeDescription change);

        protected abstract void Undo(AbstractMemberDataTypeEntryChangeDescription change);

        protected void DetermineChanges(IEnumerable<VariableMappingNode> variableMappingNodes)
        {
            // ToArray builds the descriptions once, so any old values they capture are read now
            // rather than each time _changes is enumerated.
            _changes = variableMappingNodes.Select(varMapNode => CreateDescription(varMapNode)).ToArray();
            // Only the last description has DoUpdates set; Last throws if no nodes were given.
            _changes.Last().DoUpdates = true;
        }

        public object Redo()
        {
            foreach (AbstractMemberDataTypeEntryChangeDescription change in _changes)
            {
                Redo(change);
            }
            return this;
        }

        public object Undo()
        {
            // Undo walks the changes in the same order as Redo, not reversed, so the DoUpdates
            // flag again lands on the final call.
            foreach (AbstractMemberDataTypeEntryChangeDescription change in _changes)
            {
                Undo(change);
            }
            return this;
        }
    }
}
