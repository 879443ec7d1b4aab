// Stand-in for the host: registers the language model manager and services over the precompile model.
using _3S.ElreVia.Compiler;
using _3S.ElreVia.LanguageModelManager;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        internal PrecompileModel PrecompileModel { get; private set; }

        internal LanguageModelManager LanguageModelManager { get; private set; }

        internal LMServiceProvider LMServiceProvider { get; private set; }

        // The host raises AfterLazyLibraryLoad once the project is loaded.
        public void RaiseAfterLazyLibraryLoad()
        {
            ((LanguageModelProviderService)LMServiceProvider.LanguageModelProviderService).RaiseAfterLazyLibraryLoad();
        }

        partial void RegisterPrecompileServices()
        {
            PrecompileModel = new PrecompileModel(Project);
            LanguageModelManager = new LanguageModelManager(PrecompileModel);
            LMServiceProvider = new LMServiceProvider(PrecompileModel);
            Register<ILanguageModelManager24>(() => LanguageModelManager);
            Register<ILanguageModelManager21>(() => LanguageModelManager);
            Register<_ILanguageModelManagerConsolidated>(() => LanguageModelManager);
            Register<ILMServiceProvider>(() => LMServiceProvider);
        }
    }
}
