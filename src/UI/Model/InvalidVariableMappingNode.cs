using System.Drawing;
using System.Linq;

using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Row for a member that is missing from its declaration or has a pending synchronization; it
    /// stays read-only until that synchronization is performed.
    /// </summary>
    internal class InvalidVariableMappingNode : VariableMappingNode
    {
        public InvalidVariableMappingNode(MemberDataTypeEntry memberEntry,
                                          IecDataTypeSet dataTypeSet,
                                          IVariableMappingViewListener viewListener,
                                          IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
                                          IMemberSynchronization synchronization,
                                          IAPEnvironmentFacade apEnvironmentFacade)
            : base(memberEntry, dataTypeSet, viewListener, dataTypeUndoRedoPerformer, synchronization, false,
                   Operator.FUNCTION_BLOCK == IecLanguageModelService.Instance.SignatureForId(memberEntry.DeclaringPrecompileId)?.POUType, apEnvironmentFacade)
        {
        }

        /// <summary>
        /// Without a synchronization the member is missing from its declaration, which is shown on
        /// the IEC name; otherwise columns with a pending error synchronization are in error.
        /// </summary>
        internal bool IsErrorInColumn(int iColumnIndex)
        {
            if (_synchronization == null)
                return VariableMappingTreeTableModel.COLUMNIDX_IECNAME == iColumnIndex;

            return !HintSeverityHelper.IsValid(DetermineHintSeverity(sync => sync.AffectedColumns.Contains(iColumnIndex)));
        }

        public override Image GetImage(int nColumnIndex)
        {
            return _synchronization == null && IsErrorInColumn(nColumnIndex) ? IMAGE_PROBLEM : base.GetImage(nColumnIndex);
        }
    }
}
