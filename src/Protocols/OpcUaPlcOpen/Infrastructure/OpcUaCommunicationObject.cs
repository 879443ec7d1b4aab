/*
 * Project object for the OPC UA protocol under a communication manager. It owns a configuration
 * and delegates parent and child rules to OpcUaCommunicationObjectRelationshipChecks. It exposes
 * no embedded objects, no content or position text, and cannot be renamed. Its language model
 * comes from GetStructuredLanguageModel. That method resolves the owning device and application,
 * creates a model for them under this object's GUID, and lets
 * OpcUaServerLanguageModelProvisionService fill it. The plain GetLanguageModel returns an empty
 * string.
 */
using System;
using ELREVIA.CommunicationManager;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using GenericObject2 = _3S.ElreVia.Core.Objects.GenericObject2;
using DefaultDuplicationAttribute = _3S.ElreVia.Core.Objects.DefaultDuplicationAttribute;
using DuplicationMethod = _3S.ElreVia.Core.Objects.DuplicationMethod;
using DefaultSerializationAttribute = _3S.ElreVia.Core.Objects.DefaultSerializationAttribute;
using TypeGuidAttribute = _3S.ElreVia.Core.Components.TypeGuidAttribute;
using StorageVersionAttribute = _3S.ElreVia.Core.Objects.StorageVersionAttribute;
using StorageDefaultValueAttribute = _3S.ElreVia.Core.Objects.StorageDefaultValueAttribute;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure
{
    [TypeGuidAttribute("{BB239915-1312-49E1-B304-FE9EFD758779}")]
    [StorageVersionAttribute("4.1.0.0")]
    public class OpcUaCommunicationObject : GenericObject2, ICommunicationProtocolObject, ILanguageModelProvider, IStructuredLanguageModelProvider
    {
        /// <summary>
        /// Deep duplication gives copies their own configuration rather than a shared one. The
        /// configuration is serialized under the key SymbolSet, with null as the storage default.
        /// </summary>
        [DefaultDuplicationAttribute(DuplicationMethod.Deep)]
        [DefaultSerializationAttribute("SymbolSet")]
        [StorageVersionAttribute("4.1.0.0")]
        [StorageDefaultValueAttribute(null)]
        internal OpcUaCommunicationConfiguration Configuration { get; set; }

        public OpcUaCommunicationObject()
        {
            // New objects start with a default configuration, so Configuration is non-null until
            // storage replaces it.
            Configuration = new OpcUaCommunicationConfiguration();
        }

        public IEmbeddedObject[] EmbeddedObjects
        {
            get { return Array.Empty<IEmbeddedObject>(); }
        }

        /// <summary>
        /// GetStructuredLanguageModel reads ProjectHandle and ObjectGuid from this, so it must be
        /// assigned before a model is requested.
        /// </summary>
        public IMetaObject MetaObject { get; set; }

        public Guid Namespace { get { return IecSymbolPublishingObjectFactory.NAMESPACE; } }

        /// <summary>
        /// This object supplies no unique id generator.
        /// </summary>
        public IUniqueIdGenerator UniqueIdGenerator { get { return null; } }

        public bool AcceptsChildObject(Type childObjectType)
        {
            return OpcUaCommunicationObjectRelationshipChecks.AcceptsChildObject(childObjectType);
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return OpcUaCommunicationObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return OpcUaCommunicationObjectRelationshipChecks.Check(parentObject, childObjects);
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return string.Empty;
        }

        public string GetPositionText(long nPosition)
        {
            return string.Empty;
        }

        public bool CanRename
        {
            get { return false; }
        }

        /// <summary>
        /// Every name is accepted, since CanRename already refuses renaming.
        /// </summary>
        public bool CheckName(string stName)
        {
            return true;
        }

        public void HandleRenamed()
        {
        }

        public ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder)
        {
            // The device and application GUIDs key the created model, which is tied to this
            // object's GUID.
            GetParentGuids(out Guid deviceGuid, out Guid applicationGuid);

            var lm = lmbuilder.CreateLanguageModel(applicationGuid, deviceGuid, MetaObject.ObjectGuid, string.Empty);

            // The builder is cast to ILanguageModelBuilder3, so a builder without that interface
            // throws InvalidCastException here.
            OpcUaServerLanguageModelProvisionService.Instance
                    .ProvidePrecompileLanguageModel(this, lm, (ILanguageModelBuilder3)lmbuilder);

            return lm;
        }

        public string GetLanguageModel()
        {
            return string.Empty;
        }

        /// <summary>
        /// Looks up the owning application and device objects from this object's meta object and
        /// returns their ObjectGuid values.
        /// </summary>
        private void GetParentGuids(out Guid deviceGuid, out Guid applicationGuid)
        {
            var applObj = APEnvironment.ObjectMgrUtilities
                .FindOwningObject(MetaObject.ProjectHandle, MetaObject.ObjectGuid, typeof(_3S.ElreVia.ApplicationObject.IApplicationObject));

            var devObj = APEnvironment.ObjectMgrUtilities
                .FindOwningObject(MetaObject.ProjectHandle, MetaObject.ObjectGuid, typeof(_3S.ElreVia.DeviceObject.IDeviceObject));

            deviceGuid = devObj.ObjectGuid;
            applicationGuid = applObj.ObjectGuid;
        }
    }
}
