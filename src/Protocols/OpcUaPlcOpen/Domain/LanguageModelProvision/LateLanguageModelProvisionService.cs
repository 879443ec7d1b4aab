/*
 * Builds OPC UA address-space language models for symbol publishing objects after compilation,
 * using the compiled application data. GetBranchTreeNode produces a standalone node tree for one
 * symbol set. ProvideLateLanguageModel creates two shared language models, one for declarations
 * and one for initialization code, and fills both for each symbol publishing object under an OPC
 * UA server object. The object whose guid equals the configured PLCopen symbol set gets the
 * PLCopen model, and every other object gets the default OPC UA model. In each path a
 * LateLmContext carries the symbol set, data type set and compiled application set to a converter,
 * which attaches nodes under a root that a decorator or the caller supplies.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using System;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision
{
   internal partial class LateLanguageModelProvisionService
   {
      /// <summary>
      /// Shared instance that callers use instead of constructing the service themselves.
      /// </summary>
      internal static LateLanguageModelProvisionService Instance { get; } = new LateLanguageModelProvisionService();
      /// <summary>
      /// Builds a node tree for one symbol set without producing a language model: a converter
      /// writes into a freshly created root, and that filled root is returned. Returns null when
      /// the compile service has no typificator for the application, so callers must handle a null
      /// result.
      /// </summary>
      internal IBranchTreeNode GetBranchTreeNode(IecDataTypeSet iecDataTypeSet,
                                                 IecSymbolSet iecSymbolSet,
                                                 bool usePlcOpenModel,
                                                 IMetaObject metaObject,
                                                 IMetaObjectStub mosApp)
      {
         var lmContext = new LateLm.LateLmContext
         {
            ApplicationGuid = mosApp.ObjectGuid,
            LmBaseName = "dummy",
            IecSymbolSet = iecSymbolSet,
            IecDataTypeSet = iecDataTypeSet,
            CompiledSet = APEnvironment.LMServiceProvider.CompileService.GetCompiledApplicationSet(mosApp.ObjectGuid)
         };
         var typeDescFactory = APEnvironment.IecVarAccessLanguageModelCreationService.CreateTypeDescFactory(mosApp.ObjectGuid);
         var lm = new IecPrecompileLanguageModelProxy(lmContext.ApplicationGuid);
         var typif = APEnvironment.LMServiceProvider.CompileService.GetTypificator(lmContext.ApplicationGuid);
         // Without a typificator no global scope can be created for type lookup, so no tree is
         // built at all.
         if (typif == null)
         {
            return null;
         }
         var globalScope = (IScope5)typif.CreateGlobalScope();

         // The PLCopen tree is rooted at a node named after the application and the base OPC UA
         // tree at a node named Objects. Only the base converter also receives the meta object
         // itself.
         if (usePlcOpenModel)
         {
            var lateLmConverter = new LateLm.SymbolsToPLCopenModelConverter(lm, lmContext, typeDescFactory, metaObject.Name, globalScope);
            var root = APEnvironment.IecVarAccessLanguageModelCreationService.CreateBranchTreeNode(mosApp.Name, null);
            lateLmConverter.AddToRoot(root);
            return root;
         }
         else
         {
            var lateLmConverter = new LateLm.SymbolsToBaseOpcUaModelConverter(lm, lmContext, typeDescFactory, metaObject.Name, globalScope, metaObject);
            var root = APEnvironment.IecVarAccessLanguageModelCreationService.CreateBranchTreeNode("Objects", null);
            lateLmConverter.AddToRoot(root);
            return root;
         }
      }

      /// <summary>
      /// Adds exactly two language models to languageModelList before any symbol object is
      /// processed, so the list grows by two even when the server has no symbol publishing objects.
      /// Every object then writes into these same two models, declarations into the first and code
      /// into the second.
      /// </summary>
      internal void ProvideLateLanguageModel(OpcUaCommunicationObject opcUaProtocolObj,
                                             ILanguageModelBuilder3 lmb,
                                             List<ILanguageModel> languageModelList,
                                             Func<ILanguageModel> lmFactory)
      {
         var projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
         var symbolSetGuid = opcUaProtocolObj.Configuration.PlcOpenSymbolSet.Guid;
         var lmForGvl = lmFactory();
         var lmForInitPOU = lmFactory();
         languageModelList.Add(lmForGvl);
         languageModelList.Add(lmForInitPOU);
         foreach (var symbolPubObj in OpcUaServerLanguageModelProvisionService.Instance.GetSymbolPublishingObjects(opcUaProtocolObj))
         {
            // Only the symbol publishing object whose guid matches the configured PLCopen symbol
            // set gets the PLCopen model. If no guid matches, every object takes the default path.
            var isPlcOpenModel = symbolSetGuid == symbolPubObj.MetaObject.ObjectGuid;
            var uniqueBaseName = LanguageModelProvisionService.Instance.UniqueLmBaseName(opcUaProtocolObj.MetaObject.Name, symbolPubObj.MetaObject.Name, isPlcOpenModel);

            if (!isPlcOpenModel)
            {
               CreateDefaultOpcUaLanguageModel(uniqueBaseName, symbolPubObj, lmb, projectHandle, lmForGvl, lmForInitPOU);
            }
            else
            {
               CreatePlcOpenLanguageModel(opcUaProtocolObj, uniqueBaseName, symbolPubObj, lmb, projectHandle, lmForGvl, lmForInitPOU);
            }
         }
      }

      /// <summary>
      /// Builds the PLCopen model for one symbol object into the shared models. Declarations go
      /// through the var-access model built on lmForGvl, and the generated POUs go into
      /// lmForInitPOU.
      /// </summary>
      private static void CreatePlcOpenLanguageModel(OpcUaCommunicationObject opcUaProtocolObj,
                                                     string uniqueBaseName,
                                                     IecSymbolPublishingObject symbolPubObj,
                                                     ILanguageModelBuilder3 lmb,
                                                     int projectHandle,
                                                     ILanguageModel lmForGvl,
                                                     ILanguageModel lmForInitPOU)
      {
         var lmContext = GetContextForLanguateModelCreation(uniqueBaseName, symbolPubObj, lmb, projectHandle, lmForGvl, out var lmIecVarAccess, out var applicationName);

         var decorator = CreatePlcOpenModel(opcUaProtocolObj, applicationName, lmContext, lmIecVarAccess);

            // The init POU is created first, types and nodes are initialized next, and the
            // online-change preparation POU is created last. The first and last calls both write
            // into lmForInitPOU.
            decorator.CreateInitPou(lmForInitPOU, symbolPubObj.MetaObject.ObjectGuid);
            decorator.InitTypesAndNodes();
            decorator.CreatePrepareOnlineChangePou(lmForInitPOU);
      }

      /// <summary>
      /// Resolves the application from the guid of lmForGvl, so the context, the compiled set and
      /// the var-access model all refer to the application that owns the shared declaration model.
      /// Returns the context, and passes back the var-access model and the application name through
      /// out parameters.
      /// </summary>
      private static LateLm.LateLmContext GetContextForLanguateModelCreation(string uniqueBaseName, IecSymbolPublishingObject symbolPubObj, ILanguageModelBuilder3 lmb, int projectHandle, ILanguageModel lmForGvl, out OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.ILmIecVarAccess lmIecVarAccess, out string applicationName)
      {
         var application = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, lmForGvl.ApplicationGuid);
         applicationName = application.Name;

         var lmContext = new LateLm.LateLmContext
         {
            ApplicationGuid = lmForGvl.ApplicationGuid,
            LmBaseName = uniqueBaseName,
            IecSymbolSet = symbolPubObj.IecSymbolSet,
            IecDataTypeSet = symbolPubObj.IecDataTypeSet,
            CompiledSet = APEnvironment.LMServiceProvider.CompileService.GetCompiledApplicationSet(lmForGvl.ApplicationGuid)
         };
         lmIecVarAccess = APEnvironment.IecVarAccessLanguageModelCreationService.CreateIecVarAccessLm(applicationName, symbolPubObj.MetaObject.Name, symbolPubObj.MetaObject.ObjectGuid, uniqueBaseName, lmForGvl, lmb);

         return lmContext;
      }
      /// <summary>
      /// Builds the base OPC UA model. Node ids are formed in a namespace URN derived from the
      /// symbol object, the decorator supplies a special child node as the root, and the converter
      /// fills it. The metadata decoration runs last, on the type descriptions held by the same
      /// collector the converter was given.
      /// </summary>
      private static AbstractLmIecVarAccessDecorator CreateCoreOpcUaBasedModel(
         ILanguageModelBuilder3 lmb,
         IMetaObject symbolPubMos,
         LateLm.LateLmContext lmContext,
         OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.ILmIecVarAccess lmIecVarAccess,
         bool useUsermanagmentForAccessRights,
         bool useStringAsNodeId)
      {
         var iecNodeBase = Utilities.BuildURNforNamespace(symbolPubMos);
         var expandedNodeIdConverter = new ExpandedNodeIdConverter(iecNodeBase);
         var decorator = new LateLm.LmIecVarAccessInformationModelDecorator(lmIecVarAccess, lmIecVarAccess.Declarations, expandedNodeIdConverter, lmb, useUsermanagmentForAccessRights, useStringAsNodeId);
         var lateLmConverter = LateLm.SymbolsToBaseOpcUaModelConverter.Create(lmContext, lmIecVarAccess.TypeDescCollector, symbolPubMos);
         IBranchTreeNode specialChildNode = decorator.SetRoot();
         lateLmConverter.AddToRoot(specialChildNode);
         LateLm.NodeMetadataDecorator.DecorateTypes(lmIecVarAccess.TypeDescCollector.TypeDescriptions);
         return decorator;
      }
      /// <summary>
      /// Builds the PLCopen model. The decorator's root is named after the application, the
      /// converter is created with the server object's name and fills that root, and the decorator
      /// is then returned for POU creation.
      /// </summary>
      private static AbstractLmIecVarAccessDecorator CreatePlcOpenModel(OpcUaCommunicationObject opcUaProtocolObj, string applicationName, LateLm.LateLmContext lmContext, OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.ILmIecVarAccess lmIecVarAccess)
      {
         var decorator = new LateLm.LmIecVarAccessPLCopenModelDecorator(lmIecVarAccess);
         var lateLmConverter = LateLm.SymbolsToPLCopenModelConverter.Create(lmContext, lmIecVarAccess.TypeDescCollector, opcUaProtocolObj.MetaObject.Name);
         var root = decorator.SetRoot(lmIecVarAccess, applicationName);
         lateLmConverter.AddToRoot(root);
         return decorator;
      }

   }
}
