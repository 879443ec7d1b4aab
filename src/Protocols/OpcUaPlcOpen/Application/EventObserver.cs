/*
 * Hooks into the compile service and the object manager once all system instances exist. During
 * late language model creation, it takes the communication manager under the compiled application.
 * For each OPC UA communication object beneath that manager that is not excluded from build, it
 * checks alignment and passes the object to the late provisioning service along with a lazy model
 * factory. Object add, rename and remove events are forwarded to the registered tree structure
 * listeners; for removals, the object and parent GUIDs are kept in a dictionary between the
 * removing and removed events. In symbol set compatibility mode, adding a symbol configuration
 * object also clears the configured PLCopen symbol set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.SymbolConfigObject;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using IObject = _3S.ElreVia.Core.Objects.IObject;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Application
{
    [SystemInterface("ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Application.EventObserver")]
    [TypeGuid("{7802B6f9-381d-4178-9433-61BC5ab5b415}")]
    public class EventObserver : ISystemInstanceRequiresInitialization
    {
        /// <summary>
        /// The handlers below get no events until this has run.
        /// </summary>
        public void OnAllSystemInstancesAvailable()
        {
            APEnvironment.LMServiceProvider.CompileService.AddLateLanguageModel += CompileService_OnAddLateLanguageModel;
            APEnvironment.ObjectMgr.ObjectAdded += OnObjectAdded;
            APEnvironment.ObjectMgr.ObjectRenamed += OnObjectRenamed;
            APEnvironment.ObjectMgr.ObjectRemoving += OnObjectRemoving;
            APEnvironment.ObjectMgr.ObjectRemoved += OnObjectRemoved;
        }

        internal void RegisterObjectTreeStructureChangeListener(IObjectTreeStructureChangeListener listener)
        {
            _listeners.Add(listener);
        }

        internal void UnregisterObjectTreeStructureChangeListener(IObjectTreeStructureChangeListener listener)
        {
            _listeners.Remove(listener);
        }

        private void CompileService_OnAddLateLanguageModel(object sender, AddLanguageModelEventArgs e)
        {
            // Nothing is provided when no application is given or no primary project is open.
            if (e.ApplicationGuid == Guid.Empty
                || APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return;
            }

            var iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

            // Only the first communication manager under the application is used; without one, the
            // handler returns.
            var comManager = APEnvironment.ObjectMgrUtilities
                .GetAllObjects(iProjectHandle, typeof (CommunicationManager.ICommunicationManagerObject), e.ApplicationGuid)
                .FirstOrDefault();

            if (comManager == null)
            {
                return;
            }

            var allObjects = APEnvironment.ObjectMgrUtilities
                .GetAllObjects(iProjectHandle, typeof(OpcUaCommunicationObject), comManager.MetaObject.ObjectGuid)
                .Cast<OpcUaCommunicationObject>();

            // The device that owns the application; its GUID goes into every language model the
            // factory creates.
            var deviceMos = APEnvironment.ObjectMgrUtilities.FindOwningObject(iProjectHandle, e.ApplicationGuid, typeof(IDeviceObject));

            // This cast requires the extended argument type; any other type throws
            // InvalidCastException.
            var addLanguageModelEventArgs = (AddLanguageModelEventArgs3)e;

            foreach (var symbolObj in allObjects)
            {
                if (APEnvironment.LMServiceProvider.LanguageModelProviderService.IsExcludedFromBuild(symbolObj.MetaObject.ProjectHandle, symbolObj.MetaObject.ObjectGuid))
                {
                    continue;
                }

                // Model creation is deferred to the provisioning service; the lambda captures the
                // current symbolObj, so each factory builds the model for its own object.
                Func<ILanguageModel> lmProvider = () => addLanguageModelEventArgs.LanguageModelBuilder.CreateLanguageModel(e.ApplicationGuid, deviceMos.ObjectGuid, symbolObj.MetaObject.ObjectGuid, string.Empty);

                // Alignment is checked for each object right before its late model is provided.
                AlignmentCheckerService.Instance.CheckAlignment(symbolObj, symbolObj.MetaObject.ProjectHandle, e.ApplicationGuid);

                LateLanguageModelProvisionService.Instance.ProvideLateLanguageModel(symbolObj, (ILanguageModelBuilder3)addLanguageModelEventArgs.LanguageModelBuilder, addLanguageModelEventArgs.StructuredLanguageModelList, lmProvider);
            }
        }

        /// <summary>
        /// Only symbol configuration objects are handled. Their parent is searched for a
        /// communication manager, and the first OPC UA communication object under the first manager
        /// has its PLCopen symbol set cleared. Each empty lookup ends the method quietly.
        /// </summary>
        private void ResetPlcOpenSymbolSetIfSymbolConfigObjectWasAdded(IMetaObjectStub mos)
        {
            if (!typeof(ISymbolConfigObject).IsAssignableFrom(mos.ObjectType))
            {
                return;
            }

            var lProtocolGuids = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(mos.ProjectHandle, typeof(CommunicationManager.ICommunicationManagerObject), mos.ParentObjectGuid);

            if (!lProtocolGuids.Any())
            {
                return;
            }

            var lSymbolGuids = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(lProtocolGuids[0].ProjectHandle, typeof(OpcUaCommunicationObject), lProtocolGuids[0].ObjectGuid);

            if (!lSymbolGuids.Any())
            {
                return;
            }

            var metaObject = APEnvironment.ObjectMgr.GetObjectToRead(lSymbolGuids[0].ProjectHandle, lSymbolGuids[0].ObjectGuid);

            if (metaObject == null)
            {
                return;
            }

            var communicationObject = (OpcUaCommunicationObject)metaObject.Object;

            // Reading first avoids taking the object for modification when the symbol set is
            // already empty.
            if (NameGuidObject.Empty != communicationObject.Configuration.PlcOpenSymbolSet)
            {
                // bWrite tells SetObject whether a change was made; the finally releases the
                // object even if the assignment throws, and writes only when the reset completed.
                bool bWrite = false;
                try
                {
                    metaObject = APEnvironment.ObjectMgr.GetObjectToModify(lSymbolGuids[0].ProjectHandle, lSymbolGuids[0].ObjectGuid);
                    if (metaObject != null)
                    {
                        communicationObject = (OpcUaCommunicationObject)metaObject.Object;

                        communicationObject.Configuration.PlcOpenSymbolSet = NameGuidObject.Empty;

                        bWrite = true;
                    }

                }
                finally
                {
                    if (metaObject != null)
                    {
                        APEnvironment.ObjectMgr.SetObject(metaObject, bWrite, null);
                    }
                }
            }
        }

        private void OnObjectAdded(object sender, ObjectEventArgs e)
        {
            // The stub is fetched once and shared by the compatibility reset and every listener.
            var mos = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

            if (SupportedFeatures.Instance.SymbolSetCompatibilityMode)
            {
                ResetPlcOpenSymbolSetIfSymbolConfigObjectWasAdded(mos);
            }

            NotifyRegisteredObjectTreeStructureChangeListener(generic =>
            {
                generic.ObjectAdded(mos);
            });
        }

        private void OnObjectRenamed(object sender, _3S.ElreVia.Core.Objects.ObjectRenamedEventArgs e)
        {
            IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

            NotifyRegisteredObjectTreeStructureChangeListener(generic =>
            {
                generic.ObjectRenamed(mos, e.OldName);
            });
        }

        private void OnObjectRemoving(object sender, _3S.ElreVia.Core.Objects.ObjectCancelEventArgs e)
        {
            var mos = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

            if (mos != null)
            {
                // Records the object and its parent while it can still be looked up, so that
                // OnObjectRemoved can report both; the indexer overwrites an earlier entry for the
                // same GUID.
                _htObjectsToRemove[mos.ObjectGuid] = new ObjectToRemove(e.ProjectHandle, mos.ObjectGuid, mos.ParentObjectGuid);
            }
        }

        private void OnObjectRemoved(object sender, _3S.ElreVia.Core.Objects.ObjectRemovedEventArgs e)
        {
            ObjectToRemove objectToRemove;
            var guid = e.MetaObject.ObjectGuid;

            // Only removals already seen by OnObjectRemoving are reported, and each entry is
            // dropped afterwards, so the dictionary holds only pending removals.
            if (_htObjectsToRemove.TryGetValue(e.MetaObject.ObjectGuid, out objectToRemove))
            {
                NotifyRegisteredObjectTreeStructureChangeListener(generic =>
                {
                    generic.ObjectRemoved(objectToRemove.ObjectGuid, objectToRemove.ParentGuid);
                });

                _htObjectsToRemove.Remove(guid);
            }
        }

        /// <summary>
        /// Runs the action once for each registered listener, in registration order.
        /// </summary>
        private void NotifyRegisteredObjectTreeStructureChangeListener(GenericObjectTreeStructureChangeListenerNotificationAction action)
        {
            if (!_listeners.Any())
            {
                return;
            }

            foreach (var listener in _listeners)
            {
                action(listener);
            }
        }

        internal delegate void GenericObjectTreeStructureChangeListenerNotificationAction(IObjectTreeStructureChangeListener listener);

        /// <summary>
        /// List.Add does not check for duplicates, so a listener registered twice is notified
        /// twice, and Remove drops only its first occurrence.
        /// </summary>
        private readonly List<IObjectTreeStructureChangeListener> _listeners = new List<IObjectTreeStructureChangeListener>();

        /// <summary>
        /// Keyed by object GUID; it bridges the removing and removed events for one object.
        /// </summary>
        readonly Dictionary<Guid, ObjectToRemove> _htObjectsToRemove = new Dictionary<Guid, ObjectToRemove>();

        /// <summary>
        /// Values captured at removing time, read back when the removal completes.
        /// </summary>
        class ObjectToRemove
        {
            internal ObjectToRemove(int iProjectHandle, Guid objectGuid, Guid parentGuid)
            {
                ProjectHandle = iProjectHandle;
                ObjectGuid = objectGuid;
                ParentGuid = parentGuid;
            }

            internal int ProjectHandle { get; private set; }
            internal Guid ObjectGuid { get; private set; }
            internal Guid ParentGuid { get; private set; }
        }
    }
}
