/*
 * Checks one symbol set item against the current language model and returns the synchronizations
 * that report or repair any mismatch. Variable items go through six independent checks whose
 * results are concatenated in order without deduplication: type change, removed variable, hidden
 * variable, unsupported property, enum base type and full path. User-defined type items get only
 * the path check. The path check reads ApplicationPrecompileSet, the only state the singleton
 * keeps.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.LanguageModelManager;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync
{
    class SymbolSetSynchronizingService
    {
        private SymbolSetSynchronizingService()
        {
        }

        /// <summary>
        /// Assigned by callers and read by SynchronizeInvalidFullPath; it stays null until
        /// assigned.
        /// </summary>
        internal ILMPreCompileSet ApplicationPrecompileSet { get; set; }

        internal static SymbolSetSynchronizingService Instance { get; } = new SymbolSetSynchronizingService();

        /// <summary>
        /// Each check decides on its own, so nothing prevents one item from receiving several
        /// findings or several removals.
        /// </summary>
        internal IEnumerable<ISymbolSetItemSynchronization> Synchronize(VariableSymbolSetItem item, int iIndex, ISignature sign)
        {
            List<ISymbolSetItemSynchronization> allSynchronizations = new List<ISymbolSetItemSynchronization>();
            allSynchronizations.AddRange(SynchronizeChangedType(item, sign));
            allSynchronizations.AddRange(SynchronizeRemovedVariables(item, sign, iIndex));
            allSynchronizations.AddRange(SynchronizeHiddenVariables(item, iIndex));
            allSynchronizations.AddRange(SynchronizeProperties(item, iIndex));
            allSynchronizations.AddRange(SynchronizeUnsupportedEnumBaseTypes(item));
            allSynchronizations.AddRange(SynchronizeInvalidFullPath(item, iIndex));
            return allSynchronizations;
        }

        internal IEnumerable<ISymbolSetItemSynchronization> Synchronize(UserDefTypeSymbolSetItem item, int iIndex)
        {
            List<ISymbolSetItemSynchronization> isList = new List<ISymbolSetItemSynchronization>();
            isList.AddRange(SynchronizeInvalidFullPath(item, iIndex));
            return isList;
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeChangedType(VariableSymbolSetItem item, ISignature sign)
        {
            // A variable missing from the signature yields nothing here, because
            // SynchronizeRemovedVariables reports that case.
            IVariable iVariable = sign[item.VariableId.Name];
            IType type = iVariable?.Type;
            if(type != null)
            {
                var refIecTypeToPublish = IecLanguageModelService.Instance.MakeIecTypeInfo(item.VariableId.DeclarationLocation, type);

                if(!item.IecType.Equals(refIecTypeToPublish))
                {
                    // The new type is applied only when both the variable and its type are still
                    // publishable. Otherwise the item is proposed for removal with an error on
                    // column 2, passing index -1 instead of the caller's index.
                    if(IecSymbolCollectorService.TypeCollector.IsVariablePublishable(iVariable, sign) && IecSymbolCollectorService.TypeCollector.IsVariableTypePublishable(type))
                    {
                        yield return new ChangedTypeSynchronization(item, refIecTypeToPublish);
                    }
                    else
                    {
                        var message = string.Format(Strings.PublishedSymbolWithChangedInvalidIecType, item.Name, item.IecType.UserReadableName, refIecTypeToPublish.UserReadableName);                                        
                        yield return new RemoveSymbolSetItemSynchronization(item, -1, Infrastructure.Messages.EMessageId.ErrPublishedSymbolWithInvalidChangedIecType, message);
                    }
                }
            }
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeRemovedVariables(VariableSymbolSetItem item, ISignature sign, int iIndex)
        {
            // The lookup is by name only, so a variable renamed in its declaration counts as
            // removed.
            if(sign[item.VariableId.Name] == null)
            {
                string message = string.Format(Strings.InvalidVariable_Error, sign.OrgName, item.VariableId.Name);
                yield return new RemoveSymbolSetItemSynchronization(item, iIndex, Infrastructure.Messages.EMessageId.ErrVariableNotFound, message);
            }
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeProperties(VariableSymbolSetItem item, int iIndex)
        {
            var iVariable = IecLanguageModelService.Instance.VariableForId(item.VariableId);
            // Only ErrUnsupportedPropertyType leads to removal; any other id reported by
            // HasUnsupportedAttribute is ignored here.
            if(IecSymbolCollectorService.HasUnsupportedAttribute(iVariable, out var emessageID))
            {
                if(Infrastructure.Messages.EMessageId.ErrUnsupportedPropertyType == emessageID)
                {
                    var stMessage = string.Format(Strings.PropertyError, item.VariableId.DeclarationLocation.POUName, item.VariableId.Name);
                    yield return new RemoveSymbolSetItemSynchronization(item, iIndex, Infrastructure.Messages.EMessageId.ErrUnsupportedPropertyType, stMessage);
                }
            }
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeHiddenVariables(VariableSymbolSetItem item, int iIndex)
        {
            var iVariable = IecLanguageModelService.Instance.VariableForId(item.VariableId);
            if(iVariable != null)
            {
                // The language model manager is cast to ILanguageModelManager21 to reach
                // IsHiddenVariable, which is asked with a fixed flag mask; a hidden variable is
                // proposed for removal.
                if(((ILanguageModelManager21)APEnvironment.LanguageModelMgr).IsHiddenVariable(iVariable, unchecked((GUIHidingFlags)(-281474976251903L))))
                {
                    var stMessage
                        = string.Format(Strings.HiddenSymbolError, item.VariableId.DeclarationLocation.POUName, item.VariableId.Name);
                    yield return new RemoveSymbolSetItemSynchronization(item, iIndex, Infrastructure.Messages.EMessageId.ErrHiddenSymbol, stMessage);
                }
            }
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeUnsupportedEnumBaseTypes(VariableSymbolSetItem item)
        {
            // An unsupported enum base type only warns: no removal is proposed, and the helper's
            // message text is reused without its message id prefix.
            if(item.HasInvalidEnumBaseType(out var iecSymbolPublishingMessage))
            {
                yield return new SymbolSet.OnlyHintProvidingSynchronization(Infrastructure.Messages.EMessageId.WrnEnumWithUnsupportedBaseType, iecSymbolPublishingMessage.PlainMessageWithoutMessageIdPrefix,
                    _3S.ElreVia.Core.Messages.Severity.Warning, 2);
            }
        }

        private IEnumerable<ISymbolSetItemSynchronization> SynchronizeInvalidFullPath(IecSymbolSetItem item, int iIndex)
        {
            // The message list filled by IsValidPath is discarded and only its result is used; an
            // invalid path proposes removal with ErrVariableNotFound.
            if(item.IsValidPath(ApplicationPrecompileSet, new List<IMessage>()))
            {
                yield break;
            }
            var message = string.Format(Strings.InvalidFullPath_Error, item.FullPath);
            yield return new RemoveSymbolSetItemSynchronization(item, iIndex, Infrastructure.Messages.EMessageId.ErrVariableNotFound, message);
        }
    }
}
