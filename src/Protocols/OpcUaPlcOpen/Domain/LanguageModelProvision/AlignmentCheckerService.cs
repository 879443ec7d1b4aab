/*
 * Reports build errors for published variables whose offset is not a multiple of their type's
 * granularity, on targets whose code generator is not one of the two exempt GUIDs. The entry point
 * first checks the target. For each symbol publishing object under the OPC UA object, it fetches
 * the application's precompile set, compiled set and typificator, then walks every symbol set
 * item. An item with a data location is checked directly. A located item of user-defined type
 * instead has its checked members from the data type set examined. Each offender adds a
 * LanguageModelErrorMessage to the build messages, with an editor position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using _3S.ElreVia.Core.LanguageModel;
using IecSymbolPublishingObject = ELREVIA.IecSymbolPublishing.Infrastructure.IecSymbolPublishingObject;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision
{
    internal class AlignmentCheckerService
    {
        /// <summary>
        /// A shared instance. The class keeps no state between calls.
        /// </summary>
        internal static AlignmentCheckerService Instance { get; } = new AlignmentCheckerService();


        internal void CheckAlignment(OpcUaCommunicationObject opcUaProtocolObj, int iProjektHandel, Guid gdApplication)
        {
            // Targets that are not alignment sensitive skip all work, including the per-object
            // lookups below.
            if (!IsDeviceAligmentSensitive(iProjektHandel, gdApplication))
            {
                return;
            }

            foreach (var symbolPubObj in OpcUaServerLanguageModelProvisionService.Instance.GetSymbolPublishingObjects(opcUaProtocolObj))
            {
                var preCom = APEnvironment.LMServiceProvider.PreCompileService
                    .GetPreCompileSet(gdApplication);
                var comCom = APEnvironment.LMServiceProvider.CompileService
                    .GetCompiledApplicationSet(gdApplication);
                var compileTypification = APEnvironment.LMServiceProvider.CompileService
                    .GetTypificator(gdApplication);

                CheckAlignment(
                   symbolPubObj,
                   gdApplication,
                   preCom,
                   comCom,
                   compileTypification);
            }
        }

        private void CheckAlignment(IecSymbolPublishingObject symbolPubObj, Guid gdApplication, ILMPreCompileSet precom, ILMCompiledApplicationSet comcom, ILMCompiledApplicationTypification cat)
        {
            // If the compiled application defines symbol_config_no_check_alignment, the check is
            // turned off for this whole publishing object.
            if (comcom.IsDefined("symbol_config_no_check_alignment"))
            {
                return;
            }

            foreach (IecSymbolSetItem symSeItem in symbolPubObj.IecSymbolSet.All())
            {
                // Resolves the item's full path in the precompile set and keeps the first result
                // that implements IIdentifierInfo2. Paths that do not resolve to a variable with a
                // signature are skipped.
                var identInfo = APEnvironment.LMServiceProvider.PreCompileSmartCodingService
                    .GetIdentifierInfo(precom, gdApplication, symSeItem.FullPath)
                    .OfType<IIdentifierInfo2>()
                    .FirstOrDefault();

                if (identInfo?.Signature == null)
                    continue;
                if (identInfo?.Variable == null)
                    continue;

                ISignature signature = comcom.GetSignature(identInfo.Signature.ObjectGuid);

                if (signature == null)
                    continue;
                // The variable is looked up by name in the compiled signature. A missing variable
                // or an uncompiled type skips the item.
                IVariable var = signature[identInfo.Variable.Name];

                if (var?.CompiledType == null)
                    continue;

                // A variable with its own data location is checked against its own offset. The
                // error position points at the published-symbol entry in the symbol set editor.
                if (var?.DataLocation != null)
                {
                    long lPosition = PositionCalculator.Instance.CalculatePosition(
                        EConfigurationAspect.SymbolSet,
                        symSeItem.Id,
                        EEditorPosition.SymbolSet,
                        EEditorSubPosition.PublishedSymbol);
                    var stMsgText = string.Format(Strings.PublishUnalignedVariable_Error, symSeItem.FullPath);
                    CheckAlignment(symbolPubObj, cat, var, lPosition, stMsgText);
                }
                else if (var?.CompiledType is IUserdefType udt)
                {
                    CheckAlignment(symbolPubObj, comcom, cat, udt, symSeItem);
                }
            }
        }

        private void CheckAlignment(IecSymbolPublishingObject symbolPubObj, ILMCompiledApplicationSet comcom, ILMCompiledApplicationTypification cat, IUserdefType udt, IecSymbolSetItem sySeItem)
        {
            // Finds the data type entry configured for the item's symbol type. If none exists,
            // there are no exported members to check.
            var udte = symbolPubObj.IecDataTypeSet
                .AllDataTypes()
                .FirstOrDefault(entry => entry.SymbolType == sySeItem.SymbolType);
            if (udte == null)
                return;

            // Maps only checked members by name. If a name is duplicated, the last entry wins.
            var mdteMap = new Dictionary<string, MemberDataTypeEntry>();
            foreach (var member in symbolPubObj.IecDataTypeSet
                .GetMemberEntriesFor(udte).Where(member => member.Checked))
            {
                mdteMap[member.Name] = member;
            }

            // Compiled members are matched to configured ones by OrgName. Unmatched compiled
            // members are ignored.
            foreach(var var in comcom.GetSignatureById(udt.SignatureId).All)
            {
                if(mdteMap.TryGetValue(var.OrgName, out var mdte))
                {
                    // Errors for members point at the variable mapping of the data type entry, not
                    // at the symbol item.
                    long lPosition = PositionCalculator.Instance.CalculatePosition(
                        EConfigurationAspect.DataTypeSet,
                        udte.Id,
                        EEditorPosition.DataTypeSet,
                        EEditorSubPosition.VariableMapping);

                    var stMsgText = string.Format(Strings.PublishUnalignedSymbolType_Error, mdte.NameExported, sySeItem.SymbolType);
                    CheckAlignment(symbolPubObj, cat, var, lPosition, stMsgText);

                }
            }
        }

        /// <summary>
        /// Builds a global scope for size queries and reports an error only when the granularity is
        /// positive and does not divide the offset. For example, granularity 4 at offset 6 leaves
        /// remainder 2, so an error is raised; offset 8 passes.
        /// </summary>
        private void CheckAlignment(IecSymbolPublishingObject symbolPubObj, ILMCompiledApplicationTypification cat, IVariable var, long lPosition, string stMsgText)
        {
            var globalScope = (IScope5)cat.CreateGlobalScope();
            // With iMinSize 0, the default branch returns the type's size unchanged unless that
            // size is negative.
            int granularity = GetGranularity(var.CompiledType, 0, globalScope);
            if (granularity <= 0 || var.DataLocation.Offset % granularity == 0)
                return;

            var msg = new LanguageModelErrorMessage(
                stMsgText,
                symbolPubObj.MetaObject.ProjectHandle,
                symbolPubObj.MetaObject.ObjectGuid,
                lPosition,
                _3S.ElreVia.Core.Messages.Severity.Error);
            APEnvironment.MessageStorage.AddMessage(APEnvironment.CreateBuildMessageCategory(), msg);
        }

        /// <summary>
        /// Subranges, arrays and enums recurse into their base type, so ARRAY OF WSTRING yields 2.
        /// STRING gives 1 and WSTRING gives 2. User-defined types return 0, which the caller treats
        /// as nothing to check. All other types return their size in the scope, raised to iMinSize
        /// if smaller.
        /// </summary>
        private static int GetGranularity(ICompiledType type, int iMinSize, IScope5 scope)
        {
            switch (type.Class)
            {
                case TypeClass.Subrange:
                    return GetGranularity((type as _3S.ElreVia.LanguageModelManager.InternalInterfaces._ISubrangeType)._Base, iMinSize, scope);
                case TypeClass.Array:
                    return GetGranularity((type.DeRefType as _3S.ElreVia.LanguageModelManager.InternalInterfaces._IArrayType)._Base, iMinSize, scope);
                case TypeClass.String:
                    return 1;
                case TypeClass.WString:
                    return 2;
                case TypeClass.Enum:
                    return GetGranularity(((_3S.ElreVia.LanguageModelManager.InternalInterfaces._IEnumType)type)._Base, iMinSize, scope);
                case TypeClass.Userdef:
                    return 0;
                default:
                    var iSize = type.Size(scope);
                    return iSize < iMinSize ? iMinSize : iSize;
            }
        }

        /// <summary>
        /// Code generator GUIDs whose targets are exempt from the alignment check.
        /// </summary>
        private static readonly Guid CodegeneratorGuidX86_32 = new Guid("{C746DD9C-011F-4ab9-A555-EB14C69F50CF}");
        private static readonly Guid CodegeneratorGuidX86_64 = new Guid("{976AE257-C47E-4874-B5E9-5090FB4B8D5B}");
        /// <summary>
        /// Returns false when the code generator setting is missing, empty, unparsable as a GUID,
        /// or equal to either exempt GUID. Any other GUID returns true.
        /// </summary>
        internal static bool IsDeviceAligmentSensitive(int iProjektHandel, Guid gdApplication)
        {
            string stCode = TargetSettingsAccessService.Instance.GetCodegeneratorGuid(iProjektHandel, gdApplication);
            if (string.IsNullOrEmpty(stCode))
            {
                return false;
            }

            Guid gdCode;
            if (!Guid.TryParse(stCode, out gdCode))
            {
                return false;
            }

            return !(CodegeneratorGuidX86_32 == gdCode) && !(CodegeneratorGuidX86_64 == gdCode);
        }
    }
}
