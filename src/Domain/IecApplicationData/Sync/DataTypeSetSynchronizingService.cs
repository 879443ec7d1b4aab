/*
 * Compares a user-defined data type entry against the current precompile state of its declaring
 * signature and returns the synchronizations that would bring the entry's members back in line.
 * The public Synchronize narrows the signature, builds a structured precompile item and compares a
 * fresh checksum with the one stored on the entry. A matching checksum runs only the checks for
 * vanished referenced types and invalid enum base types. A differing one first diffs members for
 * additions, type changes and removals, then runs the enum check, and all results are concatenated
 * in call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.LanguageModelManager;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync
{
    /// <summary>
    /// Singleton with no fields: the private constructor leaves Instance as the only object, and
    /// nothing is kept between calls, so one instance serves every data type.
    /// </summary>
    class DataTypeSetSynchronizingService
    {
        private DataTypeSetSynchronizingService()
        {
        }

        internal static DataTypeSetSynchronizingService Instance { get; } = new DataTypeSetSynchronizingService();

        /// <summary>
        /// The signature is narrowed with an as-cast, so one that is null or does not implement
        /// _ISignature reaches the private overload as null and yields no synchronizations.
        /// </summary>
        public IEnumerable<ISynchronization> Synchronize(
            IecDataTypeSet dataTypeSet,
            UserDefDataTypeEntry userDefDataTypeEntry,
            ISignature sign,
            IVariableMappingViewListener variableMappingViewListener,
            IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
        {
            return Synchronize(dataTypeSet, userDefDataTypeEntry, sign as _ISignature, variableMappingViewListener,
                dataTypeUndoRedoPerformer);
        }

        private IEnumerable<ISynchronization> Synchronize(IecDataTypeSet dataTypeSet,
            UserDefDataTypeEntry userDefDataTypeEntry, _ISignature sign,
            IVariableMappingViewListener variableMappingViewListener, IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer)
        {
            if (sign == null)
            {
                return Enumerable.Empty<ISynchronization>();
            }

            IEnumerable<MemberDataTypeEntry> entries = dataTypeSet.GetMemberEntriesFor(userDefDataTypeEntry);
            IPreCompileContext preCompileSetOfSignature =
                (IPreCompileContext) APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(sign);
            // Without a structured item there is nothing to diff against, so a single error hint
            // on column 2 is returned and none of the member checks run.
            PrecompileInfoItem structuredTypeItem = IecSymbolCollectorService.InstanceCollector.CreateStructuredItem(preCompileSetOfSignature, sign, string.Empty);
            if (structuredTypeItem == null)
            {
                return new ISynchronization[]
                {
                    new OnlyHintProvidingSynchronization(
                        EMessageId.ErrSymbolTypeWithoutMembers,
                        string.Format(Strings.SymbolTypeEmpty_Error, userDefDataTypeEntry.SymbolType, userDefDataTypeEntry.IecType.UserReadableName), Severity.Error, 2)
                };
            }

            // Example: a stored checksum of 0x1A2B and a computed 0x1A2B skip the add, change and
            // remove diffs, leaving only the referenced-type and enum checks.
            uint compileContextChecksum =
                IecSymbolCollectorService.InstanceCollector.CalculateChecksumForUserdefType(preCompileSetOfSignature, sign);
            if (compileContextChecksum == userDefDataTypeEntry.Checksum)
            {
                List<ISynchronization> synchronizations = new List<ISynchronization>();
                synchronizations.AddRange(GetNonExistingReferencedTypeSynchronizations(userDefDataTypeEntry, entries));
                synchronizations.AddRange(GetMembersWithInvalidEnumBaseTypeSynchronizations(userDefDataTypeEntry, entries, structuredTypeItem));
                return synchronizations;
            }

            // The checksums differ, so the full diff runs. Additions come from precompile children
            // that have no entry, while changes and removals come from entries looked up in the
            // precompile item.
            List<ISynchronization> allSynchronizations = new List<ISynchronization>();
            allSynchronizations.AddRange(GetMissingMembersSynchronizations(userDefDataTypeEntry, entries, variableMappingViewListener, dataTypeUndoRedoPerformer, structuredTypeItem));
            allSynchronizations.AddRange(GetChangedTypesSynchronizations(userDefDataTypeEntry, entries, structuredTypeItem));
            allSynchronizations.AddRange(GetRemovedMembersSynchronizations(userDefDataTypeEntry, entries, structuredTypeItem));
            allSynchronizations.AddRange(GetMembersWithInvalidEnumBaseTypeSynchronizations(userDefDataTypeEntry, entries, structuredTypeItem));
            return allSynchronizations;
        }

        /// <summary>
        /// Resolves the current type of one member by name in the declaring signature. The ref
        /// parameter carries that signature across a loop, and it is looked up by PrecompileId only
        /// while it is still null, so a failed lookup is retried on the next call. Returns null
        /// when the signature or member is missing or the type info is a dummy.
        /// </summary>
        private IecTypeInfo DetermineCurrentIecTypeInfo(UserDefDataTypeEntry userDefDataTypeEntry, MemberDataTypeEntry entry,
            ref ISignature signDeclaringType)
        {
            if (signDeclaringType == null)
            {
                signDeclaringType = IecLanguageModelService.Instance.SignatureForId(userDefDataTypeEntry.PrecompileId);
            }

            if (signDeclaringType == null)
            {
                return null;
            }

            IVariable variable = signDeclaringType[entry.Name];
            if (variable == null)
            {
                return null;
            }

            var newIecTypeInfo = IecLanguageModelService.Instance.MakeIecTypeInfo(userDefDataTypeEntry.PrecompileId, variable.Type);
            if (newIecTypeInfo.IsDummyOriginalIecType)
            {
                return null;
            }

            return newIecTypeInfo;
        }

        /// <summary>
        /// Handles only members of user-defined type whose referenced signature no longer resolves,
        /// skipping every other entry. Each remaining member gets an unknown-type error on column 3
        /// when no current type can be found; otherwise it gets a change to the type it has now.
        /// </summary>
        private IEnumerable<IMemberSynchronization> GetNonExistingReferencedTypeSynchronizations(UserDefDataTypeEntry userDefDataTypeEntry,
            IEnumerable<MemberDataTypeEntry> currentEntries)
        {
            ISignature signDeclaringType = null;
            List<IMemberSynchronization> isList = new List<IMemberSynchronization>();
            foreach (var entry in currentEntries)
            {
                if (!entry.IecType.IsUserdefType || IecLanguageModelService.Instance.SignatureForId(entry.IecType.OriginalIecType.SignatureId) != null)
                {
                    continue;
                }

                var currentIecTypeInfo = DetermineCurrentIecTypeInfo(userDefDataTypeEntry, entry, ref signDeclaringType);
                if (currentIecTypeInfo == null)
                {
                    isList.Add(new DataType.OnlyHintProvidingSynchronization(
                        EMessageId.ErrSymbolTypeMembersWithUnknownIecType,
                        string.Format(Strings.SymbolTypeMemberUnknownIECType_Error, userDefDataTypeEntry.SymbolType, entry.Name, entry.IecType.UserReadableName), Severity.Error, 3, entry.Name));
                    continue;
                }

                isList.Add(new ChangedTypeSynchronization(userDefDataTypeEntry, entry, currentIecTypeInfo));
            }

            return isList;
        }

        /// <summary>
        /// Yields an add synchronization for each precompile child whose name has no entry. Names
        /// compare case-insensitively, so an entry named Speed covers a child named SPEED and no
        /// add is proposed.
        /// </summary>
        private IEnumerable<IMemberSynchronization> GetMissingMembersSynchronizations(
            UserDefDataTypeEntry userDefDataTypeEntry,
            IEnumerable<MemberDataTypeEntry> currentEntries,
            IVariableMappingViewListener variableMappingViewListener,
            IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
            PrecompileInfoItem newPrecompileItem)
        {
            IEnumerable<string> existingMembers = currentEntries.Select(mde => mde.Name);
            HashSet<string> hsExistingMembers = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (string s in existingMembers)
            {
                hsExistingMembers.Add(s);
            }
            foreach (var member in newPrecompileItem.Children)
            {
                if (!hsExistingMembers.Contains(member.Name))
                {
                    yield return new AddMemberSynchronization(userDefDataTypeEntry, member, variableMappingViewListener, dataTypeUndoRedoPerformer);
                }
            }
        }

        /// <summary>
        /// Type changes are proposed only for entries that still have a member in the precompile
        /// item; entries without one are left to GetRemovedMembersSynchronizations.
        /// </summary>
        private IEnumerable<IMemberSynchronization> GetChangedTypesSynchronizations(UserDefDataTypeEntry dataTypeEntry, IEnumerable<MemberDataTypeEntry> currentEntries,
            PrecompileInfoItem newPrecompileItem)
        {
            foreach (var oldMemberEntry in currentEntries)
            {
                var newMember = newPrecompileItem.GetBaseTypeMember(oldMemberEntry.Name);
                if (newMember == null)
                {
                    continue;
                }

                var changedType = SynchronizeChangedMemberType(dataTypeEntry, oldMemberEntry, newMember.IecType);
                if (changedType != null)
                {
                    yield return changedType;
                }
            }
        }

        /// <summary>
        /// Returns null when the types are equal. A differing user-defined type with no base
        /// signature id is reported as unknown on column 3 instead of being applied.
        /// </summary>
        private IMemberSynchronization SynchronizeChangedMemberType(UserDefDataTypeEntry dataTypeEntry, MemberDataTypeEntry entry, IecTypeInfo newIecTypeInfo)
        {
            if (!entry.IecType.Equals(newIecTypeInfo))
            {
                if (newIecTypeInfo.IsUserdefType && newIecTypeInfo.BaseIecTypeSignatureId == null)
                {
                    return new DataType.OnlyHintProvidingSynchronization(
                        EMessageId.ErrSymbolTypeMembersWithUnknownIecType,
                        string.Format(Strings.SymbolTypeMemberUnknownIECType_Error, dataTypeEntry.SymbolType, entry.Name, newIecTypeInfo.UserReadableName), Severity.Error, 3, entry.Name);
                }

                // An old alias entry whose original type equals the original type of the new
                // user-defined type counts as unchanged, so no synchronization is raised for it.
                if (newIecTypeInfo.IsUserdefType && entry.IecType.IsAlias)
                {
                    if (entry.IecType.OriginalIecType.Equals(newIecTypeInfo.OriginalIecType))
                    {
                        return null;
                    }
                }

                return new ChangedTypeSynchronization(dataTypeEntry, entry, newIecTypeInfo);
            }

            return null;
        }

        /// <summary>
        /// Yields a removal for each entry that no longer has a member in the precompile item.
        /// </summary>
        private IEnumerable<IMemberSynchronization> GetRemovedMembersSynchronizations(UserDefDataTypeEntry userDefDataTypeEntry,
            IEnumerable<MemberDataTypeEntry> currentEntries, PrecompileInfoItem newPrecompileItem)
        {
            foreach (var currentEntry in currentEntries)
            {
                var newMember = newPrecompileItem.GetBaseTypeMember(currentEntry.Name);
                if (newMember == null)
                {
                    yield return new RemoveMemberSynchronization(userDefDataTypeEntry, currentEntry);
                }
            }
        }

        /// <summary>
        /// Only checked entries are tested. A missing member, or one without type info, is skipped
        /// by the null-conditional, and an invalid enum base type yields an uncheck synchronization
        /// carrying the unsupported type name.
        /// </summary>
        private IEnumerable<IMemberSynchronization> GetMembersWithInvalidEnumBaseTypeSynchronizations(
            UserDefDataTypeEntry userDefDataTypeEntry,
            IEnumerable<MemberDataTypeEntry> currentEntries,
            PrecompileInfoItem precompileItem)
        {
            foreach (var currentEntry in currentEntries.Where(mde => mde.Checked))
            {
                var member = precompileItem.GetBaseTypeMember(currentEntry.Name);
                if (member?.IecType != null && member.IecType.HasInvalidEnumBaseType(out string unsupportedType))
                {
                    yield return new UncheckMemberSynchronization(userDefDataTypeEntry, currentEntry, unsupportedType);
                }
            }
        }
    }
}
