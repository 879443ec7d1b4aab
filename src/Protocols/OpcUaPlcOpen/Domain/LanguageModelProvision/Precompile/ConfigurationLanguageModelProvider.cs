/*
 * Adds a configuration program to the precompile language model of an OPC UA server object.
 * Provide first creates and registers the POU, then declares a local variable in it whose name
 * embeds the configuration checksum, so a changed configuration shows up as a changed declaration.
 * The POU id is derived from the object guid and therefore stays the same across rebuilds.
 */
using System;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Utilities;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile
{
   internal class ConfigurationLanguageModelProvider
   {
      /// <summary>
      /// Namespace for the name-based version 5 guids of generated POUs. Changing this value
      /// changes every generated POU id.
      /// </summary>
      internal static readonly Guid LanguageModelNamespaceBaseGuid = new Guid("{996750B4-A0D1-49E5-9E71-025AF393C350}");
      const string c_Config_Postfix = "_Config";
      internal ConfigurationLanguageModelProvider(PrecompileLmContext lmContext)
      {
         LmContext = lmContext;
      }
      private PrecompileLmContext LmContext { get; }
      internal void Provide()
      {
         var prg = CreatePOU();
         MapConfigToLmForChangeDetection(prg);
      }
      /// <summary>
      /// The checksum is carried by the variable's name, not its value: the name is
      /// cfg_change_detection__ followed by 64 hex digits. The declaration goes into a new VAR
      /// block, appended to the interface after the attributes and the POU declaration.
      /// </summary>
      private void MapConfigToLmForChangeDetection(ILMPOU prg)
      {
         var checkSum = ConfigurationChecksumCalculator.Checksum(LmContext.Config);
         var name = "cfg_change_detection__" + checkSum;
         var lmb = LmContext.Lmb;
         var declarationsSequence = lmb.CreateSequenceStatement(null);
         prg.Interface.AddStatement(lmb.CreateVariableDeclarationListStatement(null, VarFlag.vfLocalVar, declarationsSequence));
         declarationsSequence.AddStatement(lmb.CreateSimpleVariableDeclarationStatement(null, name, lmb.CreateSimpleType(TypeClass.USInt)));
      }
      private ILMPOU CreatePOU()
      {
         var prgName = LmContext.LmBaseName + c_Config_Postfix;
         // Name-based guid built from the namespace, the language model object and the object guid
         // plus a suffix. The same server object therefore keeps the same POU id even when its
         // name, and so prgName, changes.
         var prgId = GuidHelper.CreateNameBasedGuid(LanguageModelNamespaceBaseGuid, LmContext.Lm.LanguageModelObject, LmContext.LmBaseId + "__Config", GuidHelper.UUIDVersion.V5);
         var lmb = LmContext.Lmb;
         var prg = lmb.CreatePou(prgName, prgId);
         prg.MessageGuid = LmContext.MessageGuid;
         LmContext.Lm.AddPou(prg);
         prg.Interface = lmb.CreateSequenceStatement(null);
         prg.Body = lmb.CreateSequenceStatement(null);

         prg.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_LINK_ALWAYS, String.Empty)); // Ensures that the MapConfigToLmForChangeDecetection-declarations would be linked
         prg.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, "prevent-fastonlinechange", String.Empty)); // changes on this POU are not allowed during fast online change
         // The POU declaration uses the same name the POU was created with above.
         prg.Interface.AddStatement(lmb.CreatePOUDeclarationStatement(null, Operator.cBOF, prgName));
         return prg;
      }
   }
}
