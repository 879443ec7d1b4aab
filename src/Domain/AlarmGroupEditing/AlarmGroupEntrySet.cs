/*
 * Holds the persisted list of alarm group entries and offers lookup, add and remove on it. Lookups
 * scan the list linearly by Guid. The Guid-based add refuses category nodes and reuses an existing
 * entry rather than adding a duplicate, while the entry-based add appends without any check. Both
 * remove paths end in List.Remove, which matches by the entry's Guid-based equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup;

namespace ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing
{
    [TypeGuid("{F6746A78-F6DA-4E10-ACF4-02C1596ACE7E}")]
    [StorageVersion("4.6.0.0")]
    public class AlarmGroupEntrySet : GenericObject2
    {
        /// <summary>
        /// Internal, so code outside this assembly can only query the list through
        /// FindEntryByObjectGuid and ExistsEntry.
        /// </summary>
        [DefaultSerialization("AlarmGroupEntries"), StorageDefaultValueEmptyCollection, StorageVersion("4.6.0.0")]
        [DefaultDuplication(DuplicationMethod.AddIfNotExists)]
        internal List<AlarmGroupEntry> AlarmGroupEntries { get; private set; } = new List<AlarmGroupEntry>();

        public AlarmGroupEntrySet()
        {
        }

        public AlarmGroupEntry FindEntryByObjectGuid(Guid objectGuid)
        {
            // Returns the first entry with the Guid, or null when none matches. The cost grows
            // linearly with the list size.
            return AlarmGroupEntries.FirstOrDefault(x => x.ObjectGuid.Equals(objectGuid));
        }

        public bool ExistsEntry(Guid objectGuid)
        {
            return FindEntryByObjectGuid(objectGuid) != null;
        }

        /// <summary>
        /// Appends without looking for an existing entry with the same Guid, so a caller that needs
        /// uniqueness must check ExistsEntry first.
        /// </summary>
        internal void AddAlarmGroupEntry(AlarmGroupEntry entry)
        {
            AlarmGroupEntries.Add(entry);
        }

        internal RemoveAlarmGroupResult RemoveAlarmGroupEntry(AlarmGroupEntry entry)
        {
            return new RemoveAlarmGroupResult(AlarmGroupEntries.Remove(entry), entry);
        }

        /// <summary>
        /// For a Guid G not yet present, a new entry is appended and (true, entry) is returned. A
        /// second call with G returns (false, that same entry), and the list still holds one item
        /// for G. A category node gives (false, null) and never touches the list.
        /// </summary>
        internal AddAlarmGroupResult AddAlarmGroupEntry(Guid alarmGroupObjectGuid, bool isCategoryNode)
        {
            if (isCategoryNode)
            {
                return new AddAlarmGroupResult(false, null);
            }

            var existingEntry = FindEntryByObjectGuid(alarmGroupObjectGuid);

            if (existingEntry == null)
            {
                var newEntry = AlarmGroupEntry.CreateAlarmGroupEntry(alarmGroupObjectGuid);

                AlarmGroupEntries.Add(newEntry);

                return new AddAlarmGroupResult(true, newEntry);
            }

            return new AddAlarmGroupResult(false, existingEntry);
        }

        /// <summary>
        /// A null node throws ArgumentNullException before the list is accessed. Otherwise this
        /// delegates to the entry-based overload with the node's entry.
        /// </summary>
        internal RemoveAlarmGroupResult RemoveAlarmGroupEntry(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode)
        {
            if (alarmGroupSetTreeTableNode == null)
            {
                throw new ArgumentNullException(nameof(alarmGroupSetTreeTableNode));
            }

            return RemoveAlarmGroupEntry(alarmGroupSetTreeTableNode.AlarmGroupEntry);
        }
    }
}
