using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision
{
   internal partial class LateLanguageModelProvisionService
   {
      /// <summary>
      /// Same order as the PLCopen model, on the standard "Objects" model of the symbol set, with
      /// its user management and string node id options and its mapped alarm groups.
      /// </summary>
      private static void CreateDefaultOpcUaLanguageModel(string uniqueBaseName,
                                                          IecSymbolPublishingObject symbolPubObj,
                                                          ILanguageModelBuilder3 lmb,
                                                          int projectHandle,
                                                          ILanguageModel lmForGvl,
                                                          ILanguageModel lmForInitPOU)
      {
         var lmContext = GetContextForLanguateModelCreation(uniqueBaseName, symbolPubObj, lmb, projectHandle, lmForGvl, out var lmIecVarAccess, out _);

         var decorator = CreateCoreOpcUaBasedModel(lmb, symbolPubObj.MetaObject, lmContext, lmIecVarAccess, symbolPubObj.UseUsermanagmentForAccessRights, symbolPubObj.NodeIdAsString);

         decorator.SetMappedAlarms(symbolPubObj.MappedAlarmGroups.AlarmGroupEntries.Select(entry => entry.ObjectGuid));
         decorator.CreateInitPou(lmForInitPOU, symbolPubObj.MetaObject.ObjectGuid);
         decorator.InitTypesAndNodes();
         decorator.CreatePrepareOnlineChangePou(lmForInitPOU);
      }
   }
}
