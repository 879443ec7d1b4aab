/*
 * Supplies the precompile language model for IecSymbolPublishingObject instances when a project is
 * loaded. For each object it reads the parent OPC UA communication object and checks whether the
 * object is that parent's PLCopen symbol set. It then bundles the object's symbol, data type, flag
 * and alarm group settings into a PrecompileLmContext, drops the language model already held for
 * the object, and hands the context to LanguageModelProvider to build the new one.
 */
using ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using System.Text.RegularExpressions;

namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision
{
   internal class LanguageModelProvisionService: AggregatedProjectLmProvider
   {
      internal static LanguageModelProvisionService Instance { get; } = new();
      /// <summary>
      /// Matches each character outside ASCII letters, digits and underscore; UniqueLmBaseName
      /// turns every match into an underscore.
      /// </summary>
      private static readonly Regex _invalidCharPattern = new("[^a-zA-Z0-9_]");

      private LanguageModelProvisionService()
      { }

      protected override System.Type ObjectType
         => typeof(IecSymbolPublishingObject);

      protected override void ProvidePrecompileLmWhenProjectIsLoaded(IObject obj, ILanguageModel lm, ILanguageModelBuilder3 lmb)
      {
         var iecSymbolObj = (IecSymbolPublishingObject)obj;
         // The parent object is expected to be an OpcUaCommunicationObject, because the next step
         // casts it without a check.
         var ossObj = APEnvironment.ObjectMgr.GetObjectToRead(iecSymbolObj.MetaObject.ProjectHandle, iecSymbolObj.MetaObject.ParentObjectGuid);

         // True only when the parent's configured PLCopen symbol set is this very object, which
         // adds "_plcopen" to the base name.
         var bUsePlcOpenModel = ((OpcUaCommunicationObject)ossObj.Object)
                             .Configuration.PlcOpenSymbolSet.Guid == iecSymbolObj.MetaObject.ObjectGuid;

         var lmContext = new PrecompileLmContext(iecSymbolObj.IecSymbolSet, iecSymbolObj.IecDataTypeSet, iecSymbolObj.UseUsermanagmentForAccessRights, iecSymbolObj.NodeIdAsString, lm, lmb, UniqueLmBaseName(ossObj.Name, iecSymbolObj.MetaObject.Name, bUsePlcOpenModel), $"{ossObj.ObjectGuid}_{iecSymbolObj.MetaObject.ObjectGuid}", iecSymbolObj.MetaObject.ObjectGuid, iecSymbolObj.MappedAlarmGroups);
         APEnvironment.LMServiceProvider.LanguageModelProviderService.RemoveLanguageModelOfObject(obj.MetaObject.ProjectHandle, obj.MetaObject.ObjectGuid);

         var provider = new LanguageModelProvider(lmContext);
         provider.Provide();
      }

      internal string UniqueLmBaseName(string opcUaObjectName, string editorName, bool bUsePlcOpenModel)
      {
         var name = opcUaObjectName + "_" + editorName;
         if(bUsePlcOpenModel)
            name += "_plcopen";
         // Example: "OPC UA-1", "Sym Set" and true give "OPC UA-1_Sym Set_plcopen", then
         // "OPC_UA_1_Sym_Set_plcopen__PRT_OPCUA".
         return _invalidCharPattern.Replace(name, "_") + "__PRT_OPCUA";
      }
   }
}
