/*
 * Keeps the editable set of published user-defined data types. Top-level UserDefDataTypeEntry
 * objects sit in an ordered list, and MemberDataTypeEntry objects sit in a dictionary keyed by Id,
 * which parents reference through ChildIds. Both kinds draw ids from one counter, so an id is
 * unique across the two collections. CreateAndAddDataTypeFor builds the requested type from a
 * precompile description, and AddDataTypeWithAllMembers then walks its members recursively, adding
 * user-defined, non-enum types not yet present. Names pass through Utilities.CheckIdentifier,
 * removal drops a type together with its members, and AddDataTypeResult reports what each step
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    [TypeGuid("{FA5B6354-258C-44A5-931F-1FD9342D2B41}")]
    [StorageVersion("4.1.0.0")]
    public class IecDataTypeSet : GenericObject2
    {
        #region Properties
        /// <summary>
        /// Archived as "NextId", so ids keep rising across save and load.
        /// </summary>
        [DefaultSerialization("NextId"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(1)]
        private Int32 _nextId = 1;

        [DefaultSerialization("TypeEntries"), StorageVersion("4.1.0.0"),
        DefaultDuplication(DuplicationMethod.Deep),
        StorageDefaultValueEmptyCollection]
        private List<UserDefDataTypeEntry> DataTypeSet { get; set; } = new List<UserDefDataTypeEntry>();

        [DefaultSerialization("AllEntries"), StorageVersion("4.1.0.0"),
        DefaultDuplication(DuplicationMethod.Deep),
        StorageDefaultValueEmptyCollection]
        private Dictionary<Int32, MemberDataTypeEntry> MemberEntrySet { get; set; } = new Dictionary<Int32, MemberDataTypeEntry>();

        #endregion

        #region Construction
        public IecDataTypeSet()
        {
        }
        #endregion

        #region Public
        public IEnumerable<UserDefDataTypeEntry> GetAllMatchingDataTypeEntries(IecTypeInfo iecType)
        {
            // Compares only OriginalIecType through IecTypeInfo.Matches, so array and non-array
            // infos of one type find the same entries. The query is evaluated lazily on each
            // enumeration.
            return DataTypeSet.Where(d => iecType.Matches(d.IecType));
        }

        /// <summary>
        /// Returns members in ChildIds order. A child id missing from the dictionary makes
        /// MemberEntryFor throw KeyNotFoundException.
        /// </summary>
        public IEnumerable<MemberDataTypeEntry> GetMemberEntriesFor(UserDefDataTypeEntry parent)
        {
            var entries = new List<MemberDataTypeEntry>();
            foreach (Int32 childId in parent.ChildIds)
                entries.Add(MemberEntryFor(childId));

            return entries;
        }

        public IEnumerable<UserDefDataTypeEntry> AllDataTypes()
        {
            return DataTypeSet;
        }

        public HashSet<String> AllDataTypeNames()
        {
            // Case-insensitive, so "Motor" and "MOTOR" count as one name. This set is passed as
            // the taken names to CheckIdentifier.
            return new HashSet<String>(DataTypeSet.Select(x => x.SymbolType), StringComparer.InvariantCultureIgnoreCase);
        }

        public Boolean ContainsDataType(String stSymbolTypeToCheck)
        {
            return TryGetDataTypeByName(stSymbolTypeToCheck) != null;
        }

        /// <summary>
        /// Uses a case-insensitive match and returns the first hit in list order, or null.
        /// </summary>
        public UserDefDataTypeEntry TryGetDataTypeByName(String symbolType)
        {
            return DataTypeSet.FirstOrDefault(entry => entry.SymbolType.Equals(symbolType, StringComparison.InvariantCultureIgnoreCase));
        }

        public UserDefDataTypeEntry FindEntryById(Int32 id)
        {
            return DataTypeSet.FirstOrDefault(x => x.Id == id);
        }

        public MemberDataTypeEntry MemberEntryFor(Int32 id)
        {
            // Indexer lookup, which throws KeyNotFoundException for an unknown id rather than
            // returning null.
            return MemberEntrySet[id];
        }

        public Boolean ExistsEntry(Int32 id)
        {
            return FindEntryById(id) != null;
        }
        #endregion

        #region Internal
        internal void AddDataType(UserDefDataTypeEntry entry)
        {
            DataTypeSet.Add(entry);
        }

        internal void InsertDataType(UserDefDataTypeEntry entry, Int32 iIndex)
        {
            // A negative or too-large index, including one equal to Count, appends at the end.
            if (0 <= iIndex && iIndex < DataTypeSet.Count)
                DataTypeSet.Insert(iIndex, entry);
            else
                DataTypeSet.Add(entry);
        }

        internal void AddMemberEntry(MemberDataTypeEntry entry)
        {
            // Dictionary.Add throws ArgumentException if the Id is already present.
            MemberEntrySet.Add(entry.Id, entry);
        }

        internal IEnumerable<AddDataTypeResult> CreateAndAddDataTypeFor(PrecompileInfoItem item, IAPEnvironmentFacade apEnvironmentFacade)
        {
            // Builds the entry and its member entries before the name check, so the members
            // already hold ids and sit in the dictionary whatever name results.
            var entry = CreateDataTypeEntryFor(item);
            // Checks the proposed name against the names present. A non-empty message is shown,
            // but the entry is still added.
            entry.SymbolType = Utilities.CheckIdentifier(entry.SymbolType, AllDataTypeNames(), out String message);
            if (!String.IsNullOrEmpty(message))
                apEnvironmentFacade.ShowErrorMessage(message, "Information_NameIsNotAValidIdentifier");
            AddDataType(entry);

            // The requested type is always first in the results and is reported as newly created.
            var results = new List<AddDataTypeResult>
            {
                new AddDataTypeResult(true, entry, GetMemberEntriesFor(entry))
            };
            // The recursive pass also visits the item itself. Its entry, just added, is found and
            // skipped when its SymbolType still equals the default symbol name, so otherwise only
            // newly added nested types follow.
            results.AddRange(AddDataTypeWithAllMembers(item).Where(x => x.CreatedNewEntries));

            return results;
        }

        internal IEnumerable<AddDataTypeResult> CreateAndAddDataTypeFor(IecPrecompileSignatureId id, IAPEnvironmentFacade apEnvironmentFacade)
        {
            var createdEntries = new List<AddDataTypeResult>();
            // Takes the first available item whose PrecompileId == id. If there is none, a single
            // result with CreatedNewEntries false and a null entry and null members is returned.
            var precompileInfoSignature = apEnvironmentFacade.AvailableDataTypeSetToRead.All().FirstOrDefault(x => x.PrecompileId == id);
            if (precompileInfoSignature == null)
            {
                createdEntries.Add(new AddDataTypeResult(false, null, null));
                return createdEntries;
            }
            // Writes the lookup id onto the found item before delegating.
            precompileInfoSignature.PrecompileId = id;
            return CreateAndAddDataTypeFor(precompileInfoSignature, apEnvironmentFacade);
        }

        /// <summary>
        /// Results come out in post-order: each member's results, in BaseTypeMembers order, precede
        /// the result for the item itself. Every visited item yields one result, even when nothing
        /// was created.
        /// </summary>
        internal IEnumerable<AddDataTypeResult> AddDataTypeWithAllMembers(IPrecompileMemberDescription item)
        {
            Boolean bCreatedNewUserType = false;
            UserDefDataTypeEntry entry;
            var newMemberEntries = new List<MemberDataTypeEntry>();
            var matchingEntries = GetAllMatchingDataTypeEntries(item.IecType).ToArray();
            var checkedEntries = new List<AddDataTypeResult>();

            // Only user-defined, non-enum types get entries. Enums and other types give a null
            // entry, but their members are still walked below.
            if (item.IecType.IsUserdefType && !item.IecType.IsEnum)
            {
                String symbolType = item.IecType.GetDefaultSymbolName();
                // Needs an exact, case-sensitive SymbolType match with the default name, unlike
                // TryGetDataTypeByName. An entry whose SymbolType was changed is not found here,
                // so a new one is created unless the type is flagged IsDummyOriginalIecType.
                entry = matchingEntries.FirstOrDefault(e => e.SymbolType == symbolType);
                // A type with IsDummyOriginalIecType set is not created here, and its entry stays
                // null.
                if (entry == null && item.IecType.IsDummyOriginalIecType == false)
                {
                    entry = CreateDataTypeEntryFor(item);
                    AddDataType(entry);
                    newMemberEntries.AddRange(GetMemberEntriesFor(entry));
                    bCreatedNewUserType = true;
                }
            }
            else
            {
                entry = null;
            }

            foreach (var m in item.BaseTypeMembers)
                checkedEntries.AddRange(AddDataTypeWithAllMembers(m));

            checkedEntries.Add(new AddDataTypeResult(bCreatedNewUserType, entry, newMemberEntries));

            return checkedEntries;
        }

        internal UserDefDataTypeEntry RemoveDataTypeAndMembers(Int32 id)
        {
            // Returns the removed entry, or returns null and changes nothing when no top-level
            // entry has the id.
            var entry = FindEntryById(id);
            if (entry != null)
                RemoveDataTypeAndMembers(entry);
            return entry;
        }

        internal void RemoveDataTypeAndMembers(UserDefDataTypeEntry entry)
        {
            DataTypeSet.Remove(entry);
            RemoveMemberEntriesOf(entry);
            // Also removes any member entry keyed by the parent's own Id; Dictionary.Remove
            // ignores absent keys.
            MemberEntrySet.Remove(entry.Id);
        }

        private void RemoveMemberEntriesOf(UserDefDataTypeEntry entry)
        {
            foreach (Int32 childId in entry.ChildIds)
                MemberEntrySet.Remove(childId);
        }

        private UserDefDataTypeEntry CreateDataTypeEntryFor(IPrecompileMemberDescription item)
        {
            var entry = CreateDataTypeEntryFor(item.IecType);
            CreateDataTypeMemberEntries(item, entry);
            return entry;
        }

        private UserDefDataTypeEntry CreateDataTypeEntryFor(IecTypeInfo iecType)
        {
            // The name is made unique before the entry is added, so it is checked only against
            // entries already in the list.
            var uniqueDataTypeName = GetUniqueDataTypeNameFor(iecType, true);
            _ISignature signature = IecLanguageModelService.Instance.SignatureForId(iecType.OriginalIecTypeSignatureId) as _ISignature;
            UInt32 checkSum = IecSymbolCollectorService.InstanceCollector.CalculateChecksumForUserdefType(signature);
            // Arrays are stored as their element type via GetBaseTypeInfo, and the checksum is
            // computed from the resolved signature. The entry takes its id before any of its
            // members do.
            var entry = new UserDefDataTypeEntry(iecType.GetBaseTypeInfo(), checkSum)
            {
                Id = NextId(),
                SymbolType = uniqueDataTypeName
            };
            return entry;
        }

        private void CreateDataTypeMemberEntries(IPrecompileMemberDescription item, UserDefDataTypeEntry parentEntry)
        {
            // For an alias the members are owned by the base type's signature, otherwise by the
            // original type's.
            var owningTypeId = item.IecType.IsAlias ? item.IecType.BaseIecTypeSignatureId : item.IecType.OriginalIecTypeSignatureId;
            foreach (var member in item.BaseTypeMembers)
            {
                // Member ids follow the parent's: a parent with id 5 and three members yields
                // members 6, 7 and 8. They are added to the dictionary and to ChildIds in member
                // order.
                var memberEntry = CreateMemberEntry(owningTypeId, member);
                memberEntry.ParentId = parentEntry.Id;
                MemberEntrySet.Add(memberEntry.Id, memberEntry);
                parentEntry.AddChildId(memberEntry.Id);
            }
        }

        internal MemberDataTypeEntry CreateMemberEntry(IecPrecompileSignatureId owningTypeId, IPrecompileMemberDescription item)
        {
            // Passes bIsTopLevelItem false, so the name is checked against an empty set and no
            // existing type name forces a change. Neither overload adds the entry to the set;
            // AddMemberEntry does that.
            var uniqueDataTypeName = GetUniqueDataTypeNameFor(item.IecType, false);
            return new MemberDataTypeEntry(owningTypeId)
            {
                Id = NextId(),
                Name = item.Name,
                NameExported = item.Name,
                IecType = item.IecType,
                SymbolType = uniqueDataTypeName,
                Checked = true
            };
        }

        /// <summary>
        /// Copies the fields into a new entry with a fresh id, and NameExported is taken from the
        /// existing Name.
        /// </summary>
        internal MemberDataTypeEntry CreateMemberEntry(MemberDataTypeEntry existingItem)
        {
            return new MemberDataTypeEntry(existingItem.DeclaringPrecompileId)
            {
                Id = NextId(),
                Name = existingItem.Name,
                NameExported = existingItem.Name,
                IecType = existingItem.IecType,
                SymbolType = existingItem.SymbolType,
                Checked = existingItem.Checked
            };
        }

        private Int32 NextId()
        {
            // Post-increment: returns the current value and then advances it, so ids are not
            // reused after removal.
            return _nextId++;
        }

        internal String UpdateDataTypeWithUniqueName(UserDefDataTypeEntry dataTypeEntry, String stSymbolTypeNew, IAPEnvironmentFacade apEnvironmentFacade)
        {
            String stSymbolTypeOriginal = dataTypeEntry.SymbolType;
            // The taken set includes the entry's own current name. A null result from
            // CheckIdentifier keeps the original name, and the name written is returned.
            String stFixedSymbolName = Utilities.CheckIdentifier(stSymbolTypeNew, AllDataTypeNames(), out String message) ?? stSymbolTypeOriginal;
            dataTypeEntry.SymbolType = stFixedSymbolName;
            if (!String.IsNullOrEmpty(message))
                apEnvironmentFacade.ShowErrorMessage(message, "Information_NameIsNotAValidIdentifier");

            return stFixedSymbolName;
        }

        private String GetUniqueDataTypeNameFor(IecTypeInfo iecType, Boolean bIsTopLevelItem)
        {
            // Only user-defined types are adjusted. For a top-level item the name is checked
            // against all existing type names.
            String stDataTypeNameExported = iecType.GetDefaultSymbolName();
            if (iecType.IsUserdefType)
            {
                HashSet<String> definedDataTypes = bIsTopLevelItem ? AllDataTypeNames() : new HashSet<String>();
                stDataTypeNameExported = Utilities.CheckIdentifier(stDataTypeNameExported, definedDataTypes, out _);
            }
            return stDataTypeNameExported;
        }

        internal Boolean IsValid(out IEnumerable<IMessage> messages)
        {
            return IecDataTypeSetValidatorService.Instance.IsValid(this, DataTypeSet, out messages);
        }

        public IecDataTypeSet Duplicate()
        {
            // AfterDeserialize runs on the clone before it is returned.
            IecDataTypeSet set = (IecDataTypeSet)Clone();
            set.AfterDeserialize();
            return set;
        }

        internal IEnumerable<MemberDataTypeEntry> AllMembersOfUserDefType()
        {
            // Scans member entries only; top-level entries are not included.
            return MemberEntrySet.Values.Where(memberEntry => memberEntry.IecType.IsUserdefType);
        }
        #endregion
    }

    /// <summary>
    /// One result per visited type: whether it was newly created, its entry (null when none applies
    /// or the lookup failed), and its member entries, empty when nothing was created.
    /// </summary>
    public struct AddDataTypeResult
    {
        #region Public
        public readonly Boolean CreatedNewEntries;
        public readonly UserDefDataTypeEntry Entry;
        public readonly IEnumerable<MemberDataTypeEntry> MembersOfEntry;
        #endregion

        #region Construction
        public AddDataTypeResult(Boolean createdNewEntries, UserDefDataTypeEntry entry, IEnumerable<MemberDataTypeEntry> membersOfEntry)
        {
            CreatedNewEntries = createdNewEntries;
            Entry = entry;
            MembersOfEntry = membersOfEntry;
        }
        #endregion
    }
}
