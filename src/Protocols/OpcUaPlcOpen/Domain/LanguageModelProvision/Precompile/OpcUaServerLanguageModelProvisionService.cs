/*
 * Registers the libraries an OPC UA server object needs and generates that object's precompile
 * language model. RequiredLibraryConsumer declares seven library references for
 * OpcUaCommunicationObject: four interface libraries, whose display names use * in place of a
 * version, and three placeholders with default resolutions.
 * OpcUaServerLanguageModelProvisionService handles each server object by first adding the
 * configuration POU. It then adds, for each symbol publishing object below the server, a node set
 * language model of OPC UA types built from that object's IEC symbols and data types.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LibManObject;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator;
using System;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile
{
   [TypeGuid("{E518E767-608A-461B-A693-0D467505D82B}")]
   public class RequiredLibraryConsumer : IRequiredLibraryConsumer
   {
      public string Consumer
      {
         get { return "OPC UA Server Protocol Lm Provider"; }
      }
      public System.Type ManagedObjectType
      {
         get { return typeof(OpcUaCommunicationObject); }
      }
      public IEnumerable<IRequiredLibrary> RequiredLibraries
      {
         get
         {
            // A new array of newly created library objects is built on every read of this
            // property.
            return new IRequiredLibrary[] { IecVarAccessInterfaces(), IecVarAccess(), SymbolicVarsBase(), OPCUAStackInterfaces(), OPCUAServerInterfaces(), IecVarAccessOpcUaMetadaInterfaces(), AlarmManagerToOpcUaConnector() };
         }
      }
      private IRequiredInterfaceLibrary IecVarAccessInterfaces()
      {
         var lib = APEnvironment.CreateRequiredInterfaceLibrary();
         lib.DisplayName = "IecVarAccess3 Interfaces, * (System)";
         return lib;
      }
      private IRequiredPlaceholderLibrary IecVarAccess()
      {
         var l = APEnvironment.CreateRequiredPlaceholderLibrary();
         l.Placeholder = "IecVarAccess";
         // DefaultResolution gives the library and version that the placeholder resolves to by
         // default.
         l.DefaultResolution = "IecVarAccess, 3.5.17.0 (System)";
                                          return l;
      }
      private IRequiredPlaceholderLibrary SymbolicVarsBase()
      {
         var l = APEnvironment.CreateRequiredPlaceholderLibrary();
         l.Placeholder = "SymbolicVarsBase";
         l.DefaultResolution = "SymbolicVarsBase, 3.5.17.0 (System)";
                                                           return l;
      }
      private IRequiredInterfaceLibrary OPCUAStackInterfaces()
      {
         var lib = APEnvironment.CreateRequiredInterfaceLibrary();
         lib.DisplayName = "CmpOPCUAStack Interfaces, * (System)";
         return lib;
      }
      private IRequiredInterfaceLibrary OPCUAServerInterfaces()
      {
         var lib = APEnvironment.CreateRequiredInterfaceLibrary();
         lib.DisplayName = "CmpOPCUAServer Interfaces, * (System)";
         return lib;
      }
      private IRequiredInterfaceLibrary IecVarAccessOpcUaMetadaInterfaces()
      {
         var lib = APEnvironment.CreateRequiredInterfaceLibrary();
         lib.DisplayName = "IecVarAccessOpcUaMetaData Interfaces, * (System)";
         return lib;
      }
      private IRequiredPlaceholderLibrary AlarmManagerToOpcUaConnector()
      {
         var l = APEnvironment.CreateRequiredPlaceholderLibrary();
         l.Placeholder = "AlarmManagerToOpcUaConnector";
         l.DefaultResolution = "AlarmManagerToOpcUaConnector, 4.6.0.0 (System)";
                                          return l;
      }
   }

   /// <summary>
   /// Singleton with a private constructor. ObjectType limits the aggregated provider to OPC UA
   /// server objects.
   /// </summary>
   internal class OpcUaServerLanguageModelProvisionService : AggregatedProjectLmProvider
   {
      internal static OpcUaServerLanguageModelProvisionService Instance { get; } = new OpcUaServerLanguageModelProvisionService();

      protected override Type ObjectType { get { return typeof(OpcUaCommunicationObject); } }

      private OpcUaServerLanguageModelProvisionService() { }

      /// <summary>
      /// The configuration POU is added before the node set models, and both are written into the
      /// same lm that is passed in.
      /// </summary>
      protected override void ProvidePrecompileLmWhenProjectIsLoaded(IObject obj, ILanguageModel lm, ILanguageModelBuilder3 lmb)
      {
         OpcUaCommunicationObject opcUaObj = (Infrastructure.OpcUaCommunicationObject)obj;
         PrecompileLmContext lmContext = new PrecompileLmContext(opcUaObj, lm, lmb);

         var configurationLanguageModel = new ConfigurationLanguageModelProvider(lmContext);
         configurationLanguageModel.Provide();
         ConvertDataTypesToOpcUaNodeSetLm(opcUaObj, lmContext);
      }

      /// <summary>
      /// Creates one node set language model per symbol publishing object. Each model uses a
      /// namespace URN built from that object, and its node set is tied to the object's guid.
      /// </summary>
      private void ConvertDataTypesToOpcUaNodeSetLm(OpcUaCommunicationObject opcUaCommObj, PrecompileLmContext lmContext)
      {
         foreach (var symbolSet in GetSymbolPublishingObjects(opcUaCommObj))
         {
            var infoModelCreator = new InformationModelCreator(Utilities.BuildURNforNamespace(symbolSet.MetaObject), symbolSet.IecSymbolSet, symbolSet.IecDataTypeSet,
                                                               symbolSet.MetaObject, lmContext.Lmb, lmContext.Lm.ApplicationGuid);
            var informationModel = infoModelCreator.CreateOpcUaTypesForIecTypesFromSymbolSet();
            APEnvironment.NodeSetLanguageModelCreationService.CreateLanguageModelForLocalNodeSet(lmContext.Lm, true, symbolSet.MetaObject.ObjectGuid, informationModel.Id, informationModel.NamespaceUrisSortedAsc(), informationModel.NodeStates);
         }
      }

      /// <summary>
      /// Lazy iterator: it yields nothing when the server has no meta object, and skips subobject
      /// guids the object manager no longer knows. Each remaining subobject is read and cast to
      /// IecSymbolPublishingObject, so every direct child is expected to be one.
      /// ProvideLateLanguageModel uses this method to walk the same objects.
      /// </summary>
      internal IEnumerable<IecSymbolPublishingObject> GetSymbolPublishingObjects(OpcUaCommunicationObject opcUaObj)
      {
         if (opcUaObj.MetaObject != null)
         {
            foreach (var guid in opcUaObj.MetaObject.SubObjectGuids)
            {
               if (APEnvironment.ObjectMgr.ExistsObject(opcUaObj.MetaObject.ProjectHandle, guid))
               {
                  yield return (IecSymbolPublishingObject)APEnvironment.ObjectMgr.GetObjectToRead(opcUaObj.MetaObject.ProjectHandle, guid)?.Object;
               }
            }
         }
      }
   }
}
