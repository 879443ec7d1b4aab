using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile
{
   /// <summary>
   /// This class has the sole purpose of creating an <see cref="ILMPOU"/>
   /// that retains variables that are marked in the editor.
   /// <br/><br/>
   /// Since the POU will reference all these symbols, the compiler will include them
   /// in the resulting application.
   /// <br/><br/>
   /// During runtime, a task responsible for gathering symbol information will use the actual
   /// symbol configuration coming from file. Such a task will simply use it and ignore third party POUs.
   /// The only dependency is that the symbols must therefore be included in the application compile.
   /// </summary>
   internal class LanguageModelProvider
   {
      const string c_TouchVars_Postfix = "_TouchVars";

      internal LanguageModelProvider(PrecompileLmContext lmContext)
      {
         LmContext = lmContext;
      }

      internal PrecompileLmContext LmContext { get; }

      /// <summary>
      /// Order matters: the POU must exist and carry its interface and body before the two steps
      /// fill them in.
      /// </summary>
      internal void Provide()
      {
         var pou = CreatePOU();
         MapConfigToLmForChangeDetection(pou);
         TouchConfiguredSymbolsToForceCompilation(pou);
         // Type configuration is built separately, after the POU.
         CreateLmForSymbolTypes();
      }

      private void CreateLmForSymbolTypes()
      {
         var symbolTypeLmCreator = new SymbolTypeLmCreator(LmContext);
         symbolTypeLmCreator.CreateLmForSymbolTypeConfiguration();
      }

      /// <summary>
      /// The checksum is part of a variable name, so any configuration change changes the declared
      /// interface and so the model.
      /// </summary>
      private void MapConfigToLmForChangeDetection(ILMPOU prg)
      {
         string cfgChecksum = ConfigurationChecksumCalculator.Checksum(LmContext);

         string touchVar = $"cfg_change_detection__{cfgChecksum}";

         var lmb = LmContext.Lmb;
         var varDecSeq = lmb.CreateSequenceStatement(null);
         // Declared as VAR_NOCYCLIC; the variable only has to exist for its name, its value is
         // never used.
         prg.Interface.AddStatement(lmb.CreateVariableDeclarationListStatement(null, VarFlag.VAR_NOCYCLIC, varDecSeq));

         varDecSeq.AddStatement(lmb.CreateSimpleVariableDeclarationStatement(null, touchVar, lmb.CreateSimpleType(TypeClass.T_INT)));
      }

      private void TouchConfiguredSymbolsToForceCompilation(ILMPOU prg)
      {
         var lmb = LmContext.Lmb;

         // since this code is an ST snippet the positions are the offsets in lm
         // -> even if is very long, it only contributes 2 bytes (-ffff) to lm BCD
         prg.Body.AddStatement(lmb.CreatePragmaStatement2(null, "warning disable C0139"));
         foreach(var symbol in LmContext.IecSymbolSet.All())
         {
            // The snippet body is empty, so the code does nothing at runtime.
            prg.Body.AddStatement(lmb.ParseSTSnippet("{IF defined(variable:" + symbol.FullPath + ")};{END_IF}"));
         }
         // avoid unnecessary app compiles
         if(LmContext.MappedAlarmGroups.AlarmGroupEntries.Count > 0)
         {
            // Referenced only when alarm groups are mapped, so projects without them don't pull
            // the connector in.
            prg.Body.AddStatement(lmb.ParseSTSnippet("{IF defined(pou:AlarmManagerToOpcUaConnector.AlarmManagerToOpcUaConnector)};{END_IF}"));
         }         
         // Re-enables the warning turned off above, so it stays off only for the generated checks.
         prg.Body.AddStatement(lmb.CreatePragmaStatement2(null, "warning enable C0139"));
      }

      /// <summary>
      /// Creates an empty function POU with name-based guid, so the same base id always yields the
      /// same guid across loads.
      /// </summary>
      private ILMPOU CreatePOU()
      {
         var touchVarNamespace = LmContext.LmBaseName + c_TouchVars_Postfix;
         var retainVarGuid = _3S.ElreVia.Utilities.GuidHelper.CreateNameBasedGuid(LanguageModelConfiguration.LanguageModelNamespaceBaseGuid, LmContext.Lm.LanguageModelObject, LmContext.LmBaseId + "__TouchVars");
         var lmb = LmContext.Lmb;

         var pou = lmb.CreatePou(touchVarNamespace, retainVarGuid);
         // Messages from this POU are reported against the publishing object.
         pou.MessageGuid = LmContext.MessageGuid;

         // Interface and body are created right after the POU is added; both must be set before
         // statements are added.
         LmContext.Lm.AddPou(pou);
         pou.Interface = lmb.CreateSequenceStatement(null);
         pou.Body = lmb.CreateSequenceStatement(null);

         //required since byte mapped symbols can be out of bounds
         pou.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_LINK_ALWAYS, string.Empty));

         //required because Symbol data types can change, varying codegen
         pou.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, "prevent-fastonlinechange", string.Empty));

         // Declared as FUNCTION named after the POU namespace.
         pou.Interface.AddStatement(lmb.CreatePOUDeclarationStatement(null, Operator.tokFUNCTION, touchVarNamespace));

         return pou;
      }
   }
}
