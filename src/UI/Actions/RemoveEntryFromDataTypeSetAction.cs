/*
 * Undoable action that removes a user-defined data type entry and its members from the data type
 * set. Redo removes the entry by id through the performer and keeps the returned entry, its id and
 * its member entries. Undo adds the entry and members back at the index given at construction,
 * after restoring the kept id. No tree model is passed to the base class.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal class RemoveEntryFromDataTypeSetAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private UserDefDataTypeEntry _dataTypeEntry;
        private readonly int _iIndex;
        /// <summary>
        /// Id of the removed entry as seen by Redo; it stays 0 until Redo runs.
        /// </summary>
        private int _entryId;
        private IEnumerable<MemberDataTypeEntry> _memberDataTypeEntries;

        internal RemoveEntryFromDataTypeSetAction(UserDefDataTypeEntry entry, int iIndex, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            :base((IecDataTypeSetTreeTableModel)null, dataTypeUndoRedoPerformer)
        {
            _dataTypeEntry = entry;
            _iIndex = iIndex;
        }

        public string Description
        {
            get { return string.Format(Strings.RemoveSymbolTypeFromDataTypeSet_Description, _dataTypeEntry.SymbolType, _dataTypeEntry.Id); }
        }

        public object Undo()
        {
            // The entry's id is restored only when Redo stored a positive id, e.g. 42 is written
            // back while 0 leaves the entry's current id unchanged.
            if (_entryId > 0)
            {
                _dataTypeEntry.Id = _entryId;
            }

            _dataTypeUndoRedoPerformer.AddEntryAndMembersToDataTypeSet(true, _dataTypeEntry, _iIndex, _memberDataTypeEntries);

            return this;
        }

        public object Redo()
        {
            // The returned entry replaces the stored one, and the out parameter keeps its members
            // for Undo.
            _dataTypeEntry = _dataTypeUndoRedoPerformer.RemoveEntryAndMembersFromDataTypeSet(true, _dataTypeEntry.Id, out _memberDataTypeEntries);
            _entryId = _dataTypeEntry.Id;

            return this;
        }

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // Affected nodes are found by entry id, not by the index argument.
            return _dataTypeEntry.Id == node.DataTypeEntry.Id;
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }
    }
}
