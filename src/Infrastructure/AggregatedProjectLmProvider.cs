/*
 * Supplies precompile language models for objects of a type that a subclass chooses, but only
 * after the primary project has finished loading and no libraries are left in the load queue.
 * Until then, a request only attaches a one-shot handler to the lazy library load event. When that
 * event fires, the language model of every object of that type in the primary project is rebuilt.
 * The same rebuild also runs before every compile, through the handler that the constructor
 * subscribes.
 */
using System;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    internal abstract class AggregatedProjectLmProvider
    {
        /// <summary>
        /// True while OnAfterLazyLibraryLoad is subscribed, so that repeated deferrals attach the
        /// handler only once.
        /// </summary>
        private bool _bLazyLoadAttached;

        protected AggregatedProjectLmProvider()
        {
            APEnvironment.LMServiceProvider.CompileService.BeforeCompile += CompileServiceOnBeforeCompile;
        }

        internal void ProvidePrecompileLanguageModel(IObject obj, ILanguageModel lm, ILanguageModelBuilder3 lmb)
        {
            // While the project is incomplete, the object's model is not built here; it is rebuilt
            // later together with all other objects of the type.
            if (IsLanguageModelOfProjectComplete())
            {
                ProvidePrecompileLmWhenProjectIsLoaded(obj, lm, lmb);
            }
            else
            {
                DeferUpdateUntilLmIsComplete();
            }
        }

        protected abstract void ProvidePrecompileLmWhenProjectIsLoaded(IObject obj, ILanguageModel lm, ILanguageModelBuilder3 lmb);
        protected abstract Type ObjectType { get; }

        private bool IsLanguageModelOfProjectComplete()
        {
            var iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

            int iLoadState;

            // Both conditions must hold, so a finished project load still defers while the pending
            // library count is above zero.
            bool bComplete = APEnvironment.ObjectMgr.IsLoadProjectFinished(iProjectHandle, out iLoadState)
                               && APEnvironment.LMServiceProvider.LanguageModelProviderService.PendingLibrariesInLoadQueue <= 0;

            return bComplete;
        }

        private void DeferUpdateUntilLmIsComplete()
        {
            if (!_bLazyLoadAttached)
            {
                APEnvironment.LMServiceProvider.LanguageModelProviderService.AfterLazyLibraryLoad += OnAfterLazyLibraryLoad;
                _bLazyLoadAttached = true;
            }
        }

        private void OnAfterLazyLibraryLoad(object sender, EventArgs e)
        {
            // The handler detaches itself and clears the flag, so it fires once per deferral, and
            // a later incomplete request attaches it again.
            APEnvironment.LMServiceProvider.LanguageModelProviderService.AfterLazyLibraryLoad -= OnAfterLazyLibraryLoad;
            _bLazyLoadAttached = false;

            UpdateLmOfAllCommunicationProtocolObjects();
        }

        private void CompileServiceOnBeforeCompile(object sender, CompileEventArgs e)
        {
            UpdateLmOfAllCommunicationProtocolObjects();
        }

        private void UpdateLmOfAllCommunicationProtocolObjects()
        {
            var iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

            // ObjectType, supplied by the subclass, selects which stubs are rebuilt.
            var sdPlcOpenObjectList = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(iProjectHandle, ObjectType);

            foreach (IMetaObjectStub sdPlcOpenObject in sdPlcOpenObjectList)
            {
                APEnvironment.Engine.UpdateLanguageModel(iProjectHandle, sdPlcOpenObject.ObjectGuid);
            }
        }
    }
}
