/*
 * Records, as an undoable step, a checksum change for a user-defined data-type entry that has been
 * synchronized. The constructor keeps the entry's current checksum as the old value. It computes
 * the new value from the language-model signature found for the entry's precompile id. Redo and
 * Undo each set the entry's checksum by id through the performer, and the action reports column 1
 * as affected.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class UserDefDataTypeEntrySynchronizedCompletedAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private readonly int _iId;
        private readonly uint _uiNewChecksum;
        private readonly uint _uiOldChecksum;

        internal UserDefDataTypeEntrySynchronizedCompletedAction(UserDefDataTypeEntry dataTypeEntry, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer) : base((IecDataTypeSetTreeTableModel)null, dataTypeUndoRedoPerformer)
        {
            _iId = dataTypeEntry.Id;
            var temp = IecLanguageModelService.Instance.SignatureForId(dataTypeEntry.PrecompileId) as _3S.ElreVia.LanguageModelManager.InternalInterfaces._ISignature;
            // If the signature lookup gives nothing, or something that is not an _ISignature, the
            // new checksum stays 0, and Redo then writes 0.
            if (temp != null)
            {
                _uiNewChecksum = IecSymbolCollectorService.InstanceCollector.CalculateChecksumForUserdefType(temp);
            }
            // The old checksum is read from the entry when the action is constructed, so it is the
            // value the entry had before the change.
            _uiOldChecksum = dataTypeEntry.Checksum;
        }

        #region IUndoActions Members

        public string Description
        {
            get
            {
                return string.Format(Strings.UserDefDataTypeEntrySynchronizedCompletedAction_Description, _iId, _uiOldChecksum, _uiNewChecksum);
            }
        }

        public object Redo()
        {
            _dataTypeUndoRedoPerformer.ChangeChecksum(_iId, _uiNewChecksum);

            return this;
        }

        public object Undo()
        {
            _dataTypeUndoRedoPerformer.ChangeChecksum(_iId, _uiOldChecksum);

            return this;
        }

        #endregion //IUndoActions Members

        #region Base Overrides

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // This compares the stored id with the node's own Id.
            return node.Id == _iId;
        }

        internal override int AffectedColumn
        {
            get { return 1; }
        }

        #endregion //Base Overrides
    }
}
