using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Reporting;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration
{
    /// <summary>
    /// Validates the symbol configuration using the symbol set and the type set.
    /// </summary>
    internal class IecSymbolSetValidatorService
    {
        private readonly ILanguageModelBuilder m_languageModelBuilder;
        private readonly IecPrecompileType m_stringIecPrecompileType;

        #region singleton implementation

        /// <summary>
        ///  To ensure that no instance of this class will get instantiated twice.
        /// </summary>
        private IecSymbolSetValidatorService()
        {
            m_languageModelBuilder = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder();
            // The plain string type is built once with a null sign and then compared against every
            // base type.
            m_stringIecPrecompileType = IecPrecompileType.FromSignAndType(null, m_languageModelBuilder.CreateSimpleType(TypeClass.cString));
        }

        /// <summary>
        /// Gets an instance for <see cref="IecSymbolSetValidatorService"/>
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        public static IecSymbolSetValidatorService Instance => lazy.Value;
        /// <summary>
        /// Lazy creates the single instance on first access to Instance, and the constructor's
        /// language model services must be available at that point.
        /// </summary>
        private static readonly Lazy<IecSymbolSetValidatorService> lazy = new Lazy<IecSymbolSetValidatorService>(() => new IecSymbolSetValidatorService());

        #endregion

        /// <summary>
        /// Determines the published symbols that have a relevant signature and therefore have to be synchronized.
        /// </summary>
        /// <param name="allPublishedSymbols">All published symbols.</param>
        /// <returns>The symbols to synchronize.</returns>
        private static IEnumerable<IecSymbolSetItem> DetermineInstancesToSynchronize(IEnumerable<IecSymbolSetItem> allPublishedSymbols)
        {
            foreach (var item in allPublishedSymbols)
            {
                var signature = item.GetRelevantSignature();
                // Items without a relevant signature need no synchronization and are left out.
                if (null != signature)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Synchronizes the given variable symbols and adds the resulting messages.
        /// </summary>
        /// <param name="lstMessages">The list the messages are added to.</param>
        /// <param name="instancesToSynchronize">The symbols to synchronize.</param>
        /// <returns><b>True</b> if no error was found, <b>false</b> otherwise.</returns>
        private static bool AddErrorMessagesFromSynchronizations(List<IMessage> lstMessages, IEnumerable<IecSymbolSetItem> instancesToSynchronize)
        {
            var bRet = true;
            // Only variable items are synchronized; other item kinds with a relevant signature are
            // passed over.
            foreach (var variableItem in instancesToSynchronize.OfType<VariableSymbolSetItem>())
            {
                // The signature is fetched again here because the sequence passed in is
                // re-evaluated rather than stored, and only a non-null signature can be
                // synchronized.
                var signature = variableItem.GetRelevantSignature();
                if (null == signature)
                {
                    continue;
                }

                // The position is computed from the item id so that each message points at that
                // item in the symbol set editor.
                long lPosition = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, variableItem.Id, EEditorPosition.SymbolSet, EEditorSubPosition.Undefined);
                // syncMessages is deferred. AddRange and the severity check below each enumerate
                // it, so CreateMessage runs once for each of them.
                IEnumerable<IMessage> syncMessages = SymbolSetSynchronizingService.Instance.Synchronize(variableItem, 0, signature).Select(s => s.CreateMessage(lPosition));
                lstMessages.AddRange(syncMessages);
                // Only Error and FatalError make the result false; warnings are reported but do
                // not fail validation.
                if (syncMessages.Any(m => Severity.Error == m.Severity || Severity.FatalError == m.Severity))
                {
                    bRet = false;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Validates the whole symbol configuration: the given symbol set against the given type system.
        /// </summary>
        /// <param name="iecDataTypeSet">The type system.</param>
        /// <param name="symbolItems">The symbol set.</param>
        /// <param name="appPrecom">For position determination within the device object tree.</param>
        /// <param name="messages">The messages of the validation.</param>
        /// <returns><b>True</b> if everything is ok, <b>false</b> if there are errors.</returns>
        internal static bool IsValid(IecDataTypeSet iecDataTypeSet, IEnumerable<IecSymbolSetItem> symbolItems, ILMPreCompileSet appPrecom, out IEnumerable<IMessage> messages)
        {
            // With no symbol items the result stays true and no messages are returned.
            var  bRet     = true;
            var  lstMsg   = new List<IMessage>();
            foreach (var item in symbolItems)
            {
                IEnumerable<IMessage> enumMsg;
                // The item is validated before bRet is tested, so every item is checked and
                // reports its messages even after an earlier item has failed.
                bRet = item.IsValid(iecDataTypeSet, appPrecom, out enumMsg) && bRet;
                lstMsg.AddRange(enumMsg);
            }

            // This sequence is deferred. Any() and the loop in
            // AddErrorMessagesFromSynchronizations each walk symbolItems again and call
            // GetRelevantSignature again.
            var instancesToSynchronize = DetermineInstancesToSynchronize(symbolItems);
            if (instancesToSynchronize.Any())
            {
                bRet &= AddErrorMessagesFromSynchronizations(lstMsg, instancesToSynchronize);
            }

            messages = lstMsg;
            return bRet;
        }

        /// <summary>
        /// Checks if the <see cref="IecSymbolSet"/> contains any variables of the type <see cref="TypeClass.cString"/> and returns an <see cref="IecSymbolPublishingMessage"/>, if so.
        /// </summary>
        /// <param name="iecSymbolSet">The symbol set which is checked for variables of the type <see cref="TypeClass.cString"/>.</param>
        /// <param name="iecDataTypeSet">The type set for retrieving all the underlying base types.</param>
        /// <param name="message">The returned message that should be shown if <b>true</b> is returned.</param>
        /// <returns><b>true</b> if any of the published variables is using <see cref="TypeClass.cString"/>.</returns>
        internal bool ContainsStringType(IecSymbolSet iecSymbolSet, IecDataTypeSet iecDataTypeSet, out IecSymbolPublishingMessage message)
        {
            if (null == iecSymbolSet)
            {
                throw new ArgumentNullException("iecSymbolSet");
            }

            if (null == iecDataTypeSet)
            {
                throw new ArgumentNullException("iecDataTypeSet");
            }

            var returnValue = false;
            // A fresh cache is used for each call, so results from an earlier type set are never
            // reused.
            IDictionary<IecPrecompileType, bool> encounteredTypes = new LDictionary<IecPrecompileType, bool>();
            foreach (var iecSymbolSetItem in iecSymbolSet.All())
            {
                // The recursive check comes before returnValue, so every item is still checked
                // after a string is found, and the shared cache keeps growing.
                returnValue = ContainsStringType(iecSymbolSetItem, iecDataTypeSet, m_stringIecPrecompileType, m_languageModelBuilder, encounteredTypes) || returnValue;
            }

            // The warning carries position 0 and Warning severity. The message is null when no
            // string type is published.
            message = returnValue ? new IecSymbolPublishingMessage(EMessageId.WrnVariablesOfTypeStringArePublishedWithoutUTF8Support, Strings.VariablesOfTypeStringArePublishedWithoutUTF8Support_Warning, 0L, Severity.Warning) : null;
            return returnValue;
        }

        /// <summary>
        /// Checks if the <see cref="IecSymbolSetItem"/> contains any variables of the type <see cref="TypeClass.cString"/>.
        /// </summary>
        /// <param name="iecSymbolSetItem">The symbol set item that should be checked for variables of the type <see cref="TypeClass.cString"/>.</param>
        /// <param name="iecDataTypeSet">The type set for retrieving all the underlying base types.</param>
        /// <param name="stringIecPrecompileType">The string iec precompile type cache object.</param>
        /// <param name="languageModelBuilder">The language model builder object.</param>
        /// <param name="checkedIecPrecompileTypes">The cache of encountered precompile types.</param>
        /// <returns><b>true</b> if the symbol set item is using <see cref="TypeClass.cString"/>.</returns>
        private static bool ContainsStringType(IecSymbolSetItem iecSymbolSetItem, IecDataTypeSet iecDataTypeSet, IecPrecompileType stringIecPrecompileType, ILanguageModelBuilder languageModelBuilder, IDictionary<IecPrecompileType, bool> checkedIecPrecompileTypes)
        {
            return ContainsStringType(iecSymbolSetItem.IecType, iecDataTypeSet, stringIecPrecompileType, languageModelBuilder, checkedIecPrecompileTypes);
        }

        /// <summary>
        /// Checks if the <see cref="IecTypeInfo"/> contains any variables of the type <see cref="TypeClass.cString"/>.
        /// </summary>
        /// <param name="iecTypeInfo">The iec type info that should be checked for variables of the type <see cref="TypeClass.cString"/>.</param>
        /// <param name="iecDataTypeSet">The type set for retrieving all the underlying base types.</param>
        /// <param name="stringIecPrecompileType">The string iec precompile type cache object.</param>
        /// <param name="languageModelBuilder">The language model builder object.</param>
        /// <param name="checkedIecPrecompileTypes">The cache of encountered precompile types.</param>
        /// <returns><b>true</b> if the iec type info is using <see cref="TypeClass.cString"/>.</returns>
        private static bool ContainsStringType(IecTypeInfo iecTypeInfo, IecDataTypeSet iecDataTypeSet, IecPrecompileType stringIecPrecompileType, ILanguageModelBuilder languageModelBuilder, IDictionary<IecPrecompileType, bool> checkedIecPrecompileTypes)
        {
            var baseIecType = iecTypeInfo.GetBaseTypeInfo().BaseIecType;
            bool bRet;
            // The cache is keyed by base type, so items that share a base type are only checked
            // once per ContainsStringType call.
            if (checkedIecPrecompileTypes.TryGetValue(baseIecType, out bRet))
            {
                return bRet;
            }

            // The precompiled string type is compared first. Any other type is parsed by name, and
            // only string or user-defined classes can yield true.
            bRet = baseIecType.Equals(stringIecPrecompileType);
            if (!bRet)
            {
                string typeFromText = baseIecType.Name;
                switch (languageModelBuilder.ParseType(typeFromText).Class)
                {
                    case TypeClass.cString:
                        bRet = true;
                        break;
                    case TypeClass.cUserDef:
                        // The original type info is passed on, not only its base type, so matching
                        // data type entries are looked up for it.
                        bRet = ContainsStringTypeUserdef(iecTypeInfo, iecDataTypeSet, stringIecPrecompileType, languageModelBuilder, checkedIecPrecompileTypes);
                        break;
                }
            }

            // The result is stored only after the whole check, including any user-defined members,
            // has finished.
            checkedIecPrecompileTypes.Add(baseIecType, bRet);
            return bRet;
        }

        /// <summary>
        /// Checks if the <see cref="IecTypeInfo"/> is a user defined type containing any variables of the type <see cref="TypeClass.cString"/>.
        /// </summary>
        /// <param name="iecTypeInfo">The iec type info that should be checked for variables of the type <see cref="TypeClass.cString"/>.</param>
        /// <param name="iecDataTypeSet">The type set for retrieving all the underlying base types.</param>
        /// <param name="stringIecPrecompileType">The string iec precompile type cache object.</param>
        /// <param name="languageModelBuilder">The language model builder object.</param>
        /// <param name="checkedIecPrecompileTypes">The cache of encountered precompile types.</param>
        /// <returns><b>true</b> if the iec type info is a user defined type containing of type <see cref="TypeClass.cString"/>.</returns>
        private static bool ContainsStringTypeUserdef(IecTypeInfo iecTypeInfo, IecDataTypeSet iecDataTypeSet, IecPrecompileType stringIecPrecompileType, ILanguageModelBuilder languageModelBuilder, IDictionary<IecPrecompileType, bool> checkedIecPrecompileTypes)
        {
            var returnValue = false;
            var baseIecType = iecTypeInfo.GetBaseTypeInfo().BaseIecType;
            // Check all matching IecDataTypeEntries of the base type and their underlying member entries.
            foreach (var userDefDataTypeEntry in iecDataTypeSet.GetAllMatchingDataTypeEntries(iecTypeInfo))
            {
                // Start base type recursion to identify base types we don't know yet.
                if (!baseIecType.Equals(userDefDataTypeEntry.IecType.GetBaseTypeInfo().BaseIecType))
                {
                    returnValue = ContainsStringType(userDefDataTypeEntry.IecType, iecDataTypeSet, stringIecPrecompileType, languageModelBuilder, checkedIecPrecompileTypes);
                    if (returnValue)
                    {
                        break;
                    }
                }

                foreach (var memberDataTypeEntry in iecDataTypeSet.GetMemberEntriesFor(userDefDataTypeEntry))
                {
                    returnValue = ContainsStringType(memberDataTypeEntry.IecType, iecDataTypeSet, stringIecPrecompileType, languageModelBuilder, checkedIecPrecompileTypes);
                    if (returnValue)
                    {
                        break;
                    }
                }

                // A string found in any entry or member stops the search over the remaining
                // entries.
                if (returnValue)
                {
                    break;
                }
            }

            return returnValue;
        }
    }
}
