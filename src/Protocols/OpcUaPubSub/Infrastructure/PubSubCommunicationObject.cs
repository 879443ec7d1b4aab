/*
 * Stores one set of PubSub settings as a persistent project object and provides the structured
 * language model built from it. The object manager serializes and deep-copies Settings through its
 * attributes. Parent and child rules are passed to PubSubCommunicationObjectRelationshipChecks.
 * GetStructuredLanguageModel resolves the owning device and application through GetParentGuids,
 * creates a model keyed by them and this object's guid, and lets LanguageModelProvisionService
 * fill it. Text search, position text, name checks and the plain-text language model are stubs
 * that return empty strings or true.
 */
using System;
using ELREVIA.CommunicationManager;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.ObjectManager;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure
{
    [TypeGuid("{A06BAC68-B9F9-4E16-B854-76E3DACFEF3A}")]
    [StorageVersion("4.1.0.0")]
    public class PubSubCommunicationObject : GenericObject2, ICommunicationProtocolObject, ILanguageModelProvider, IStructuredLanguageModelProvider
    {
        /// <summary>
        /// Leaves Settings null, which matches its declared StorageDefaultValue.
        /// </summary>
        public PubSubCommunicationObject() { }

        public PubSubCommunicationObject(PubSubSettings settings)
        {
            Settings = settings;
        }

        #region Serializable Fields

        /// <summary>
        /// Deep duplication means a copied object gets its own settings instance. The private
        /// setter keeps the reference fixed outside this class, while the presenter changes the
        /// members of that same instance in place.
        /// </summary>
        [DefaultSerialization(nameof(Settings))]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        internal PubSubSettings Settings { get; private set; }
        #endregion

        /// <summary>
        /// Built from the TimeStamp ticks of this object's metadata stub, which is looked up by
        /// project handle and object guid.
        /// </summary>
        internal DateTime Version => new DateTime((APEnvironment.ObjectMgr.GetMetaObjectStub(MetaObject.ProjectHandle, MetaObject.ObjectGuid) as IMetaObjectStub2).TimeStamp);

        #region IObject implementation
        
        public IEmbeddedObject[] EmbeddedObjects => Array.Empty<IEmbeddedObject>();

        public IMetaObject MetaObject { get; set; }

        public Guid Namespace => IecSymbolPublishingObjectFactory.NAMESPACE;

        public IUniqueIdGenerator UniqueIdGenerator => null;

        public bool AcceptsChildObject(System.Type childObjectType)
        {
            return PubSubCommunicationObjectRelationshipChecks.AcceptsChildObject(childObjectType);
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return PubSubCommunicationObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return PubSubCommunicationObjectRelationshipChecks.Check(parentObject, childObjects);
        }

        /// <summary>
        /// Content and position text are empty, so this object adds nothing to text searches.
        /// </summary>
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return string.Empty;
        }

        public string GetPositionText(long nPosition)
        {
            return string.Empty;
        }

        public bool CanRename => true;

        /// <summary>
        /// Every name is accepted, and HandleRenamed has nothing to update.
        /// </summary>
        public bool CheckName(string stName)
        {
            return true;
        }

        public void HandleRenamed()
        {
        }
        
        #endregion
        
        #region ILanguageModelProvider implementation
        
        /// <summary>
        /// First resolves the owning device and application guids, then creates a model keyed by
        /// application, device and this object. Finally it passes the model and the builder to the
        /// provision service, which fills the model before it is returned. The builder is cast
        /// straight to ILanguageModelBuilder3, so it must implement that interface or the cast
        /// throws.
        /// </summary>
        public ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder)
        {
            GetParentGuids(out var deviceGuid, out var applicationGuid);
            var lm = lmbuilder.CreateLanguageModel(applicationGuid, deviceGuid, MetaObject.ObjectGuid, string.Empty);
            LanguageModelProvisionService.Instance.ProvidePrecompileLanguageModel(
                this, lm, (ILanguageModelBuilder3)lmbuilder);

            return lm;
        }

        /// <summary>
        /// Only the structured form carries content; the plain-text model stays empty.
        /// </summary>
        public string GetLanguageModel()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both lookups walk up from this object to its nearest owner of the given type. The guids
        /// are read from the results directly, so the object must sit below both an application and
        /// a device.
        /// </summary>
        internal void GetParentGuids(out Guid deviceGuid, out Guid applicationGuid)
        {
            var application =
                APEnvironment.ObjectMgrUtilities.FindOwningObject(
                    MetaObject.ProjectHandle,
                    MetaObject.ObjectGuid,
                    typeof(_3S.ElreVia.ApplicationObject.IApplicationObject));

            var device = APEnvironment.ObjectMgrUtilities.FindOwningObject(
                MetaObject.ProjectHandle,
                MetaObject.ObjectGuid,
                typeof(_3S.ElreVia.DeviceObject.IDeviceObject));
            deviceGuid = device.ObjectGuid;
            applicationGuid = application.ObjectGuid;
        }
    
        #endregion
    }
}
