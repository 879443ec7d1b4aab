// Stand-in for the host: the language model service provider and its precompile-side services.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Compiler;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal class LMServiceProvider : ILMServiceProvider
    {
        public LMServiceProvider(PrecompileModel model)
        {
            PreCompileService = new PreCompileService(model);
            LanguageModelProviderService = new LanguageModelProviderService(model);
        }

        public ILMPreCompileService PreCompileService { get; }

        public ILMCompileService CompileService { get; } = new CompileService();

        public ILMCreatorService CreatorService { get; } = new CreatorService();

        public ILMLanguageModelProviderService LanguageModelProviderService { get; }

        public ILMConfigurationService ConfigurationService { get; } = new ConfigurationService();

        public ILMPreCompileSmartCodingService PreCompileSmartCodingService { get; } = new PreCompileSmartCodingService();

        public ILMPreCompileStorageSizeEstimatorService PreCompileStorageSizeEstimatorService { get; } = new PreCompileStorageSizeEstimatorService();
    }

    internal class PreCompileService : ILMPreCompileService
    {
        private readonly PrecompileModel _model;

        public PreCompileService(PrecompileModel model)
        {
            _model = model;
        }

        public IEnumerable<ILMPreCompileSet> LibrarySets => _model.LibrarySets;

        // Guid.Empty gives the global set; an unknown application none.
        public ILMPreCompileSet GetPreCompileSet(Guid applicationGuid)
        {
            return _model.GetApplicationSet(applicationGuid);
        }

        // Found as the language model manager finds a library's context.
        public ILMPreCompileSet GetLibraryPrecompileSet(string stLibraryPath)
        {
            return Host.Current.LanguageModelManager.GetLibraryPrecompileContext(stLibraryPath) as ILMPreCompileSet;
        }

        public ILMPreCompileSet GetPrecompileSetOfSignature(ISignature signature)
        {
            return (signature as PrecompileSignature)?.Set;
        }

        public ISignature GetSignatureForPrecompileID(int signatureId)
        {
            return _model.GetSignature(signatureId);
        }

        public IPrecompileScope CreatePrecompileScope(ILMPreCompileSet preCompileSet, Guid objectGuid)
        {
            return (preCompileSet as IPreCompileContext)?.CreatePrecompileScope(objectGuid);
        }
    }

    internal class PreCompileSmartCodingService : ILMPreCompileSmartCodingService
    {
        public IEnumerable<IIdentifierInfo> GetIdentifierInfo(ILMPreCompileSet preCompileSet, Guid applicationGuid, string stExpression)
        {
            return (preCompileSet as IPreCompileContext)?.GetIdentifierInfo(applicationGuid, stExpression) ?? Enumerable.Empty<IIdentifierInfo>();
        }
    }

    internal class PreCompileStorageSizeEstimatorService : ILMPreCompileStorageSizeEstimatorService
    {
        public int CalculateTypeSize(ILMPreCompileSet preCompileSet, ISignature signature, ICompiledType type)
        {
            return StorageSize.Of(type, preCompileSet as PrecompileSet ?? (signature as PrecompileSignature)?.Set);
        }
    }

    internal class CreatorService : ILMCreatorService
    {
        public ITypeInfo TypeInfo { get; } = new LanguageModelTypeInfo();

        public ILanguageModelBuilder CreateLanguageModelBuilder()
        {
            return new LanguageModelBuilder();
        }

        public IScanner3 CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4)
        {
            var scanner = new Scanner();
            scanner.Initialize(stText ?? string.Empty);
            return scanner;
        }
    }

    internal class LanguageModelTypeInfo : ITypeInfo4
    {
        public bool IsString(TypeClass typeClass)
        {
            return typeClass == TypeClass.STRING || typeClass == TypeClass.WSTRING;
        }
    }

    internal class ConfigurationService : ILMConfigurationService
    {
        public ILMCompileOptions CompileOptions { get; } = new CompileOptions();
    }

    // The project's compile options: the plug-in reads UTF8Encoding by reflection.
    internal class CompileOptions : ILMCompileOptions
    {
        public bool UnicodeIdentifiers { get; set; }

        public bool UTF8Encoding { get; set; }
    }

    internal class LanguageModelProviderService : ILMLanguageModelProviderService
    {
        private readonly PrecompileModel _model;

        public LanguageModelProviderService(PrecompileModel model)
        {
            _model = model;
        }

        public event EventHandler AfterLazyLibraryLoad;

        // The project file has no libraries, so nothing waits to be loaded.
        public int PendingLibrariesInLoadQueue => 0;

        // The project file excludes no object from the build.
        public bool IsExcludedFromBuild(int projectHandle, Guid objectGuid)
        {
            return false;
        }

        // Language models are not kept between builds: every build asks the providers anew.
        public void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid)
        {
        }

        public string GetApplicationNameByGuid(Guid applicationGuid)
        {
            return _model.GetApplicationName(applicationGuid);
        }

        // The host calls this once the project is loaded (its libraries, none here, are then loaded too).
        public void RaiseAfterLazyLibraryLoad()
        {
            AfterLazyLibraryLoad?.Invoke(this, EventArgs.Empty);
        }
    }
}
