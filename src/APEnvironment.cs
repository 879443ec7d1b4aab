using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;
using ELREVIA.OpcUaInformationModelRepository;
using ELREVIA.OpcUaSymbolPublishing;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using _3S.ElreVia.BrowserCommands;
using _3S.ElreVia.Compiler;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.LanguageModelUtilities;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.Refactoring;
using _3S.ElreVia.VersionCompatibilityManager;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Application;
using System;

namespace ELREVIA.IecSymbolPublishing
{
    /// <summary>
    /// Contains Environment to access ELREVIA Application Environment
    /// via a singleton instance of DependencyBag.
    /// </summary>
    internal static class APEnvironment
    {
        /// <summary>
        /// Shared instance of an object manager.
        /// </summary>
        public static IObjectManager8 ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        /// <summary>
        /// Shared instance of the IEngine.
        /// </summary>
        public static IEngine9 Engine => s_bag.Value.EngineProvider.Value;

        /// <summary>
        /// Shared instance of the language model manager.
        /// </summary>
        public static ILanguageModelManager24 LanguageModelMgr => s_bag.Value.LanguageModelMgrProvider.Value;

        /// <summary>
        /// Shared instance of the language model service provider.
        /// </summary>
        public static ILMServiceProvider LMServiceProvider => s_bag.Value.LMServiceProviderProvider.Value;

        /// <summary>
        /// Shared instance of object manager utilities.
        /// </summary>
        public static IObjectManagerUtilities3 ObjectMgrUtilities => s_bag.Value.ObjectMgrUtilitiesProvider.Value;

        /// <summary>
        /// Shared instance of the OPC UA information model repository.
        /// </summary>
        public static IOpcUaInformationModelRepository OpcUaInformationModelRepository => s_bag.Value.OpcUaInformationModelRepositoryProvider.Value;

        /// <summary>
        /// Local instance of the OPC UA and IEC type relator. Uses an internal object repository
        /// according to the principle of manual dependency management.
        /// </summary>
        /// <returns></returns>
        public static IOpcUaAndIecTypeRelator CreateOpcUaAndIecTypeRelator()
        {
            // This calls Create on the provider rather than reading the shared Value used by most
            // members. The relator is therefore not taken from the shared-instance path.
            return s_bag.Value.OpcUaAndIecTypeRelatorProvider.Create();
        }

        /// <summary>
        /// Shared instance of the information model service.
        /// </summary>
        public static IInformationModelService InformationModelService => s_bag.Value.InformationModelServiceProvider.Value;

        /// <summary>
        /// If available, returns an IObjectFactory that is able to create instances of the Iec symbol publishing object.
        /// This feature is an optional interface that requires version 4.8 or higher.
        /// Therefore, if the assumed interface is not available, the method returns null.
        /// This fallback is necessary so that older versions can still be migrated,
        /// otherwise the plugin would no longer be loadable.
        /// </summary>
        /// <returns>An IObjectFactory if available. Otherwise, null.</returns>
        public static IObjectFactory TryCreateIecSymbolPublishingObjectFactory()
        {
            // The factory provider is injected as optional and may stay null. In that case the
            // result is null instead of an exception, and callers must handle null.
            return s_bag.Value.IecSymbolPublishingObjectFactoryProvider?.Create();
        }

        /// <summary>
        /// Shared instance of the message service.
        /// </summary>
        public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

        /// <summary>
        /// Shared instance of the message storage.
        /// </summary>
        public static IMessageStorage2 MessageStorage => s_bag.Value.MessageStorageProvider.Value;

        /// <summary>
        /// Required interface library instance.
        /// </summary>
        /// <returns></returns>
        public static IRequiredInterfaceLibrary CreateRequiredInterfaceLibrary()
        {
            // This is obtained through Create, like the relator, and not as a shared Value.
            return s_bag.Value.RequiredInterfaceLibraryProvider.Create();
        }

        /// <summary>
        /// Required placeholder library instance. Uses an internal object repository
        /// according to the principle of manual dependency management.
        /// </summary>
        /// <returns></returns>
        public static IRequiredPlaceholderLibrary CreateRequiredPlaceholderLibrary()
        {
            // This is obtained through Create, so it does not come from the shared Value path.
            return s_bag.Value.RequiredPlaceholderLibraryProvider.Create();
        }

        /// <summary>
        /// Shared instance of the Iec var access language model creation service.
        /// </summary>
        public static IIecVarAccessLanguageModelCreationService3 IecVarAccessLanguageModelCreationService => s_bag.Value.IecVarAccessLanguageModelCreationServiceProvider.Value;

        /// <summary>
        /// Shared instance of the method implementation service.
        /// </summary>
        public static IMethodImplementationService MethodImplementationService => s_bag.Value.MethodImplementationServiceProvider.Value;

        /// <summary>
        /// Instance of the undo manager.
        /// </summary>
        /// <returns></returns>
        public static IUndoManager CreateUndoMgr()
        {
            // The undo manager is obtained through Create on each call. It is not cached here.
            return s_bag.Value.UndoMgrProvider.Create();
        }

        /// <summary>
        /// Message category instance.
        /// </summary>
        /// <returns></returns>
        public static IMessageCategory CreateBuildMessageCategory()
        {
            // The message category is obtained through Create on each call. It is not cached here.
            return s_bag.Value.BuildMessageCategoryProvider.Create();
        }

        /// <summary>
        /// Frame form of the main ELREVIA window.
        /// </summary>
        public static IWinFormWrapper FrameForm => s_bag.Value.FrameFormProxy.FrameForm;

        /// <summary>
        /// Shared instance of the option service.
        /// </summary>
        public static IOptionStorage OptionStorage => s_bag.Value.OptionStorageProvider.Value;

        /// <summary>
        /// Instance of the binary archive writer.
        /// </summary>
        /// <returns></returns>
        public static IArchiveWriter CreateBinaryArchiveWriter()
        {
            // The archive writer is obtained through Create on each call. It is not held by
            // APEnvironment.
            return s_bag.Value.BinaryArchiveWriterProvider.Create();
        }

        /// <summary>
        /// Instance of the binary archive reader.
        /// </summary>
        /// <returns></returns>
        public static IArchiveReader CreateBinaryArchiveReader()
        {
            // The archive reader is obtained through Create on each call. It is not held by
            // APEnvironment.
            return s_bag.Value.BinaryArchiveReaderProvider.Create();
        }

        /// <summary>
        /// Shared instance of the browser command helper.
        /// </summary>
        public static IBrowserCommandHelper3 BrowserCommandHelper => s_bag.Value.BrowserCommandHelperProvider.Value;

        /// <summary>
        /// Shared instance of language model manager consolidated. This internal interface
        /// automatically makes the service available as a singleton.
        /// </summary>
        public static _ILanguageModelManagerConsolidated LanguageModelManagerConsolidated => s_bag.Value.LanguageModelManagerConsolidatedProvider.Value;

        /// <summary>
        /// Shared instance of the cross refrence service.
        /// </summary>
        public static ICrossReferenceService2 CrossReferenceService => s_bag.Value.CrossReferenceServiceProvider.Value;

        /// <summary>
        /// Shared instance of the refactoring service.
        /// </summary>
        public static IRefactoringService RefactoringServiceOrNull => s_bag.Value.RefactoringServiceProvider?.Value;

        /// <summary>
        /// Shared instance of the event observer.
        /// </summary>
        public static EventObserver EventObserver => s_bag.Value.EventObserverProvider.Value;

        /// <summary>
        /// Shared instance of the node set language model creation service.
        /// </summary>
        public static INodeSetLanguageModelCreationService2 NodeSetLanguageModelCreationService => s_bag.Value.NodeSetLanguageModelCreationServiceProvider.Value;

        /// <summary>
        /// Instance of the online manager.
        /// </summary>
        public static IOnlineManager OnlineMgr => s_bag.Value.OnlineMgrProvider.Value;

        /// <summary>
        /// Instance of string encoding helper.
        /// </summary>
        /// <returns></returns>
        public static IStringEncodingHelper CreateStringEncodingHelper()
        {
            // The encoding helper is obtained through Create on each call. It is not cached here.
            return s_bag.Value.StringEncodingHelperProvider.Create();
        }

        /// <summary>
        /// Shared instance of target settings provider.
        /// </summary>
        public static ITargetSettingsProvider TargetSettingsProvider => s_bag.Value.TargetSettingsProviderProvider.Value;

        /// <summary>
        /// Shared instance of target settings manager.
        /// </summary>
        public static ITargetSettingsManager TargetSettingsMgr => s_bag.Value.TargetSettingsMgrProvider.Value;

        /// <summary>
        /// Shared instance of Iec var access tag traverser.
        /// </summary>
        public static IIecVarAccessTagTraverser IecVarAccessTagTraverser => s_bag.Value.IecVarAccessTagTraverserProvider.Value;

        /// <summary>
        /// Shared instance of the version compatibility manager.
        /// </summary>
        public static IVersionCompatibilityManager2 VersionCompatibilityMgr => s_bag.Value.VersionCompatibilityMgrProvider.Value;

        /// <summary>
        /// This dependency bag will be injected and holds all relevant dependencies.
        /// </summary>
        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }

    /// <summary>
    /// Holds injected dependencies.
    /// </summary>
    internal class DependencyBag : IDependencyInjectable
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public DependencyBag()
        {
            // All providers are injected in the constructor. Because s_bag is a Lazy created with
            // the default constructor, which is thread-safe, this runs once, on the first access
            // to any APEnvironment member, and every member shares the same bag. Optional
            // providers, namely the object factory and refactoring providers, may be left null
            // after injection. Members that read them use null-conditional access for that reason.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// This interface method injection is complete. Do not use this method.
        /// </summary>
        public void InjectionComplete()
        {
        }

        /// <summary>
        /// Shared instance of the ObjectMgr provider
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

        /// <summary>
        /// Shared instance of the Engine provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine9> EngineProvider { get; private set; }

        /// <summary>
        /// Shared instance of the LanguageModelMgr provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILanguageModelManager24> LanguageModelMgrProvider { get; private set; }

        /// <summary>
        /// Shared instance of the LMServiceProvider provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

        /// <summary>
        /// Shared instance of the ObjectMgrUtilities provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManagerUtilities3> ObjectMgrUtilitiesProvider { get; private set; }

        /// <summary>
        /// Shared instance of the OpcUaInformationModelRepository provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOpcUaInformationModelRepository> OpcUaInformationModelRepositoryProvider { get; private set;}

        /// <summary>
        /// Shared instance of the OpcUaAndIecTypeRelator provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IOpcUaAndIecTypeRelator> OpcUaAndIecTypeRelatorProvider { get; private set; }

        /// <summary>
        /// Shared instance of the MessageService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the MessageStorage provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageStorage2> MessageStorageProvider { get; private set; }

        /// <summary>
        /// Shared instance of the IecSymbolPublishingObjectFactory provider.
        /// This is a plugin and not a platform interface and therefore may or may not be available.
        /// The manual dependency injection with optional simply checks if the plugin is available.
        /// </summary>
        [InjectSpecificInstance("{40C5CEFF-4D88-4FC5-B539-848F65ABC5DC}", Optional = true)]
        public ISingleInstanceProvider<IObjectFactory>? IecSymbolPublishingObjectFactoryProvider { get; private set; }

        /// <summary>
        /// Shared instance of the RequiredPlaceholderLibraryProvider provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IRequiredPlaceholderLibrary> RequiredPlaceholderLibraryProvider { get; private set; }

        /// <summary>
        /// Shared instance of the IecVarAccessLanguageModelCreationService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IIecVarAccessLanguageModelCreationService3> IecVarAccessLanguageModelCreationServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the RequiredInterfaceLibrary provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IRequiredInterfaceLibrary> RequiredInterfaceLibraryProvider { get; private set; }

        /// <summary>
        /// Shared instance of the MethodImplementationService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMethodImplementationService> MethodImplementationServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the UndoMgr provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IUndoManager> UndoMgrProvider { get; private set; }

        /// <summary>
        /// Shared instance of the BuildMessageCategory provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IMessageCategory> BuildMessageCategoryProvider { get; private set; }

        /// <summary>
        /// Shared instance of the FrameFormProxy provider.
        /// </summary>
        [InjectFrameForm]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }

        /// <summary>
        /// Shared instance of the OptionStorage provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

        /// <summary>
        /// Shared instance of the BinaryArchiveReader provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IArchiveReader> BinaryArchiveReaderProvider { get; private set; }

        /// <summary>
        /// Shared instance of the BinaryArchiveWriter provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IArchiveWriter> BinaryArchiveWriterProvider { get; private set; }

        /// <summary>
        /// Shared instance of the BrowserCommandHelper provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IBrowserCommandHelper3> BrowserCommandHelperProvider { get; private set; }

        /// <summary>
        /// Shared instance of the LanguageModelManagerConsolidated provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<_ILanguageModelManagerConsolidated> LanguageModelManagerConsolidatedProvider { get; private set; }

        /// <summary>
        /// Shared instance of the CrossReferenceService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ICrossReferenceService2> CrossReferenceServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the RefactoringService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IRefactoringService>? RefactoringServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the EventObserver provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<EventObserver> EventObserverProvider { get; private set; }

        /// <summary>
        /// Shared instance of the InformationModelService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IInformationModelService> InformationModelServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the NodeSetLanguageModelCreationService provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<INodeSetLanguageModelCreationService2> NodeSetLanguageModelCreationServiceProvider { get; private set; }

        /// <summary>
        /// Shared instance of the OnlineMgr provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineManager> OnlineMgrProvider { get; private set; }

        /// <summary>
        /// Shared instance of the StringEncodingHelper provider.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IStringEncodingHelper> StringEncodingHelperProvider { get; private set; }

        /// <summary>
        /// Shared instance of the target settings provider provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

        /// <summary>
        /// Shared instance of the target settings manager provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

        /// <summary>
        /// Shared instance of the IecVarAccessTagTraverser provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IIecVarAccessTagTraverser> IecVarAccessTagTraverserProvider { get; private set; }

        /// <summary>
        /// Shared instance of the VersionCompatibilityMgr provider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IVersionCompatibilityManager2> VersionCompatibilityMgrProvider { get; private set; }
    }
}
