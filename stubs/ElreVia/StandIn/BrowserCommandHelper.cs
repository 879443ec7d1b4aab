// Stand-in for the host: what is selected in the host's browser (a POU or a variable of it) for the commands that read it.
using System;
using System.Linq;
using _3S.ElreVia.BrowserCommands;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal class BrowserCommandHelper : IBrowserCommandHelper3
    {
        // The selected identifier ("PLC_PRG" or "PLC_PRG.iCounter") and the application it lives in; null for nothing.
        private string _stSelection;
        private Guid _applicationGuid;

        // Selects the POU or variable of the application, as a click in the browser does; false (and nothing selected) when
        // the application has no such identifier.
        public bool Select(Guid applicationGuid, string stIdentifier)
        {
            IPreCompileContext context = Host.Current.LanguageModelManager.GetPrecompileContext(applicationGuid);
            bool bFound = context != null && context.GetIdentifierInfo(applicationGuid, stIdentifier).Any();
            _stSelection = bFound ? stIdentifier : null;
            _applicationGuid = applicationGuid;
            return bFound;
        }

        // A browser selection is a name, not an expression of an editor: the expression stays null and the caller resolves
        // the text in the application's precompile context.
        public void GetCurrentSelection(WhatToFind whatToFind, out IExpression6 expression, out string stExpression, out Guid applicationGuid, out IPreCompileContext context)
        {
            expression = null;
            stExpression = _stSelection;
            applicationGuid = _stSelection == null ? Guid.Empty : _applicationGuid;
            context = _stSelection == null ? null : Host.Current.LanguageModelManager.GetPrecompileContext(_applicationGuid);
        }
    }
}
