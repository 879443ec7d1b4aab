/*
 * Binds one IEC symbol publishing object in the object manager to its view and presenters. It
 * caches the object's meta object, opening it read-only or for modification on demand, and Save
 * writes it back and clears that cache. Presenters change the symbol, data type and alarm group
 * sets through the APEnvironmentFacade, after which the configuration is checked by default. The
 * default constructor subscribes to language model, refactoring, online, compile and object
 * manager events, so symbols are recollected after library loading or refactoring and the view is
 * disabled while the owning application is logged in. PresentationLayerDestroyed removes these
 * subscriptions.
 */
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.LanguageModelUtilities;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.Refactoring;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using ELREVIA.IecSymbolPublishing.UI.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    /// <summary>
    /// This class implements the IEditor interface and represents and accesses the IEC-Symbol-Publishing object. Each Editor instance represents an object in the _3S.ElreVia.Core.Objects.ObjectManager.
    /// </summary>
    public partial class IecSymbolPublishingEditor : IEditor
    {
        #region Attributes

        /// <summary>
        /// Owning view; null when the editor is built by the navigation-listener constructor, which
        /// is why the online handlers check it.
        /// </summary>
        private readonly IecSymbolPublishingEditorView _owningIecSymbolPublishingEditorView;
        /// <summary>
        /// Guid of the owning application, compared with event arguments to filter online and
        /// compile events and passed to the configuration check; Guid.Empty makes IsLoggedIn return
        /// false.
        /// </summary>
        private Guid _applObjectGuid = Guid.Empty;
        private readonly UI.Presenter.Navigation.SymbolPublishingNavigator _navigator;
        private readonly IUndoManager _undoMgr;
        private readonly IIecSymbolPublishingUndoRedoPerformer _iecSymbolPublishingUndoRedoPerformer;

        /// <summary>
        /// Handlers asked in registration order by NavigateTo.
        /// </summary>
        private readonly List<IViewListenerSupportsNavigation> _lstNavigationHandlers;
        private Guid _plcObjectGuid=Guid.Empty;

        /// <summary>
        /// Type signatures gathered by CollectIecPrecompileSymbols from the application, the
        /// Guid.Empty scope and libraries; presenters read it through the facade.
        /// </summary>
        internal AvailableDataTypeSet availableDataTypeSet = new AvailableDataTypeSet();
        #endregion

        #region Constructors
        /// <summary>
        /// This cTor is needed for the _3S.ElreVia.Core.Objects.EditorManager
        /// </summary>
        internal IecSymbolPublishingEditor() :base()
        {
            // Each subscription here is paired with a detach in PresentationLayerDestroyed; the
            // services hold these handlers, so an editor that is not detached keeps receiving
            // events.
            this.AttachToLmCompletedEvent();
            this.AttachToRefactoringEvent();
            this.AttachToOnlineMgrEvents();
            this.AttachToCompileServiceEvent();
            this.AttachToObjectMgrEvent();
        }

        /// <summary>
        /// Parameterized constructor to be used by the _3S.ElreVia.Core.Objects.EditorManager for creating an object editor view
        /// </summary>
        internal IecSymbolPublishingEditor(IecSymbolPublishingEditorView owningIecSymbolPublishingEditorView): this()
        {
            _owningIecSymbolPublishingEditorView = owningIecSymbolPublishingEditorView;
            _navigator = new UI.Presenter.Navigation.SymbolPublishingNavigator(owningIecSymbolPublishingEditorView, this);
            // Only this constructor creates the undo manager and the undo/redo performer; the
            // navigation-listener constructor leaves both null.
            _undoMgr = APEnvironment.CreateUndoMgr();
            _lstNavigationHandlers = new List<IViewListenerSupportsNavigation>();
            _iecSymbolPublishingUndoRedoPerformer = new IecSymbolPublishingUndoRedoPerformer(this, this.OnActionUndoneOrRedone);
        }


        /// <summary>
        /// This parameterized constructor is used for testing purposes to access the navigator of this editor
        /// </summary>
        internal IecSymbolPublishingEditor(UI.Presenter.Navigation.INavigationModelListener navigationModelListener): this()
        {
            _navigator = new UI.Presenter.Navigation.SymbolPublishingNavigator(navigationModelListener, this);
            _lstNavigationHandlers = new List<IViewListenerSupportsNavigation>();
        }


        #endregion


        #region Internals

        internal void RegisterNavigationHandler(IViewListenerSupportsNavigation navigationHandler)
        {
            // Handlers are not checked for duplicates; one registered twice is asked twice unless
            // it accepts the first time.
            _lstNavigationHandlers.Add(navigationHandler);
        }

        internal INavigationViewListener Navigator
        {
            get {return _navigator;}
        }

        internal IUndoManager UndoManager
        {
            get { return _undoMgr; }   
        }

        internal IAPEnvironmentFacade APEnvironmentFacade
        {
            get;set;
        }
        
        internal SymbolPublishingPresenter SymbolPublishingPresenter
        {
            get;set;
        }
                
        internal DataTypePresenter DataTypePresenter
        {
            get;set;
        }

        internal AlarmGroup.AlarmGroupPresenter AlarmGroupPresenter
        {
            get;set;
        }

        internal ResultPresenter ResultPresenter
        {
            get;set;
        }
        #endregion

        #region Events
        /// <summary>
        /// For update the view by a program refactoring
        /// </summary>
        private void OnRefactoringCommitted(object sender, RefactoringCommittedEventArgs e)
        {
            // Recollection refreshes the browser and set views first, then the configuration is
            // checked against the object.
            this.CollectIecPrecompileSymbols();
            this.CheckConfiguration();
        }

        /// <summary>
        /// For Setting the view readonly in online mode
        /// </summary>
        private void OnlineMgr_AfterApplicationLogin(object sender, OnlineEventArgs e)
        {
            // Only the login of this editor's own application disables the view; logins of other
            // applications are ignored.
            if (_applObjectGuid.Equals(e.GuidObject))
                if (_owningIecSymbolPublishingEditorView != null)
                    _owningIecSymbolPublishingEditorView.Enabled = false;
        }
        
        /// <summary>
        /// For Setting the view active in offline mode
        /// </summary>
        private void OnlineMgr_AfterApplicationLogout(object sender, OnlineEventArgs e)
        {
            // Counterpart of the login handler: only a logout of this editor's application enables
            // the view again.
            if (_applObjectGuid.Equals(e.GuidObject))
                if (_owningIecSymbolPublishingEditorView != null)
                    _owningIecSymbolPublishingEditorView.Enabled = true;
        }


        
        private void CompileService_AfterGenerateCode(object sender, CompileEventArgs e)
        {
            // Published variables are recomputed only after code generation for this editor's
            // application.
            if (_applObjectGuid.Equals(e.ApplicationGuid))
            {
                this.ResultPresenter?.DetermineAllPublishedVariables();
            }
        }
        #endregion

        #region Attach/Detach the events

        private void AttachToLmCompletedEvent()
        {
            APEnvironment.LMServiceProvider.LanguageModelProviderService.AfterLazyLibraryLoad += this.OnAfterLazyLibraryLoad;
        }

        private void DetachFromLmCompletedEvent()
        {
            APEnvironment.LMServiceProvider.LanguageModelProviderService.AfterLazyLibraryLoad -= this.OnAfterLazyLibraryLoad;
        }

        private void AttachToOnlineMgrEvents()
        {
            APEnvironment.OnlineMgr.AfterApplicationLogin += this.OnlineMgr_AfterApplicationLogin;
            APEnvironment.OnlineMgr.AfterApplicationLogout += this.OnlineMgr_AfterApplicationLogout;
        }

        private void DetachFromOnlineMgrEvents()
        {
            APEnvironment.OnlineMgr.AfterApplicationLogin -= this.OnlineMgr_AfterApplicationLogin;
            APEnvironment.OnlineMgr.AfterApplicationLogout -= this.OnlineMgr_AfterApplicationLogout;
        }


        private void AttachToRefactoringEvent()
        {
            // The refactoring service can be absent, so attach and detach both check it; without
            // it, refactorings do not trigger recollection.
            if(APEnvironment.RefactoringServiceOrNull != null)
                 APEnvironment.RefactoringServiceOrNull.RefactoringCommitted += this.OnRefactoringCommitted;
        }

        private void DetachFromRefactoringEvent()
        {
            if (APEnvironment.RefactoringServiceOrNull != null)
                APEnvironment.RefactoringServiceOrNull.RefactoringCommitted -= this.OnRefactoringCommitted;
        }

        private void AttachToCompileServiceEvent()
        {
            APEnvironment.LMServiceProvider.CompileService.AfterGenerateCode += this.CompileService_AfterGenerateCode;
        }
        private void DetachFromCompileServiceEvent()
        {
            APEnvironment.LMServiceProvider.CompileService.AfterGenerateCode -= this.CompileService_AfterGenerateCode;
        }
        private void AttachToObjectMgrEvent()
        {
            APEnvironment.ObjectMgr.ObjectModified += this.ObjectModifiedEventHandler;
        }

        private void DetachFromObjectMgrEvent()
        {
            APEnvironment.ObjectMgr.ObjectModified -= this.ObjectModifiedEventHandler;
        }

        #endregion

        #region LanguageModel Completion
        private void OnAfterLazyLibraryLoad(object sender, EventArgs e)
        {
            // Detaching first makes this handler run for the first lazy library load only; later
            // loads do not recollect symbols through it.
            this.DetachFromLmCompletedEvent();
            this.CollectIecPrecompileSymbols();        
        }
        #endregion

        #region Members for Iec Symbol Publishing Editor

        /// <summary>
        /// ( only readable ) Iec Symbol Configuration
        /// </summary>
        internal IecSymbolSet IecSymbolSetToRead
        {
            get
            {
                return this.APEnvironmentFacade.IecSymbolSetToRead;
            }
        }


        /// <summary>
        /// ( only readable ) Data Type Configuration
        /// </summary>
        internal IecDataTypeSet IecDataTypeSetToRead
        {
            get
            {
                return this.APEnvironmentFacade.IecDataTypeSetToRead;
            }
        }


        /// <summary>
        /// ( only readable ) Alarm Group Entry Set
        /// </summary>
        internal AlarmGroupEntrySet AlarmGroupEntrySetToRead
        {
            get { return this.APEnvironmentFacade.AlarmGroupEntrySetToRead; }
        }
        #endregion


        internal void CollectIecPrecompileSymbols()
        {
            Guid guid = this.APEnvironmentFacade.GetApplicationGuid();
            // Nothing is collected while the editor is not bound to an application.
            if (Guid.Empty != guid)
            {
                IEnumerable<PrecompileInfoItem> lstVariables = IecSymbolCollectorService.InstanceCollector.CollectIecSymbols(guid);
                // Guid.Empty asks the collector for symbols outside any application, which are
                // passed on as the global list.
                IEnumerable<PrecompileInfoItem> lstGlobalVariables = IecSymbolCollectorService.InstanceCollector.CollectIecSymbols(Guid.Empty);
                List<KeyValuePair<string, List<PrecompileInfoItem>>> lstLibrariesVariables = IecSymbolCollectorService.InstanceCollector.CollectIecSymbolsFromLibraries(guid);
                this.SymbolPublishingPresenter?.RefreshPrecompileSetView(lstVariables, lstGlobalVariables, lstLibrariesVariables, guid);

                // Types are added to availableDataTypeSet from three sources in turn: the
                // application, the Guid.Empty scope and each library's list.
                IEnumerable<PrecompileInfoItem> lstTypes = IecSymbolCollectorService.TypeCollector.CollectIecSymbols(guid);
                this.availableDataTypeSet.AddItems(lstTypes.Cast<PrecompileInfoSignature>());

                IEnumerable<PrecompileInfoItem> lstGlobalTypes = IecSymbolCollectorService.TypeCollector.CollectIecSymbols(Guid.Empty);
                this.availableDataTypeSet.AddItems(lstGlobalTypes.Cast<PrecompileInfoSignature>());

                List<KeyValuePair<string, List<PrecompileInfoItem>>> lstLibs = IecSymbolCollectorService.TypeCollector.CollectIecSymbolsFromLibraries(guid);
                foreach (var aPair in lstLibs)
                {
                    this.availableDataTypeSet.AddItems(aPair.Value.Cast<PrecompileInfoSignature>());
                }
                // Views refresh only after availableDataTypeSet holds all types, and published
                // variables are determined last, once every set view is current.
                this.DataTypePresenter?.RefreshDataTypeBrowserView(lstTypes, lstGlobalTypes, lstLibs, guid);
                this.SymbolPublishingPresenter?.RefreshIecSymbolSetView();
                this.DataTypePresenter?.RefreshDataTypeSetView();
                this.AlarmGroupPresenter?.RefreshAlarmGroupBrowserView(guid);
                this.AlarmGroupPresenter?.RefreshAlarmGroupSetView();

                this.ResultPresenter?.DetermineAllPublishedVariables();
            }
        }


        #region IEditor Members
        
        /// <summary>
        /// Reload
        /// </summary>
        public void Reload()
        {
            // Stored settings are shown before the configuration check runs.
            IecSymbolPublishingObject symbolPublishingObject = this.GetObjectToRead().Object as IecSymbolPublishingObject;
            if (symbolPublishingObject != null)
            {
                ShowStoredValues(symbolPublishingObject);
            }
            this.CheckConfiguration();
        }

        private bool IsLoggedIn()
        {
            // Without an application guid the editor counts as offline.
            if (Guid.Empty == _applObjectGuid)
                return false;
            var app = APEnvironment.OnlineMgr.GetApplication(_applObjectGuid);
            return app != null && app.IsLoggedIn;
        }

        private bool IsLanguageModelOfProjectComplete()
        {
            // Complete means the primary project finished loading and no library waits in the
            // language model load queue; the remaining count returned by IsLoadProjectFinished is
            // not used.
            int projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

            int RemainingLibsToLoad;
            if (!APEnvironment.ObjectMgr.IsLoadProjectFinished(projectHandle, out RemainingLibsToLoad))
                return false;
            if (APEnvironment.LMServiceProvider.LanguageModelProviderService.PendingLibrariesInLoadQueue > 0)
                return false;
            return true;
        }

        internal void ModifySymbolSet(GenericSymbolSetModifyingAction action)
        {
            // Defaults to checking the configuration after the change; the overload taking false
            // skips the check, so a caller can run it once after several changes.
            this.ModifySymbolSet(true, action);
        }

        internal void ModifySymbolSet(bool bCheckConfigurationAfterModification, GenericSymbolSetModifyingAction action)
        {
            // The facade opens the object for modification and refreshes presenters; the object
            // stays open in MetaObject until Save.
            this.APEnvironmentFacade.ModifySymbolSet(action);

            if (bCheckConfigurationAfterModification)
            {
                this.CheckConfiguration();
            }
        }


        /// <summary>
        /// Modify IecDataTypeConfig object
        /// </summary>
        internal void ModifyDataTypeSet(GenericDataTypeSetModifyingAction action)
        {
            this.ModifyDataTypeSet(true, action);
        }

        internal void ModifyDataTypeSet(bool bCheckConfigurationAfterModification, GenericDataTypeSetModifyingAction action)
        {
            // Same pattern as ModifySymbolSet, applied to the data type set.
            this.APEnvironmentFacade.ModifyDataTypeSet(action);

            if (bCheckConfigurationAfterModification)
            {
                this.CheckConfiguration();
            }
        }


        internal void ModifyAlarmGroupSet(GenericAlarmGroupSetModifyingAction action)
        {
            this.ModifyAlarmGroupSet(true, action);
        }

        internal void ModifyAlarmGroupSet(bool bCheckConfigurationAfterModification, GenericAlarmGroupSetModifyingAction action)
        {
            // Same pattern as ModifySymbolSet, applied to the mapped alarm group set.
            this.APEnvironmentFacade.ModifyAlarmGroupSet(action);

            if (bCheckConfigurationAfterModification)
            {
                this.CheckConfiguration();
            }
        }


        /// <summary>
        /// Guid of containing object.
        /// </summary>
        public Guid ObjectGuid { get; private set; }


        /// <summary>
        /// ProjectHandle of containing object.
        /// </summary>
        public int ProjectHandle { get; private set; }


        /// <summary>
        /// Cache shared by GetObjectToRead, GetObjectToModify, Save and CheckConfiguration; it may
        /// hold either a read-only or a modifiable object.
        /// </summary>
        internal IMetaObject MetaObject { get; set; }


        /// <summary>
        /// Reads and modifies the content of the meta object that is being edited.
        /// The meta object will be locked. You must leave the write lock by calling IEditor.Save or DiscardMetaObject!
        /// Returns null if the object can't be opened in modify mode.
        /// </summary>
        public IMetaObject GetObjectToModify()
        {
            try
            {
                // A cached object already open for modification is reused, and a read-only one is
                // replaced. Example: after GetObjectToRead the cache has IsToModify false, so a
                // writeable copy is requested from the object manager and becomes the cache.
                if (MetaObject != null && MetaObject.IsToModify)
                    return MetaObject;

                MetaObject = APEnvironment.ObjectMgr.GetObjectToModify(this.ProjectHandle, this.ObjectGuid);
                return MetaObject;
            }
            catch
            {
                // Any exception yields null, and the cache keeps its previous value because the
                // assignment never runs.
                return null;
            }
        }


        /// <summary>
        /// Read-only
        /// </summary>
        public IMetaObject GetObjectToRead()
        {
            if (ObjectGuid != Guid.Empty)
            {
                // Returns whatever is cached, even a modifiable object, and loads a read-only one
                // only when the cache is empty.
                return MetaObject ?? (MetaObject = APEnvironment.ObjectMgr.GetObjectToRead(this.ProjectHandle, this.ObjectGuid));
            }
            return null;
        }
        

        /// <summary>
        /// Determines if the Object in ObjectManager is the same as this Editor object
        /// </summary>
        /// <param name="obj">The instance of other Editor</param>
        /// <returns>True if both Editors are equal</returns>
        public override bool Equals(object obj)
        {
            IecSymbolPublishingEditor sourceEditor = obj as IecSymbolPublishingEditor;
            if(sourceEditor!= null)
            {
                // Identity is the pair of object guid and project handle, the same pair used to
                // fetch the object from the object manager.
                if(this.ObjectGuid.Equals(sourceEditor.ObjectGuid))
                {
                    return this.ProjectHandle == sourceEditor.ProjectHandle;
                }
            }            
            return false;
        }

        /// <summary>
        /// Compute the HashCode for this instance
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Combines the same two fields Equals compares, so equal editors get equal hash codes.
            var hashCode = 1978222699;
            hashCode = hashCode * -1521134295 + ObjectGuid.GetHashCode();
            hashCode = hashCode * -1521134295 + ProjectHandle.GetHashCode();
            return hashCode;
        }


        /// <summary>
        /// Writes back the meta object, if it is opened for modification.
        /// </summary>
        /// <param name="bCommit">True if you want to save and commit at the same time. This is useful if you changed the object but you can't save back later. (e.g. in DynObject apply)</param>
        public void Save(bool bCommit)
        {
            // Only a modifiable object is written back; a read-only cache entry is left in place.
            if (this.MetaObject != null && APEnvironment.ObjectMgr.IsObjectToModify(this.MetaObject))
            {
                APEnvironment.ObjectMgr.SetObject(this.MetaObject, bCommit, this);
                // Clearing the cache makes the next read fetch the saved state from the object
                // manager.
                this.MetaObject = null;
            }
        }


        internal void PresentationLayerDestroyed()
        {
            // Mirrors the five attachments made in the default constructor; without this call the
            // services keep referencing the editor.
            this.DetachFromLmCompletedEvent();
            this.DetachFromRefactoringEvent();
            this.DetachFromOnlineMgrEvents();
            this.DetachFromCompileServiceEvent();
            this.DetachFromObjectMgrEvent();
        }

        #endregion


        internal void CheckConfiguration()
        {
            // Prefers the cached object, so unsaved modifications are what gets checked;
            // presenters that are still null are passed as such.
            IMetaObject symbolPublishingObject = this.MetaObject == null ? this.GetObjectToRead() : this.MetaObject;
            CheckConfigurationHelper.CheckConfiguration(new IViewListener[] {this.SymbolPublishingPresenter, this.DataTypePresenter, this.AlarmGroupPresenter }, symbolPublishingObject, _applObjectGuid);
        }


        internal void NavigateTo(NavigationItem navigationItem)
        {
            // The first handler that returns true ends the search; if none does, the navigation
            // has no effect.
            foreach(IViewListenerSupportsNavigation aNavigationHandler in _lstNavigationHandlers )
            {
                if(aNavigationHandler.NavigateTo(navigationItem))
                {
                    break;
                }
            }
            return;
        }

        internal void AddToNavigationHistory(NavigationItem navigationItem)
        {
            // History is recorded before the view moves; with no owning view only the history
            // changes.
            _navigator.AddToNavigationHistory(navigationItem);
            _owningIecSymbolPublishingEditorView?.NavigateTo(navigationItem.NavigationTarget);
        }

        private void ShowStoredValues(IecSymbolPublishingObject spo)
        {
            // Becomes true when the parent communication object's PlcOpenSymbolSet represents this
            // object; in that case two options are forced off below.
            bool bIsIelcOpenServer = false;
            // Opening the parent for modification and writing it back can change the project's
            // dirty flag, so the original value is kept here and restored in the finally block.
            bool bDirtyOrg = APEnvironment.Engine.Projects.PrimaryProject.Dirty;
            IProject3 userProject = APEnvironment.Engine.Projects.PrimaryProject as IProject3;
            IMetaObject metaCommObj = null;
            try
            {
                metaCommObj = APEnvironment.ObjectMgr.GetObjectToModify(spo.MetaObject.ProjectHandle, spo.MetaObject.ParentObjectGuid);
                if (metaCommObj != null)
                {
                    OpcUaCommunicationObject commObject = metaCommObj.Object as OpcUaCommunicationObject;
                    if (commObject != null)
                        bIsIelcOpenServer = commObject.Configuration.PlcOpenSymbolSet.Represents(spo.MetaObject);
                }
            }
            finally
            {
                if (metaCommObj != null)
                {
                    // Written back without commit to release the write lock taken on the parent.
                    APEnvironment.ObjectMgr.SetObject(metaCommObj, false, this);
                }

                if (userProject != null)
                {
                    userProject.SetDirty(bDirtyOrg);
                }
            }

            {
                _owningIecSymbolPublishingEditorView.SetEnabled(EEditorPosition.UseUsermanagmentForAccessRights, !bIsIelcOpenServer);
                // For such a parent the option is disabled, and a stored true is reset through an
                // undoable action; otherwise the stored value is just shown.
                if (bIsIelcOpenServer && spo.UseUsermanagmentForAccessRights)
                {
                    this.UseUserMgmtForAccessRightsChanged(false);
                }
                else
                {
                    _owningIecSymbolPublishingEditorView.ShowUseUserMgmtForAccessRights(spo.UseUsermanagmentForAccessRights);
                }

                if (bIsIelcOpenServer && spo.NodeIdAsString)
                {
                    this.NodeIdAsStringChanged(false);
                }
                else
                {
                    _owningIecSymbolPublishingEditorView.ShowNodeIdAsString(spo.NodeIdAsString);
                }
            }
        }

        internal void UseUserMgmtForAccessRightsChanged(bool bUseUserMgmtForAccessRights)
        {
            // Runs through the undo/redo performer so the change is recorded for undo.
            var action = new ChangeUseUserMgmtForAccessRightsAction(bUseUserMgmtForAccessRights, _iecSymbolPublishingUndoRedoPerformer);
            _iecSymbolPublishingUndoRedoPerformer.ExecuteUndoableAction(action);
        }

        internal void ChangeUseUserMgmtForAccessRights(bool bUseUserMgmtForAccessRights)
        {
            bool bSetSettingInView = bUseUserMgmtForAccessRights;
            // If the object cannot be opened for modification, the view shows the stored value
            // instead of the requested one; if it cannot even be read, the view is left unchanged.
            // Example: requesting true while modification fails and the stored value is false
            // shows false.
            IMetaObject symbolPublishingObjectMO = this.GetObjectToModify();
            if (symbolPublishingObjectMO == null)
            {
                IMetaObject symbolPublishingObjectMOtoView = this.GetObjectToRead();
                if (symbolPublishingObjectMOtoView == null)
                {
                    return;
                }
                bSetSettingInView = ((IecSymbolPublishingObject)symbolPublishingObjectMOtoView.Object).UseUsermanagmentForAccessRights;
            }
            else
            {
                ((IecSymbolPublishingObject)symbolPublishingObjectMO.Object).UseUsermanagmentForAccessRights = bUseUserMgmtForAccessRights;
            }
            _owningIecSymbolPublishingEditorView.ShowUseUserMgmtForAccessRights(bSetSettingInView);
        }


        internal void NodeIdAsStringChanged(bool nodeIdAsString)
        {
            // Runs through the undo/redo performer, like UseUserMgmtForAccessRightsChanged.
            var action = new ChangeNodeIdAsStringAction(nodeIdAsString, _iecSymbolPublishingUndoRedoPerformer);
            _iecSymbolPublishingUndoRedoPerformer.ExecuteUndoableAction(action);
        }


        internal void ChangeNodeIdAsString(bool nodeIdAsString)
        {
            bool bSetSettingInView = nodeIdAsString;
            // Same fallback as ChangeUseUserMgmtForAccessRights: when modification is not possible
            // the view shows the stored NodeIdAsString value.
            IMetaObject symbolPublishingObjectMO = this.GetObjectToModify();
            if (symbolPublishingObjectMO == null)
            {
                IMetaObject symbolPublishingObjectMOtoView = this.GetObjectToRead();
                if (symbolPublishingObjectMOtoView == null)
                {
                    return;
                }
                bSetSettingInView = ((IecSymbolPublishingObject)symbolPublishingObjectMOtoView.Object).NodeIdAsString;
            }
            else
            {
                ((IecSymbolPublishingObject)symbolPublishingObjectMO.Object).NodeIdAsString = nodeIdAsString;
            }
            _owningIecSymbolPublishingEditorView.ShowNodeIdAsString(bSetSettingInView);
        }

        private void OnActionUndoneOrRedone(AbstractAction abstractAction)
        {
            return;
        }
    }
}
