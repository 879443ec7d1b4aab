/*
 * Adds cross-reference entries for the variables used in the data type mappings of every
 * IecSymbolPublishingObject in the primary project. ProvideAdditionalCrossReferences walks each
 * object's user-defined data type entries and their member entries. It resolves the signature and
 * the variable in the language model and passes them to CreateCrossReferenceNode. The sequence is
 * lazy, so the lookups run only as the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia;
using _3S.ElreVia.LanguageModelUtilities;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Refactoring
{
    [TypeGuid("{BBECF562-7DDA-4F07-BB9D-39E1DBA54CEE}")]
    public sealed class IecSymbolPublishingObjectCrossReferenceProvider : ISimpleFilteredAdditionalCrossReferenceProvider
    {
        #region IAdditionalCrossReferenceProvider Member

        public IEnumerable<ICrossReferenceNode> ProvideAdditionalCrossReferences(Predicate<string> prefiltering)
        {
            IProject primaryproject = APEnvironment.Engine.Projects.PrimaryProject;
            if (primaryproject == null) yield break;

            // Source positions are created through ILanguageModelBuilder11, so the sequence ends
            // empty without it, just as it does when there is no primary project.
            ILanguageModelBuilder11 lmBuilder = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder() as ILanguageModelBuilder11;
            if (lmBuilder == null) yield break;

            IEnumerable<IecSymbolPublishingObject> allSPO = APEnvironment.ObjectMgrUtilities.GetAllObjects(primaryproject.Handle, typeof(IecSymbolPublishingObject)).Select(obj => obj.MetaObject.Object).OfType<IecSymbolPublishingObject>();

            foreach (IecSymbolPublishingObject spObject in allSPO)
            {
                foreach (UserDefDataTypeEntry dataTypeEntry in spObject.IecDataTypeSet.AllDataTypes())
                {
                    // A data type entry whose PrecompileId has no signature produces no node, and
                    // neither does a member whose name the signature lacks.
                    ISignature sign = IecLanguageModelService.Instance.SignatureForId(dataTypeEntry.PrecompileId);
                    if (sign != null)
                    {
                        foreach (MemberDataTypeEntry member in spObject.IecDataTypeSet.GetMemberEntriesFor(dataTypeEntry))
                        {
                            IVariable var = sign[member.Name];
                            if (var != null)
                            {
                                // The position depends only on the data type entry, so all members
                                // of one data type point at the same variable mapping spot in the
                                // data type set editor.
                                long nPos = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.DataTypeSet, dataTypeEntry.Id, EEditorPosition.DataTypeSet, EEditorSubPosition.VariableMapping);

                                ISourcePosition pos = lmBuilder.CreateSourcePosition(spObject.MetaObject.ProjectHandle, spObject.MetaObject.ObjectGuid, nPos, 0, 1);
                                // The node name joins both names: signature ST_Motor and variable
                                // Speed give "ST_Motor.Speed". The node is reported as a weak
                                // hidden-interface match.
                                yield return CreateCrossReferenceNode(spObject.MetaObject, sign.OrgName + "." + var.OrgName, var, sign, pos, CrossRefSearchType.HiddenInterface, CrossReferenceMatchType.Weak);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the node on a read access located in the publishing object, identified by its
        /// parent and its own object GUIDs, and marks it as a declaration-property occurrence.
        /// </summary>
        private ICrossReferenceNode CreateCrossReferenceNode(IMetaObject moSPObject, string stName, IVariable variable, ISignature signature, ISourcePosition pos, CrossRefSearchType searchType, CrossReferenceMatchType matchType)
        {
            IAccessInfo2 accessinfo = APEnvironment.CrossReferenceService.CreateAccessInfo(pos, AccessFlag.Read, moSPObject.ParentObjectGuid, moSPObject.ObjectGuid);
            return APEnvironment.CrossReferenceService.CreateNode(stName, accessinfo, variable, signature, searchType, CrossRefOccurence.DeclarationProperty, matchType);
        }
        #endregion
    }
}
