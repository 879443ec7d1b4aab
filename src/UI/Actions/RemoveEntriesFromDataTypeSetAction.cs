/*
 * Removes user-defined data-type entries, together with their member entries, from a data-type set
 * as one undoable step. Redo removes each entry through the performer by its id and replaces the
 * stored list with what the performer returns, including the removed entry's id and members. Undo
 * adds each stored entry back with its members at its recorded index, first restoring the recorded
 * id when it is positive. Both pass a flag that is true for the entry that matches the list's last
 * one. The base gets a null model.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    /// <summary>
    /// Being a struct, a copy held in a foreach variable cannot have EntryId or
    /// MemberDataTypeEntries set. Redo therefore builds new values and replaces the whole list.
    /// </summary>
    internal struct IndexedUserDefDataTypeEntry
    {
        internal IndexedUserDefDataTypeEntry(int index, UserDefDataTypeEntry entry)
        {
            Index = index;
            UserDefDataTypeEntry = entry;
            // An EntryId of 0 means no id was recorded, and Undo then leaves the entry's Id as it
            // is.
            EntryId = 0;
            MemberDataTypeEntries = null;
        }

        internal int Index { get; }
        internal int EntryId { get; set; }
        internal UserDefDataTypeEntry UserDefDataTypeEntry { get; }
        internal IEnumerable<MemberDataTypeEntry> MemberDataTypeEntries { get; set; }
    }

    internal class RemoveEntriesFromDataTypeSetAction : AbstractDataTypeEntryAction, IUndoableAction
    {
        private IEnumerable<IndexedUserDefDataTypeEntry> _dataTypeEntries;

        internal RemoveEntriesFromDataTypeSetAction(IEnumerable<IndexedUserDefDataTypeEntry> entries, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
            : base((IecDataTypeSetTreeTableModel)null, dataTypeUndoRedoPerformer)
        {
            _dataTypeEntries = entries;
        }

        #region IUndoableAction Members

        public string Description
        {
            get
            {
                return Strings.RemoveSymbolTypeFromDataTypeSet_Description;
            }
        }

        public object Undo()
        {
            foreach (IndexedUserDefDataTypeEntry indexedDataTypeEntry in _dataTypeEntries)
            {
                if (indexedDataTypeEntry.EntryId > 0)
                {
                    // The stored entry's Id is set back before it is added again, so the entry
                    // returns with the id it had when removed.
                    indexedDataTypeEntry.UserDefDataTypeEntry.Id = indexedDataTypeEntry.EntryId; //We must give the precompiler the chance to build the right assignment again!
                }
                // The flag compares entry objects by ==, so it is true only for the entry that
                // matches the last stored one. Last() is evaluated again on every pass through the
                // loop.
                bool bIsLastRow = (indexedDataTypeEntry.UserDefDataTypeEntry == _dataTypeEntries.Last().UserDefDataTypeEntry);
                _dataTypeUndoRedoPerformer.AddEntryAndMembersToDataTypeSet(bIsLastRow, indexedDataTypeEntry.UserDefDataTypeEntry, indexedDataTypeEntry.Index, indexedDataTypeEntry.MemberDataTypeEntries);
            }
            return this;
        }

        public object Redo()
        {
            List<IndexedUserDefDataTypeEntry> lstNewDataTypeEntries = new List<IndexedUserDefDataTypeEntry>();
            foreach (IndexedUserDefDataTypeEntry indexedDataTypeEntry in _dataTypeEntries)
            {
                bool bIsLastRow = (indexedDataTypeEntry.UserDefDataTypeEntry == _dataTypeEntries.Last().UserDefDataTypeEntry);
                IEnumerable<MemberDataTypeEntry> oMemberEntries;
                // The performer returns the removed entry and, through the out parameter, the
                // member entries removed with it. Undo needs both to rebuild the entry.
                UserDefDataTypeEntry oRemovedEntry = _dataTypeUndoRedoPerformer.RemoveEntryAndMembersFromDataTypeSet(bIsLastRow, indexedDataTypeEntry.UserDefDataTypeEntry.Id, out oMemberEntries); //contains the formerly assigned symbol as well
                IndexedUserDefDataTypeEntry oTmp = new IndexedUserDefDataTypeEntry(indexedDataTypeEntry.Index, oRemovedEntry);
                oTmp.EntryId = oRemovedEntry.Id;
                oTmp.MemberDataTypeEntries = oMemberEntries;
                lstNewDataTypeEntries.Add(oTmp);
            }
            // From here on, Undo and IsAffectedNode use the entries that the performer returned,
            // not the ones passed to the constructor.
            _dataTypeEntries = lstNewDataTypeEntries;
            return this;
        }

        #endregion //IUndoableAction Members

        #region Base Overrides

        internal override bool IsAffectedNode(IecDataTypeNode node, int iIndex)
        {
            // A node is affected when any stored entry has the same Id as the node's entry.
            return _dataTypeEntries.Any(x => x.UserDefDataTypeEntry.Id == node.DataTypeEntry.Id);
        }

        internal override int AffectedColumn
        {
            get { return 0; }
        }

        #endregion //Base Overrides
    }
}
