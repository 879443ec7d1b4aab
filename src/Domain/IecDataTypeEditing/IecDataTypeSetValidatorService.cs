/*
 * Checks the top-level user-defined type entries of a data type set and collects messages
 * describing the problems found. For each entry, IsValid runs the entry's own IsValid check and
 * adds a warning when no member is checked. It also adds errors when a variable of the type's
 * signature has no resolvable user-defined type, or when a user-defined member has no matching
 * data type in the set. After that loop, each entry whose signature resolves is synchronized
 * against that signature, and every resulting message is added. Warnings never change the result;
 * only errors and fatal errors do. The class keeps no state and is used through the single
 * Instance.
 */
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    internal class IecDataTypeSetValidatorService
    {
        private IecDataTypeSetValidatorService() { }

        internal static IecDataTypeSetValidatorService Instance { get; } = new IecDataTypeSetValidatorService();

        internal bool IsAtLeastOneChildItemChecked(IecDataTypeSet iecDataTypeSet, UserDefDataTypeEntry iecDataTypeEntry)
        {
            // Returns true as soon as any member entry of the type has Checked set. A type with no
            // member entries yields false.
            return iecDataTypeSet.GetMemberEntriesFor(iecDataTypeEntry).Any(member => member.Checked);
        }

        internal bool AreAllReferencedUserDefTypesAvailable(IecDataTypeSet iecDataTypeSet, UserDefDataTypeEntry iecDataTypeEntry)
        {
            // If the signature cannot be found, the method returns true. That case is reported by
            // UserDefDataTypeEntry.IsValid as a POU-not-found error instead.
            ISignature selectedSymbol = IecLanguageModelService.Instance.SignatureForId(iecDataTypeEntry.PrecompileId);

            if (selectedSymbol != null)
            {
                foreach (IVariable variable in selectedSymbol.All)
                {
                    if (variable.Type != null && variable.Type.Class == TypeClass.Userdef)
                    {
                        IecTypeInfo varIecTypeInfo =
                            IecLanguageModelService.Instance.MakeIecTypeInfo(iecDataTypeEntry.PrecompileId, variable.Type);

                        // A user-defined variable type that resolves to type info without an
                        // originating signature id counts as an unknown IEC type. The first such
                        // variable ends the scan with false.
                        if (varIecTypeInfo.IsUserdefType && varIecTypeInfo.OriginalIecTypeSignatureId == null)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        internal bool AreAllReferencedSymbolTypesAvailable(IecDataTypeSet iecDataTypeSet, UserDefDataTypeEntry iecDataTypeEntry)
        {
            foreach (MemberDataTypeEntry memberEntry in iecDataTypeSet.GetMemberEntriesFor(iecDataTypeEntry))
            {
                // Enum members are exempt, so only non-enum user-defined members must find a data
                // type in the set under their SymbolType.
                bool isEnum = memberEntry.IecType != null && memberEntry.IecType.IsEnum;

                if (memberEntry.IsUserDefType && !isEnum && iecDataTypeSet.TryGetDataTypeByName(memberEntry.SymbolType) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Synchronizes every top-level entry whose signature resolves and turns each reported
        /// difference into a message at that entry's variable-mapping position. Entries without a
        /// signature are skipped. Every message is appended to lstMessages. The result becomes
        /// false only if at least one message has Error or FatalError severity.
        /// </summary>
        private bool AddErrorMessagesFromSynchronizations(IecDataTypeSet iecDataTypeSet, 
            List<IMessage> lstMessages, IEnumerable<UserDefDataTypeEntry> allTopLevelDataTypeEntries)
        {
            bool valid = true;
            foreach (UserDefDataTypeEntry topLevelDataTypeEntry in allTopLevelDataTypeEntries)
            {
                ISignature sign = IecLanguageModelService.Instance.SignatureForId(topLevelDataTypeEntry.PrecompileId);
                if (sign != null)
                {
                    var lstSyncIssues = DataTypeSetSynchronizingService.Instance.Synchronize(
                        iecDataTypeSet, topLevelDataTypeEntry, sign, null, null);
                    var pos = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.DataTypeSet, topLevelDataTypeEntry.Id, 
                        EEditorPosition.DataTypeSet, EEditorSubPosition.VariableMapping);
                    foreach (ISynchronization sync in lstSyncIssues)
                    {
                        IMessage message = sync.CreateMessage(pos);
                        lstMessages.Add(message);
                        if (message.Severity == Severity.Error ||
                            message.Severity == Severity.FatalError)
                        {
                            valid = false;
                        }
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// The messages from each entry appear in this order: the entry's own message, the
        /// empty-type warning, then the unknown IEC type and unknown symbol type errors. All
        /// synchronization messages follow after every entry has been processed.
        /// </summary>
        internal bool IsValid(IecDataTypeSet iecDataTypeSet, IEnumerable<UserDefDataTypeEntry> allTopLevelDataTypeEntries, out IEnumerable<IMessage> messages)
        {
            bool isValid = true;
            var messagesList = new List<IMessage>();
            foreach (UserDefDataTypeEntry topLevelDataTypeEntry in allTopLevelDataTypeEntries)
            {
                IMessage userDefDataTypeEntryIsValidMessage = null;

                // The &= keeps a single failing entry from being forgotten. The loop still
                // continues, so messages are collected for all remaining entries.
                isValid &= topLevelDataTypeEntry.IsValid(out userDefDataTypeEntryIsValidMessage);
                if (userDefDataTypeEntryIsValidMessage != null)
                {
                    messagesList.Add(userDefDataTypeEntryIsValidMessage);
                }

                // All messages raised for this entry point at the same editor position, the
                // entry's variable-mapping cell.
                long messagePosition = PositionCalculator.Instance.CalculatePosition(
                    EConfigurationAspect.DataTypeSet, topLevelDataTypeEntry.Id,
                    EEditorPosition.DataTypeSet, EEditorSubPosition.VariableMapping);

                // An entry with no checked member only produces a warning and does not make the
                // set invalid.
                if (!IsAtLeastOneChildItemChecked(iecDataTypeSet, topLevelDataTypeEntry))
                {
                    messagesList.Add(
                        new IecSymbolPublishingMessage(EMessageId.WrnSymbolTypeWithoutMembers,
                            string.Format(Strings.SymbolTypeEmpty_Warning, topLevelDataTypeEntry.SymbolType),
                            messagePosition, Severity.Warning));
                }

                if (!AreAllReferencedUserDefTypesAvailable(iecDataTypeSet, topLevelDataTypeEntry))
                {
                    isValid = false;
                    messagesList.Add(new IecSymbolPublishingMessage(EMessageId.ErrSymbolTypeMembersWithUnknownIecType,
                        string.Format(Strings.SymbolTypeUnknownIECType_Error, topLevelDataTypeEntry.SymbolType),
                        messagePosition, Severity.Error));
                }

                if (!AreAllReferencedSymbolTypesAvailable(iecDataTypeSet, topLevelDataTypeEntry))
                {
                    isValid = false;
                    messagesList.Add(new IecSymbolPublishingMessage(EMessageId.ErrSymbolTypeMembersWithUnknownSymbolType,
                        string.Format(Strings.SymbolTypeUnknownSymbolType_Error, topLevelDataTypeEntry.SymbolType),
                        messagePosition, Severity.Error));
                }
            }
            // allTopLevelDataTypeEntries is enumerated a second time here. A lazily computed
            // sequence is therefore evaluated again.
            isValid &= AddErrorMessagesFromSynchronizations(iecDataTypeSet, messagesList, allTopLevelDataTypeEntries);
            messages = messagesList;
            return isValid;
        }
    }
}
