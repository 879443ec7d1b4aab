// Stand-in for the host API namespace `_3S.ElreVia.BrowserCommands`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.BrowserCommands
{
    public interface IBrowserCommandHelper3
    {
        // The selected expression (if any), its text, the application and the precompile context it lives in.
        void GetCurrentSelection(WhatToFind whatToFind, out IExpression6 expression, out string stExpression, out Guid applicationGuid, out IPreCompileContext context);
    }
}
