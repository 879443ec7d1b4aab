using System;

namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision
{
   //new guid for new SP version, so that the LMs are no longer the same. otherwise old SP messages could stay
   static class LanguageModelConfiguration
   {
      /// <summary>
      /// Namespace for the name-based POU guids; a different value changes every generated guid.
      /// </summary>
      internal static readonly Guid LanguageModelNamespaceBaseGuid = new("1CB02C45-AB68-4F62-8172-A8CE889BDB38");
   }
}
