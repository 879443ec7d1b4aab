/*
 * Keeps the stored names inside an IecSymbolPublishingObject in step with rename refactorings of
 * IEC variables and signatures. PerformRefactoringRenameOperation is the single internal method.
 * It gathers the published variable items and user-defined type items of the object's symbol set,
 * then runs every handler in turn. Each handler gets the operation cast to the variable-rename or
 * signature-rename interface, so only the matching handlers do any work. Each handler resolves the
 * affected signature, and for variable renames the renamed variable, from the symbols collected
 * for the given application. It then edits published ids, full paths, type names and mapping
 * members in place, and the handlers' flags are OR-combined into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Refactoring;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Refactoring
{
    internal class IecSymbolPublishingObjectRefactoringService
    {
        internal static IecSymbolPublishingObjectRefactoringService Instance { get; } = new IecSymbolPublishingObjectRefactoringService();

        private IecSymbolPublishingObjectRefactoringService()
        {
        }

        /// <summary>
        /// Returns the first collected PrecompileInfoSignature whose Name equals the OrgName of the
        /// operation's signature, ignoring case. It returns null for a null operation or when
        /// nothing matches, and every caller then stops with false.
        /// </summary>
        private PrecompileInfoSignature DetermineAffectedSignature(IRefactoringRenameOperation renameOperation, Guid gdApplication)
        {
            if (renameOperation == null) return null;

            return IecSymbolCollectorService.TypeCollector.CollectIecSymbols(gdApplication).OfType<PrecompileInfoSignature>().FirstOrDefault(t => t.Name.Equals(renameOperation.Signature.OrgName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Picks the first child of the owning signature whose name matches the old name, ignoring
        /// case. Callers only pass a signature they have already checked for null.
        /// </summary>
        private PrecompileInfoVariable DetermineRenamedVariable(IRefactoringRenameOperation renameOperation, PrecompileInfoSignature owningSignature)
        {
            if (renameOperation == null) return null;

            return owningSignature.Children.FirstOrDefault(pcvi => pcvi.Name.Equals(renameOperation.OldName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Gathers, across all given data types, the member entries of the object's data type set
        /// that carry the old name. Unlike the signature and variable lookups, this comparison is
        /// case-sensitive.
        /// </summary>
        private IEnumerable<MemberDataTypeEntry> DetermineAffectedMembers(IRefactoringRenameOperation renameOperation, IecSymbolPublishingObject spo, IEnumerable<UserDefDataTypeEntry> allAffectedDataTypes)
        {
            // Variablen-Mappings von Variablen, deren Typ eine Umbenennung erfahren hat, sind auch anzupassen
            List<MemberDataTypeEntry> allAffectedMembers = new List<MemberDataTypeEntry>();
            foreach (IEnumerable<MemberDataTypeEntry> dataTypeMembers in allAffectedDataTypes.Select(udef => spo.IecDataTypeSet.GetMemberEntriesFor(udef)))
            {
                allAffectedMembers.AddRange(dataTypeMembers.Where(member => member.Name.Equals(renameOperation.OldName)));
            }
            return allAffectedMembers;
        }

        /// <summary>
        /// Example: for a rename from MAIN to PRG_Main, "MAIN.fbAxis.x" becomes
        /// "PRG_Main.fbAxis.x". "GVL.MAIN" stays as is, because MAIN is not its first segment, and
        /// the comparison is case-sensitive.
        /// </summary>
        private bool AdjustFullPath(IecSymbolSetItem symbolSetItem, IRefactoringRenameSignatureOperation renameSignOperation)
        {
            // Der FullPath wird zerlegt und nur der 1. Bestandteil ausgetauscht, wenn dort die geänderte Variable vorkommt.
            string[] segments = symbolSetItem.FullPath.Split('.');
            bool fullPathChanged = false;
            if (segments[0].Equals(renameSignOperation.OldName))
            {
                segments[0] = renameSignOperation.NewName;
                fullPathChanged = true;
            }
            // FullPath is reassigned even when nothing matched; joining the unchanged segments
            // gives back the same text.
            symbolSetItem.FullPath = string.Join(".", segments);
            return fullPathChanged;
        }

        /// <summary>
        /// Unlike the signature overload, this one matches components by the precompile item they
        /// resolve to. A component that has the old name but belongs to another variable stays
        /// unchanged.
        /// </summary>
        private bool AdjustFullPath(IecSymbolSetItem symbolSetItem, IRefactoringRenameVariableOperation renameVarOperation, PrecompileInfoVariable renamedVariable, Guid gdApplication)
        {
            // Der FullPath wird zerlegt und es wird nur dann ausgetauscht, wenn der Name der 
            // PrecompileinfoVariable der geänderten Variablen dem OldName enspricht.
            bool fullPathChanged = false;
            IEnumerable<FullPathComponent> allFullPathComponents = FullPathAnalysingService.Instance.AnalyseFullPath(symbolSetItem.FullPath, gdApplication);
            // Achtung: ein und dieselbe Variable kann im FullPath mehrfach vorkommen!
            foreach (FullPathComponent fpc in allFullPathComponents.Where(fpc => (fpc.PrecompileInfoItem != null) && fpc.PrecompileInfoItem.Equals(renamedVariable)))
            {
                if (fpc.Name.Equals(renameVarOperation.OldName))
                {
                    fpc.Name = renameVarOperation.NewName;
                    fullPathChanged = true;
                }
            }
            // Only a changed path is rebuilt, from the components flagged
            // IsToConsiderForRebuildFullPath, so unaffected paths keep their original text.
            if (fullPathChanged)
            {
                symbolSetItem.FullPath = string.Join(".", allFullPathComponents.Where(fpc => fpc.IsToConsiderForRebuildFullPath).Select(fpc => fpc.Name));
            }
            return fullPathChanged;
        }

        /// <summary>
        /// Edits the signature id in place when its POU name equals the old name exactly, and
        /// reports whether it did.
        /// </summary>
        private bool AdjustPOUName(IecPrecompileSignatureId precomSignId, IRefactoringRenameOperation renameOperation)
        {
            if (precomSignId.POUName.Equals(renameOperation.OldName))
            {
                precomSignId.POUName = renameOperation.NewName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renames the VariableId of each published variable item that refers to the renamed
        /// variable's PrecompileId. It returns true if at least one id was renamed.
        /// </summary>
        private bool PerformRefactoringRenameVariableOperationForPublishedSymbol(IRefactoringRenameVariableOperation renameVarOperation, IEnumerable<VariableSymbolSetItem> allPublishedTopLevelVariables, Guid gdApplication)
        {
            if (renameVarOperation == null) return false;

            IecSymbolCollectorService.TypeCollector.CollectIecSymbols(gdApplication);

            PrecompileInfoSignature affectedSignature = DetermineAffectedSignature(renameVarOperation, gdApplication);
            if (affectedSignature == null) return false;

            PrecompileInfoVariable renamedVariable = DetermineRenamedVariable(renameVarOperation, affectedSignature);
            if (renamedVariable == null) return false;

            // die zugehörigen Symbolkonfigurationenen finden und anpassen.
            IEnumerable<VariableSymbolSetItem> selectedVariablesCoveredBySymbolConfig = allPublishedTopLevelVariables.Where(vssItem => vssItem.VariableId.Equals(renamedVariable.PrecompileId));
            bool variablePublished = false;
            // Only ids that still carry the old name, compared case-sensitively, are renamed.
            foreach (VariableSymbolSetItem vss in selectedVariablesCoveredBySymbolConfig)
            {
                if (vss.VariableId.Name.Equals(renameVarOperation.OldName))
                {
                    vss.VariableId.Name = renameVarOperation.NewName;
                    variablePublished = true;
                }
            }
            return variablePublished;
        }

        /// <summary>
        /// Rewrites the full path of every published variable that passes through the renamed
        /// variable. The |= keeps the loop visiting all items after the first change instead of
        /// stopping there.
        /// </summary>
        private bool PerformRefactoringRenameVariableOperationForPublishedSymbolsFullPath(IRefactoringRenameVariableOperation renameVarOperation, IEnumerable<VariableSymbolSetItem> allPublishedTopLevelVariables, Guid gdApplication)
        {
            if (renameVarOperation == null) return false;

            PrecompileInfoSignature affectedSignature = DetermineAffectedSignature(renameVarOperation, gdApplication);
            if (affectedSignature == null) return false;

            PrecompileInfoVariable renamedVariable = DetermineRenamedVariable(renameVarOperation, affectedSignature);
            if (renamedVariable == null) return false;

            bool pathChanged = false;
            foreach (VariableSymbolSetItem vss in allPublishedTopLevelVariables)
            {
                pathChanged |= AdjustFullPath(vss, renameVarOperation, renamedVariable, gdApplication);
            }
            return pathChanged;
        }

        /// <summary>
        /// Renames the given member entries that carry the old name, returning true if any were
        /// renamed.
        /// </summary>
        private bool PerformRefactoringRenameVariableOperationForDataTypeMembers(IRefactoringRenameVariableOperation renameVarOperation, IEnumerable<MemberDataTypeEntry> allAffectedMembers)
        {
            bool memberTypeChanged = false;
            foreach (MemberDataTypeEntry memberDataTypeEntry in allAffectedMembers)
            {
                if (memberDataTypeEntry.Name.Equals(renameVarOperation.OldName))
                {
                    memberDataTypeEntry.Name = renameVarOperation.NewName;
                    memberTypeChanged = true;
                }
            }
            return memberTypeChanged;
        }

        /// <summary>
        /// Finds the data type mappings whose base type is the signature that owns the renamed
        /// variable, then renames their member entries that carry the old name. Example: renaming
        /// member Speed of a signature renames the Speed member entry of each mapping based on that
        /// signature.
        /// </summary>
        private bool PerformRefactoringRenameVariableOperationForDataTypeMembers(IRefactoringRenameVariableOperation renameVarOperation, IecSymbolPublishingObject spo, Guid gdApplication)
        {
            PrecompileInfoSignature owningSignature = DetermineAffectedSignature(renameVarOperation, gdApplication);
            if (owningSignature == null) return false;
            
            PrecompileInfoVariable renamedVariable = DetermineRenamedVariable(renameVarOperation, owningSignature);
            if (renamedVariable == null) return false;

            // Determine the data type mappings that are based on the signature where the renamed variable belongs to
            IEnumerable<UserDefDataTypeEntry> allAffectedDataTypes = spo.IecDataTypeSet.AllDataTypes().Where(udef => udef.IecType.BaseIecTypeSignatureId.Equals(owningSignature.PrecompileId));

            IEnumerable<MemberDataTypeEntry> allAffectedMembers = DetermineAffectedMembers(renameVarOperation, spo, allAffectedDataTypes);

            return PerformRefactoringRenameVariableOperationForDataTypeMembers(renameVarOperation, allAffectedMembers);
        }

        /// <summary>
        /// For a signature rename, adjusts published variables in three passes. The first sets the
        /// POU name of those declared in the renamed signature. The second renames the type of
        /// those whose user-defined type is based on it. The third replaces the first full path
        /// segment of all of them.
        /// </summary>
        private bool PerformRefactoringRenameSignatureOperationForPublishedSymbol(IRefactoringRenameSignatureOperation renameSignOperation, IEnumerable<VariableSymbolSetItem> allPublishedTopLevelVariables, Guid gdApplication)
        {
            bool itemWasAdjusted = false;
            if (renameSignOperation == null) return itemWasAdjusted;

            PrecompileInfoSignature affectedSignature = DetermineAffectedSignature(renameSignOperation, gdApplication);
            if (affectedSignature == null) return false;

            foreach (VariableSymbolSetItem vss in allPublishedTopLevelVariables.Where(vss => vss.VariableId.DeclarationLocation.Equals(affectedSignature.PrecompileId)))
            {
                itemWasAdjusted |= AdjustPOUName(vss.VariableId.DeclarationLocation, renameSignOperation);
            }

            // Each variable matched here sets the flag, without checking the outcome of Rename.
            foreach (VariableSymbolSetItem vss in allPublishedTopLevelVariables.Where(vss => vss.IecType.IsUserdefType && vss.IecType.BaseIecTypeSignatureId.Equals(affectedSignature.PrecompileId)))
            {
                vss.IecType.Rename(renameSignOperation.NewName);
                itemWasAdjusted = true;
            }

            // Runs over every published variable, not only those matched above, because
            // AdjustFullPath itself decides by the first segment.
            foreach (VariableSymbolSetItem vss in allPublishedTopLevelVariables)
            {
                itemWasAdjusted |= AdjustFullPath(vss, renameSignOperation);
            }
            return itemWasAdjusted;
        }

        /// <summary>
        /// Applies the signature rename to published user-defined type items based on the renamed
        /// signature: their type name, their full path and the POU name of their signature id.
        /// </summary>
        private bool PerformRefactoringRenameSignatureOperationForPublishedSymbol(IRefactoringRenameSignatureOperation renameSignOperation, IEnumerable<UserDefTypeSymbolSetItem> allPublishedTopLevelSignatures, Guid gdApplication)
        {
            bool itemWasAdjusted = false;
            if (renameSignOperation == null) return itemWasAdjusted;

            PrecompileInfoSignature affectedSignature = DetermineAffectedSignature(renameSignOperation, gdApplication);
            if (affectedSignature == null) return false;

            foreach (UserDefTypeSymbolSetItem utTypeVssItem in allPublishedTopLevelSignatures.Where(vss => vss.IecType.BaseIecTypeSignatureId.Equals(affectedSignature.PrecompileId)))
            {
                utTypeVssItem.IecType.Rename(renameSignOperation.NewName);
                // The results of AdjustFullPath and AdjustPOUName are not needed here, because a
                // matching item already sets the flag.
                AdjustFullPath(utTypeVssItem, renameSignOperation);
                AdjustPOUName(utTypeVssItem.SignatureId, renameSignOperation);
                itemWasAdjusted = true;
            }
            return itemWasAdjusted;
        }

        /// <summary>
        /// Renames the type of each data type mapping whose base signature is the renamed one, and
        /// reports whether there was any.
        /// </summary>
        private bool PerformRefactoringRenameSignatureOperationForDataType(IRefactoringRenameSignatureOperation renameSignOperation, IecSymbolPublishingObject spo, Guid gdApplication)
        {
            PrecompileInfoSignature owningSignature = DetermineAffectedSignature(renameSignOperation, gdApplication);
            if (owningSignature == null) return false;

            bool typesWereAdjusted = false;
            foreach (UserDefDataTypeEntry udef in spo.IecDataTypeSet.AllDataTypes().Where(udef => udef.IecType.BaseIecTypeSignatureId.Equals(owningSignature.PrecompileId)))
            {
                udef.IecType.Rename(renameSignOperation.NewName);
                typesWereAdjusted = true;
            }
            return typesWereAdjusted;
        }

        /// <summary>
        /// Renames the type of every member entry, across the object's user-defined types, whose
        /// type is based on the renamed signature.
        /// </summary>
        private bool PerformRefactoringRenameSignatureOperationForDataTypeMembers(IRefactoringRenameSignatureOperation renameSignOperation, IecSymbolPublishingObject spo, Guid gdApplication)
        {
            PrecompileInfoSignature owningSignature = DetermineAffectedSignature(renameSignOperation, gdApplication);
            if (owningSignature == null) return false;

            bool typesWereAdjusted = false;
            foreach (MemberDataTypeEntry memberEntry in spo.IecDataTypeSet.AllMembersOfUserDefType().Where(memberEntry => memberEntry.IecType.BaseIecTypeSignatureId.Equals(owningSignature.PrecompileId)))
            {
                memberEntry.IecType.Rename(renameSignOperation.NewName);
                typesWereAdjusted = true;
            }
            return typesWereAdjusted;
        }

        /// <summary>
        /// Returns false without changes for a null operation. The two item queries are lazy, so
        /// each handler enumerates the symbol set afresh.
        /// </summary>
        internal bool PerformRefactoringRenameOperation(IRefactoringRenameOperation renameOperation, IecSymbolPublishingObject spo, Guid gdApplication)
        {
            bool somethingChanged = false;
            if (renameOperation == null) return somethingChanged;

            // Alle publizierten Variablen
            IEnumerable<VariableSymbolSetItem> allPublishedTopLevelVariables = spo.IecSymbolSet.All().OfType<VariableSymbolSetItem>();

            // Alle Datentypen deren FullPath ebenfalls anzupassen wäre.
            IEnumerable<UserDefTypeSymbolSetItem> allPublishedTopLevelSignatures = spo.IecSymbolSet.All().OfType<UserDefTypeSymbolSetItem>();

            // checke ob eine publizierte Variable umbenannt wurde (Umbenennung auf der Durchreiche) 
            somethingChanged |= PerformRefactoringRenameVariableOperationForPublishedSymbol(renameOperation as IRefactoringRenameVariableOperation, allPublishedTopLevelVariables, gdApplication);
            // Both variable handlers receive the same cast. During a signature rename that cast is
            // null, and a handler given null returns false without touching anything.
            somethingChanged |= PerformRefactoringRenameVariableOperationForPublishedSymbolsFullPath(renameOperation as IRefactoringRenameVariableOperation, allPublishedTopLevelVariables, gdApplication);

            // checke ob eine Komponente eines in einem Datentyp-Mapping verwendeten Datentyps umbenannt wurde
            somethingChanged |= PerformRefactoringRenameVariableOperationForDataTypeMembers(renameOperation as IRefactoringRenameVariableOperation, spo, gdApplication);

            // checke ob ein Ziel eines publizierten Symbols umbenannt wurde
            somethingChanged |= PerformRefactoringRenameSignatureOperationForPublishedSymbol(renameOperation as IRefactoringRenameSignatureOperation, allPublishedTopLevelVariables, gdApplication);
            // The overload of the signature handler is chosen by the element type of the
            // collection passed in: published variables above, published user-defined types here.
            somethingChanged |= PerformRefactoringRenameSignatureOperationForPublishedSymbol(renameOperation as IRefactoringRenameSignatureOperation, allPublishedTopLevelSignatures, gdApplication);

            // checke ob ein Zieldatentyp für das Mapping umbenannt wurde
            somethingChanged |= PerformRefactoringRenameSignatureOperationForDataType(renameOperation as IRefactoringRenameSignatureOperation, spo, gdApplication);

            // checke ob ein vom Zieldatentyp abhängiger Datentyp für das Mapping umbenannt wurde
            // d.h eine abhängige Variable innerhalb des Zieldatentyps umbenannt wurde
            somethingChanged |= PerformRefactoringRenameSignatureOperationForDataTypeMembers(renameOperation as IRefactoringRenameSignatureOperation, spo, gdApplication);

            // True when at least one handler reported a change.
            return somethingChanged;
        }
    }
}
