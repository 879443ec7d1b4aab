/*
 * Bundles what the precompile providers need for one OPC UA server object: the target language
 * model and its builder, the server object, and a base name and id derived from the object's meta
 * object.
 */
using _3S.ElreVia.Core.LanguageModel;
using System;
using System.Text.RegularExpressions;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile
{
   internal class PrecompileLmContext
   {
      /// <summary>
      /// Matches any character that is not an ASCII letter, a digit or an underscore.
      /// </summary>
      private static readonly Regex _invalidCharPattern = new Regex("[^a-zA-Z0-9_]");
      internal ILanguageModel Lm { get; }
      internal ILanguageModelBuilder3 Lmb { get; }
      internal string LmBaseName { get; }
      internal string LmBaseId { get; }
      internal Guid MessageGuid { get; }
      internal Infrastructure.OpcUaCommunicationObject Config { get; }
      public PrecompileLmContext(Infrastructure.OpcUaCommunicationObject opcUaObj, ILanguageModel lm, ILanguageModelBuilder3 lmb)
      {
         Lm = lm;
         Lmb = lmb;
         Config = opcUaObj;
         LmBaseName = UniqueLmBaseName(opcUaObj.MetaObject.Name);
         // LmBaseId is the guid text and is used for stable POU ids, while LmBaseName follows the
         // object's name.
         LmBaseId = opcUaObj.MetaObject.ObjectGuid.ToString();
         MessageGuid = opcUaObj.MetaObject.ObjectGuid;
      }
      /// <summary>
      /// Each matched character becomes an underscore and a fixed suffix is appended, so "Opc UA-1"
      /// gives "Opc_UA_1__PRT_OPCUA". Different names can map to the same result, as "A-B" and "A
      /// B" both do.
      /// </summary>
      private string UniqueLmBaseName(string objectName)
      {
         return _invalidCharPattern.Replace(objectName, "_") + "__PRT_OPCUA";
      }
   }
}
