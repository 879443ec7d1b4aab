/*
 * Collects initialization code for a late-built language model, taking either a parsed IStatement
 * or a raw text snippet.
 */
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
   public interface IInitCodeStatementCreator
   {
      void AddInitCodeStatement(IStatement stmt);

      void AddInitCodeStatement(string stSnippet);
   }
}
