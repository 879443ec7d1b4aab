// Stand-in for the host: the language model manager (precompile contexts, hidden elements, library paths).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    internal class LanguageModelManager : ILanguageModelManager24, _ILanguageModelManagerConsolidated
    {
        // ", 3.5.17.0" in "Standard, 3.5.17.0 (System)".
        private static readonly Regex s_version = new Regex(@",\s*(\*|\d+(\.\d+)*)");

        private readonly PrecompileModel _model;

        public LanguageModelManager(PrecompileModel model)
        {
            _model = model;
        }

        public IEnumerable<IPreCompileContext> LibraryContexts => _model.LibrarySets;

        public IPreCompileContext GetPrecompileContext(Guid applicationGuid)
        {
            return _model.GetApplicationSet(applicationGuid);
        }

        public IPreCompileContext GetLibraryPrecompileContext(string stLibraryId)
        {
            return _model.LibrarySets.FirstOrDefault(set => string.Equals(VersionFreeLibraryPath(set.LibraryPath), VersionFreeLibraryPath(stLibraryId), StringComparison.OrdinalIgnoreCase));
        }

        // Hidden is what carries the attribute 'hide'; the plug-in's mask of hiding flags selects nothing else
        // the project file can express.
        public bool IsHiddenSignature(ISignature signature, GUIHidingFlags flags)
        {
            return signature is PrecompileSignature own && PrecompileVariable.HasAttribute(own.Attributes, "hide");
        }

        public bool IsHiddenVariable(IVariable variable, GUIHidingFlags flags)
        {
            return variable is PrecompileVariable own && PrecompileVariable.HasAttribute(own.Attributes, "hide");
        }

        // The library path without its version; empty for none (an application's signatures).
        public string VersionFreeLibraryPath(string stLibraryPath)
        {
            return string.IsNullOrEmpty(stLibraryPath) ? string.Empty : s_version.Replace(stLibraryPath, string.Empty, 1).Trim();
        }
    }
}
