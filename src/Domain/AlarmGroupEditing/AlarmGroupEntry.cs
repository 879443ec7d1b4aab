/*
 * Defines a persisted reference to an alarm group, identified only by the alarm group's object
 * Guid, and two small result holders that report whether an add or remove on an entry set changed
 * anything. Entries are built through the internal factory, which sets the Guid once. Equality and
 * hashing both rest on that Guid alone, so list lookups and removals treat two separately created
 * entries for the same alarm group as the same item.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing
{
    [TypeGuid("{F437BCBB-783E-434C-BDEF-C6E2589B425F}")]
    [StorageVersion("4.6.0.0")]
    public sealed class AlarmGroupEntry : GenericObject2, IEquatable<AlarmGroupEntry>
    {
        /// <summary>
        /// Only CreateAlarmGroupEntry assigns this in the class, through the private setter. An
        /// entry built with the public constructor keeps Guid.Empty.
        /// </summary>
        [DefaultSerialization("ObjectGuid"), StorageVersion("4.6.0.0")]
        [DefaultDuplication(DuplicationMethod.Disabled)]
        public Guid ObjectGuid { get; private set; } = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupEntry"/> class.
        /// </summary>
        public AlarmGroupEntry()
        {
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Compares exact runtime types before the typed overload runs, so objects of any other
            // type are rejected here.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as AlarmGroupEntry);
        }

        public bool Equals(AlarmGroupEntry other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two distinct instances are equal when they carry the same Guid, e.g. two entries
            // both created for Guid G.
            return ObjectGuid.Equals(other.ObjectGuid);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                const int Prime1 = 17;
                const int Prime2 = 23;
                // The seed is 17 * 23 = 391, and the Guid's hash is added to it. Running inside
                // unchecked lets the sum wrap on overflow instead of throwing. Equal Guids always
                // give equal hashes, which matches Equals.
                int iHashCode = Prime1 * Prime2;

                iHashCode += ObjectGuid.GetHashCode();

                return iHashCode;
            }
        }

        internal static AlarmGroupEntry CreateAlarmGroupEntry(Guid alarmGroupObjectGuid)
        {
            return new AlarmGroupEntry { ObjectGuid = alarmGroupObjectGuid };
        }
    }

    /// <summary>
    /// Returned by AlarmGroupEntrySet.AddAlarmGroupEntry(Guid, bool). CreatedEntry is true only
    /// when a new entry was appended, and Entry is the new or existing entry, or null for a
    /// category node.
    /// </summary>
    public class AddAlarmGroupResult
    {
        public bool CreatedEntry { get; }
        public AlarmGroupEntry Entry { get; }

        public AddAlarmGroupResult(bool createdNewEntry, AlarmGroupEntry entry)
        {
            CreatedEntry = createdNewEntry;
            Entry = entry;
        }
    }

    /// <summary>
    /// RemovedEntry carries the List.Remove result, so it is false when the entry was not in the
    /// set. Entry is the entry that was asked for in either case.
    /// </summary>
    public class RemoveAlarmGroupResult
    {
        public bool RemovedEntry { get; }
        public AlarmGroupEntry Entry { get; }

        public RemoveAlarmGroupResult(bool removedEntry, AlarmGroupEntry entry)
        {
            RemovedEntry = removedEntry;
            Entry = entry;
        }
    }
}
