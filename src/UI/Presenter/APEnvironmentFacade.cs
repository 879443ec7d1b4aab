/*
 * Adapts the editor to the platform for presenters. It reads the symbol, data type and alarm group
 * sets from the editor's meta object. It runs modifications on the writeable object and refreshes
 * the matching presenters. It passes messages and duplication on to platform services. Reads go
 * through the editor's GetObjectToRead and return null when no publishing object is loaded, while
 * modifications go through GetObjectToModify, which leaves the object open in the editor's cache
 * until it is saved; each modifying method lets the caller's action decide, by its return value,
 * whether views get refreshed.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using System;



namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal class APEnvironmentFacade : IAPEnvironmentFacade
    {
        #region Attributes

        /// <summary>
        /// Editor whose cached meta object, data type cache and presenters every member of this
        /// class works through; it is set once in the constructor and not replaced.
        /// </summary>
        private readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;

        #endregion

        #region Constructors

        internal APEnvironmentFacade(IecSymbolPublishingEditor iecSymbolPublishingEditor): base()
        {
            _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
        }

        #endregion

        #region IAPEnvironmentFacade Members

        /// <summary> Application Guid
        /// Returns Guid.Empty if the editor is not assigned to an application.
        /// </summary>
        public Guid GetApplicationGuid()
        {
            // Both checks must pass, a readable object and its existence in the object manager,
            // before the owning application object is looked up and its guid returned. Example: an
            // editor not yet bound to an object has an empty ObjectGuid, so GetObjectToRead
            // returns null and Guid.Empty comes back.
            if (_iecSymbolPublishingEditor.GetObjectToRead() != null && APEnvironment.ObjectMgr.ExistsObject(_iecSymbolPublishingEditor.MetaObject.ProjectHandle, _iecSymbolPublishingEditor.MetaObject.ObjectGuid))
                return APEnvironment.ObjectMgrUtilities.FindOwningObject(_iecSymbolPublishingEditor.MetaObject.ProjectHandle, _iecSymbolPublishingEditor.MetaObject.ObjectGuid, typeof(_3S.ElreVia.ApplicationObject.IApplicationObject)).ObjectGuid;
            return Guid.Empty;

        }

        /// <summary>
        /// Iec Symbol Set
        /// </summary>
        public IecSymbolSet IecSymbolSetToRead
        {
            get
            {
                // The null-conditional and the as-cast together yield null both when no meta
                // object is loaded and when its content is not an IecSymbolPublishingObject.
                IecSymbolPublishingObject symbolPublishingObject = _iecSymbolPublishingEditor.GetObjectToRead()?.Object as IecSymbolPublishingObject;
                if (symbolPublishingObject != null)
                {
                    return symbolPublishingObject.IecSymbolSet;
                }
                return null;
            }
        }


        /// <summary>
        /// ( readable only ) DataTypeSet
        /// </summary>
        public IecDataTypeSet IecDataTypeSetToRead
        {
            get
            {
                // Same null rule as IecSymbolSetToRead: no loaded publishing object gives null.
                IecSymbolPublishingObject symbolPublishingObject = _iecSymbolPublishingEditor.GetObjectToRead()?.Object as IecSymbolPublishingObject;
                if (symbolPublishingObject != null)
                {
                    return symbolPublishingObject.IecDataTypeSet;
                }
                return null;
            }
        }


        /// <summary>
        /// ( readable only ) Alarm Group Entry Set
        /// </summary>
        public AlarmGroupEntrySet AlarmGroupEntrySetToRead
        {
            get
            {
                // Same null rule as IecSymbolSetToRead; the alarm groups come from the object's
                // MappedAlarmGroups.
                IecSymbolPublishingObject symbolPublishingObject = _iecSymbolPublishingEditor.GetObjectToRead()?.Object as IecSymbolPublishingObject;
                if (symbolPublishingObject != null)
                {
                    return symbolPublishingObject.MappedAlarmGroups;
                }
                return null;
            }
        }


        /// <summary>
        /// ( readable only ) AvailableDataTypeSet
        /// </summary>
        public AvailableDataTypeSet AvailableDataTypeSetToRead
        {
            get
            {
                // Returns the editor's own instance, the one CollectIecPrecompileSymbols fills, so
                // callers see types added after they took the reference.
                return _iecSymbolPublishingEditor.availableDataTypeSet;
            }
        }



        /// <summary>
        /// Modify IecSymbolSet
        /// </summary>
        public void ModifySymbolSet(GenericSymbolSetModifyingAction action)
        {
            IMetaObject symbolPublishingObjectMO = _iecSymbolPublishingEditor.GetObjectToModify();
            bool bPresenterRefreshNeeded = false;
            // The flag is set only after the action returns, so if the action throws, the finally
            // block skips the refresh and the exception propagates; a false return also leaves the
            // views as they are.
            try
            {
                IecSymbolSet iecSymbolSetToModify = ((IecSymbolPublishingObject)symbolPublishingObjectMO.Object).IecSymbolSet;
                bPresenterRefreshNeeded = action.Invoke(iecSymbolSetToModify);
            }
            finally
            {
                // The symbol set view is refreshed first, then published variables are recomputed
                // from the updated set.
                if (bPresenterRefreshNeeded)
                {
                    _iecSymbolPublishingEditor.SymbolPublishingPresenter?.RefreshIecSymbolSetView();

                    _iecSymbolPublishingEditor.ResultPresenter?.DetermineAllPublishedVariables();
                }
            }
        }


        /// <summary>
        /// Modify IecDataTypeSet
        /// </summary>
        public void ModifyDataTypeSet(GenericDataTypeSetModifyingAction action)
        {
            IMetaObject symbolPublishingObjectMO = _iecSymbolPublishingEditor.GetObjectToModify();
            bool bPresenterRefreshNeeded = false;
            try
            {
                IecDataTypeSet iecDataTypeSetToModify = ((IecSymbolPublishingObject)symbolPublishingObjectMO.Object).IecDataTypeSet;
                // Only the data type set view is refreshed here; published variables are not
                // recomputed, unlike in ModifySymbolSet.
                bPresenterRefreshNeeded = action.Invoke(iecDataTypeSetToModify);
            }
            finally
            {
                if (bPresenterRefreshNeeded)
                {
                    _iecSymbolPublishingEditor.DataTypePresenter.RefreshDataTypeSetView();
                }
            }
        }


        /// <summary>
        /// Modify AlarmGroupEntrySet
        /// </summary>
        public void ModifyAlarmGroupSet(GenericAlarmGroupSetModifyingAction action)
        {
            IMetaObject symbolPublishingObjectMO = _iecSymbolPublishingEditor.GetObjectToModify();
            bool bPresenterRefreshNeeded = false;
            try
            {
                AlarmGroupEntrySet mappedAlarmGroupSetToModify = ((IecSymbolPublishingObject)symbolPublishingObjectMO.Object).MappedAlarmGroups;
                // Same flow as ModifySymbolSet: the action works on the modifiable alarm group set
                // and its return value decides whether the alarm group set view refreshes.
                bPresenterRefreshNeeded = action.Invoke(mappedAlarmGroupSetToModify);
            }
            finally
            {
                if (bPresenterRefreshNeeded)
                {
                    _iecSymbolPublishingEditor?.AlarmGroupPresenter?.RefreshAlarmGroupSetView();
                }
            }
        }


        /// <summary>
        /// Show Error Message
        /// </summary>
        public void ShowErrorMessage(string stLocalizedErrorMessage, string stMessageKey)
        {
            // The message and its key go to the platform message service with an empty argument
            // array.
            APEnvironment.MessageService.Error(stLocalizedErrorMessage, stMessageKey, Array.Empty<object>());
        }


        /// <summary>
        /// Duplicate IecDataTypeSet
        /// </summary>
        public IecDataTypeSet DuplicateIecDataTypeSet(IecDataTypeSet iecDataTypeSet)
        {
            // Delegates to the duplicator service; the facade keeps no state for this call.
            return IecDataTypeSetDuplicatorService.DuplicateIecDataTypeSet(iecDataTypeSet);
        }


        #endregion
    }
}
