// Stand-in for the host API namespace `_3S.ElreVia.Compiler`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.Compiler
{
    public interface ILMServiceProvider
    {
        ILMPreCompileService PreCompileService { get; }

        ILMCompileService CompileService { get; }

        ILMCreatorService CreatorService { get; }

        ILMLanguageModelProviderService LanguageModelProviderService { get; }

        ILMConfigurationService ConfigurationService { get; }

        ILMPreCompileSmartCodingService PreCompileSmartCodingService { get; }

        ILMPreCompileStorageSizeEstimatorService PreCompileStorageSizeEstimatorService { get; }
    }

    public interface ILMPreCompileService
    {
        IEnumerable<ILMPreCompileSet> LibrarySets { get; }

        ILMPreCompileSet GetPreCompileSet(Guid applicationGuid);

        ILMPreCompileSet GetLibraryPrecompileSet(string libraryPath);

        ILMPreCompileSet GetPrecompileSetOfSignature(ISignature signature);

        ISignature GetSignatureForPrecompileID(int signatureId);

        IPrecompileScope CreatePrecompileScope(ILMPreCompileSet preCompileSet, Guid objectGuid);
    }

    public interface ILMCompileService
    {
        event EventHandler<CompileEventArgs> BeforeCompile;

        event EventHandler<AddLanguageModelEventArgs> AddLateLanguageModel;

        event EventHandler<CompileEventArgs> AfterGenerateCode;

        ILMCompiledApplicationSet GetCompiledApplicationSet(Guid applicationGuid);

        ILMCompiledApplicationTypification GetTypificator(Guid applicationGuid);
    }

    public interface ILMCreatorService
    {
        ITypeInfo TypeInfo { get; }

        ILanguageModelBuilder CreateLanguageModelBuilder();

        IScanner3 CreateScanner(string text, bool b1, bool b2, bool b3, bool b4);
    }

    public interface ILMLanguageModelProviderService
    {
        event EventHandler AfterLazyLibraryLoad;

        int PendingLibrariesInLoadQueue { get; }

        bool IsExcludedFromBuild(int projectHandle, Guid objectGuid);

        void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid);

        string GetApplicationNameByGuid(Guid applicationGuid);
    }

    public interface ILMConfigurationService
    {
        ILMCompileOptions CompileOptions { get; }
    }

    public interface ILMPreCompileSmartCodingService
    {
        IEnumerable<IIdentifierInfo> GetIdentifierInfo(ILMPreCompileSet preCompileSet, Guid applicationGuid, string expression);
    }

    public interface ILMPreCompileStorageSizeEstimatorService
    {
        int CalculateTypeSize(ILMPreCompileSet preCompileSet, ISignature signature, ICompiledType type);
    }
}
