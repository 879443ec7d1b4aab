/*
 * Base for actions that change one member of a data type. It keeps the parent data type's id and
 * the member entry, and reports the parent's node in column 1 as the affected cell.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    abstract class AbstractDataTypeMemberAction : AbstractDataTypeEntryAction
    {
        private readonly int _iParentId;
        protected readonly MemberDataTypeEntry _memberEntry;

        /// <summary>
        /// Passes a null model to the base, so only the performer is kept.
        /// </summary>
        protected AbstractDataTypeMemberAction(int iParentId, MemberDataTypeEntry memberEntry, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base(null, dataTypeUndoRedoPerformer)
        {
            _iParentId = iParentId;
            _memberEntry = memberEntry;
        }

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // The index is ignored, so any node whose Id equals the parent id counts as affected.
            return node.Id == _iParentId;
        }

        internal override int AffectedColumn
        {
            get { return 1; }
        }
    }
}
