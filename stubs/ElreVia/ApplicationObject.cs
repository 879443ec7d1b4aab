// Stand-in for the host API namespace `_3S.ElreVia.ApplicationObject`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ApplicationObject
{
    public interface IApplicationObject
    {
    }

    public interface IProject3 : IProject
    {
        void SetDirty(bool bDirty);
    }

    public interface ITestAutomationSupportService
    {
    }

    // Implemented by the plug-in's TestAutomationSupportService.
    public interface ITestAutomationSupportService2 : ITestAutomationSupportService
    {
        void AddSymbol(IMetaObject moIecSymbolPublishing, string stPath);

        void ChangeSymbolType(IMetaObject moIecSymbolPublishing, string stPublishedSymbol, string stSymbolType);

        void UseUsermanagmentForAccessRights(IMetaObject moIecSymbolPublishing, bool bUseUsermanagmentForAccessRights);

        void NodeIdAsString(IMetaObject moIecSymbolPublishing, bool nodeIdAsString);
    }
}
