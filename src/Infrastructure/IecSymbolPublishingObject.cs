namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using _3S.ElreVia;
    using _3S.ElreVia.Core;
    using _3S.ElreVia.Core.Components;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.LanguageModel;
    using _3S.ElreVia.Core.Objects;
    using _3S.ElreVia.ObjectManagerUtilities;
    using _3S.ElreVia.DeviceObject;
    using _3S.ElreVia.ApplicationObject;
    using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
    using ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision;
    using ELREVIA.IecSymbolPublishing.Domain.SymbolCounting;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
    using ELREVIA.CommunicationManager;

    /// <summary>
    /// Data class for storing IEC symbol publishing object related data.
    /// </summary>
    [TypeGuid("{3CDA6EFC-DB0E-4AB2-9926-6EF9CBCEEA87}")]
    [StorageVersion("4.1.0.0")]
    public class IecSymbolPublishingObject : GenericObject2, ILanguageModelProvider, IStructuredLanguageModelProvider,
                                             ILanguageModelProviderWithDependencies,
                                             IOpcUaTagLicensedSoftwareMetricsProvider2,
                                             IProvidesOpcUaNamespaceURI
    {
        public Guid LmControlGuid { get; } = Guid.Empty;

        /// <summary>
        /// A new object starts with empty symbol, data type and alarm group sets, so the getters
        /// used below never see null on a fresh instance.
        /// </summary>
        public IecSymbolPublishingObject()
        {
            Init();
        }

        /// <summary>
        /// Serialized under the key "SymbolSet" and deep-copied on duplication, so a duplicated
        /// object never shares its symbol set with the original.
        /// </summary>
        [DefaultSerialization("SymbolSet")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        internal IecSymbolSet IecSymbolSet { get; set; }


        [DefaultSerialization("TypeSet")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        internal IecDataTypeSet IecDataTypeSet { get; set; }

        [DefaultSerialization("UseUsermanagmentForAccessRights")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.2.0.0")]
        [StorageDefaultValue(false)]
        internal bool UseUsermanagmentForAccessRights { get; set; }

        [DefaultSerialization("NodeIdAsString")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.6.0.0")]
        [StorageDefaultValue(false)]
        internal bool NodeIdAsString { get; set; }

        [DefaultSerialization("AlarmGroupSet")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        [StorageVersion("4.6.0.0")]
        [StorageDefaultValue(null)]
        internal AlarmGroupEntrySet MappedAlarmGroups { get; set; }

        /// <summary>
        /// Only fills properties that are still null, so calling it again never replaces sets that
        /// already hold data.
        /// </summary>
        private void Init()
        {
            if (IecSymbolSet == null) 
            {
                IecSymbolSet = new IecSymbolSet();
            }
            if (IecDataTypeSet == null) 
            {
                IecDataTypeSet = new IecDataTypeSet();
            }
            if (MappedAlarmGroups == null)
            {
                MappedAlarmGroups = new AlarmGroupEntrySet();
            }
        }
        #region IObject Members

        /// <summary>
        /// Gets the embedded objects of this object
        /// </summary>
        public IEmbeddedObject[] EmbeddedObjects => Array.Empty<IEmbeddedObject>();

        /// <summary>
        /// Gets the object information for this object
        /// </summary>
        public IMetaObject MetaObject { set; get; }

        /// <summary>
        /// Gets the object namespace of this object
        /// </summary>
        public Guid Namespace => IecSymbolPublishingObjectFactory.NAMESPACE;

        /// <summary>
        /// Gets the UniqueIdGenerator of this object
        /// </summary>
        public IUniqueIdGenerator UniqueIdGenerator => null;

        /// <summary>
        /// Checks whether the given childobjecttype is accepted as child object from this object
        /// </summary>
        /// <param name="childObjectType">the childobject type</param>
        /// <returns>true if child type is valid, otherwise false</returns>
        public bool AcceptsChildObject(Type childObjectType)
        {
            return IecSymbolPublishingObjectRelationshipChecks.AcceptsChildObject(childObjectType);
        }

        /// <summary>
        /// Checks whether this object is a valid child of the given parent object
        /// </summary>
        /// <param name="parentObject">the parent object</param>
        /// <returns>true if accepted by parent, otherwise false</returns>
        public bool AcceptsParentObject(IObject parentObject)
        {
            return IecSymbolPublishingObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        /// <summary>
        /// Check the validity of the relation between this and the given parent object and all given child objects
        /// </summary>
        /// <param name="parentObject">the parent object</param>
        /// <param name="childObjects">all child objects</param>
        /// <returns></returns>
        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return IecSymbolPublishingObjectRelationshipChecks.Check(parentObject, childObjects);
        }

        /// <summary>
        /// Gets a substring of the content string at the given position
        /// </summary>
        /// <param name="nPosition">the position</param>
        /// <param name="nLength">the desired length </param>
        /// <param name="bWord">if true and nLength = 0 expand string to previous and next " ", otherwise expand to previous and next non-alpha-numeric chars</param>
        /// <returns>the text at the given position</returns>
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets a human readable description of the given position as a string.
        /// E.g. if line = 1 and column = 2 return string "Line 1, Column 2"
        /// </summary>
        /// <param name="nPosition">the position</param>
        /// <returns>the description</returns>
        public string GetPositionText(long nPosition)
        {
            // Decodes a packed message position into the configuration aspect and the id of the
            // element it points to.
            PositionCalculator.Instance.EvaluatePosition(nPosition,
                                                         out EConfigurationAspect configurationAspectId,
                                                         out int iId,
                                                         out var editorPosition,
                                                         out var subEditorPosition);
            string aspectText = string.Empty;
            string elementText = string.Empty;
            switch (configurationAspectId)
            {
                case EConfigurationAspect.SymbolSet:
                    aspectText = Strings.ConfigurationAspectSymbolSet;
                    // Symbol set items are matched by numeric id; when no item has that id,
                    // elementText stays empty and the method returns an empty string.
                    IecSymbolSetItem iecSymbolSetItem = IecSymbolSet.All().FirstOrDefault(item => iId == item.Id);
                    if (iecSymbolSetItem != null) 
                    {
                        elementText = iecSymbolSetItem.Name;
                    }
                    break;
                case EConfigurationAspect.DataTypeSet:
                    aspectText = Strings.ConfigurationAspectDataTypeSet;
                    UserDefDataTypeEntry usdt = IecDataTypeSet.FindEntryById(iId);
                    if (usdt != null)
                    {
                        elementText = usdt.SymbolType;
                    }
                    break;

                // Alarm group positions get no aspect text, so they always produce an empty
                // position text.
                case EConfigurationAspect.AlarmGroup:
                    break;
                default:
                    break;
            }

            // Text is produced only when both the aspect and the element are known; a partial
            // description is never returned.
            if (!string.IsNullOrEmpty(aspectText) && !string.IsNullOrEmpty(elementText))
            {
                return string.Format(Strings.TemplatePositionText, aspectText, elementText);
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks whether rename for this object is supported.
        /// </summary>
        public bool CanRename => true;

        /// <summary>
        /// Checks the given name is valid for this object.
        /// </summary>
        /// <param name="stName">the name</param>
        /// <returns>true if valid, otherwise false</returns>
        public bool CheckName(string stName)
        {
            return IsValidObjectName(stName, out _);
        }

        /// <summary>
        /// The method is called after the name of the object is changed.
        /// </summary>
        public void HandleRenamed() { }

        #endregion

        #region ILanguageModelProvider Members and helper methods

        /// <summary>
        /// Gets a string that contains declarations of global variables.
        /// </summary>
        /// <returns>a string with variable declarations</returns>
        public string GetLanguageModel()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets structured language model for this object
        /// </summary>
        /// <param name="lmbuilder">the language model builder</param>
        /// <returns>the created language model</returns>
        public ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder)
        {
            // Both the device and the application owning this object must exist; the language
            // model is keyed to their GUIDs.
            GetParentGuids(out Guid deviceGuid, out Guid applicationGuid);
            var lmToAdd = lmbuilder.CreateLanguageModel(applicationGuid, deviceGuid, MetaObject.ObjectGuid,
                                                        string.Empty);
            // The cast requires the builder passed in to also implement ILanguageModelBuilder3;
            // any other builder throws InvalidCastException here.
            LanguageModelProvisionService.Instance.ProvidePrecompileLanguageModel(this, lmToAdd, (ILanguageModelBuilder3)lmbuilder);

            return lmToAdd;
        }

        /// <summary>
        /// GUIDs of objects this object depends on.
        /// </summary>
        public Guid[] ObjectsToUpdate => new[] { MetaObject.ParentObjectGuid };

        /// <summary>
        /// Empty names and names containing a single quote or a dollar sign are rejected. For
        /// example, "Set$1" fails, while "Set_1" passes and sets the message to null.
        /// </summary>
        internal static bool IsValidObjectName(string stNameToCheck, out string stErrorMsg)
        {
            if (string.IsNullOrEmpty(stNameToCheck))
            {
                stErrorMsg = Strings.EmptyObjectName_Error;
                return false;
            }

            if (stNameToCheck.Contains("'") || stNameToCheck.Contains("$"))
            {
                stErrorMsg = string.Format(Strings.InvalidObjectName_Error, stNameToCheck);
                return false;
            }

            stErrorMsg = null;
            return true;
        }

        #endregion

        /// <summary>
        /// Reports 0 when the count is unavailable, for example when the object is excluded from
        /// the build, so licensing counts such a set as no tags.
        /// </summary>
        public ulong TagCount
        {
            get
            {
                ulong? optTagCount = GetMaybeUnavailableTagCount(MetaObject);
                return optTagCount ?? 0;
            }
        }

        public ulong? GetMaybeUnavailableTagCount(IMetaObject metaObject)
        {
            // Build exclusion is looked up for the given object, not for this instance's own
            // MetaObject.
            bool isExcludeFromBuild =
                APEnvironment.LMServiceProvider.LanguageModelProviderService
                             .IsExcludedFromBuild(metaObject.ProjectHandle,
                                                  metaObject.ObjectGuid);

            return GetMaybeUnavailableTagCount(metaObject, isExcludeFromBuild);
        }

        /// <summary>
        /// Returns null, not 0, for an excluded set, so callers can tell "not compiled" apart from
        /// "compiled with no tags".
        /// </summary>
        public ulong? GetMaybeUnavailableTagCount(IMetaObject metaObject, bool isExcludeFromBuild)
        {
            if (isExcludeFromBuild)
            {
                // if set isn't compiled, then it can't contribute to a tag count
                return null;
            }

            // The device output is not used below; only the application feeds the variable
            // collection.
            GetParents(metaObject, out var deviceObject, out var applicationObject);
            bool isPlcOpenCompatSet = IsPlcOpenCompatSet(metaObject);

            ulong result = 0;

            IecSymbolSetVariableCollectorService.PublishInformation? publishInformation =
                IecSymbolSetVariableCollectorService.DetermineAllPublishedVariables(IecSymbolSet,
                                                                                    IecDataTypeSet,
                                                                                    isPlcOpenCompatSet,
                                                                                    applicationObject,
                                                                                    metaObject);
            // When no publish information can be determined, symbols contribute nothing, but
            // published alarms are still added. For example, 12 symbols plus 3 alarms gives 15.
            if (publishInformation.HasValue)
            {
                result += (ulong) publishInformation.Value.NumberOfSymbols;
            }
            result += IecSymbolSetVariableCollectorService.CountPublishedAlarms(metaObject);

            return result;
        }

        /// <summary>
        /// Gets the 16x16 icon display represents the object
        /// </summary>
        public System.Drawing.Icon Icon => Icons.IecSymbolPublisher;

        /// <summary>
        /// Return true if this object is a relevant object for CmpRemoteServices.
        /// </summary>
        public bool IsRelevantObject => true;

        /// <summary>
        /// Return true if this object supports ObjectModified message.
        /// </summary>
        public bool SupportsObjectModified => true;

        internal void GetParentGuids(out Guid deviceGuid, out Guid applicationGuid)
        {
            // Throws NullReferenceException if either owning object is missing, because the stubs
            // are dereferenced without a check.
            GetParents(MetaObject, out IMetaObjectStub mosDevice, out IMetaObjectStub mosApp);
            deviceGuid = mosDevice.ObjectGuid;
            applicationGuid = mosApp.ObjectGuid;
        }

        internal static void GetParents(IMetaObject metaObject, out IMetaObjectStub mosDevice, out IMetaObjectStub mosApp)
        {
            // Owning objects are found by walking up from the given object, so this requires the
            // object to be placed below an application and a device.
            mosApp = APEnvironment.ObjectMgrUtilities.FindOwningObject(metaObject.ProjectHandle,
                                                                       metaObject.ObjectGuid,
                                                                       typeof(IApplicationObject));
            mosDevice = APEnvironment.ObjectMgrUtilities.FindOwningObject(metaObject.ProjectHandle,
                                                                          metaObject.ObjectGuid,
                                                                          typeof(IDeviceObject));
        }

        /// <summary>
        /// True only when the enclosing OPC UA communication object names this very object as its
        /// PLCopen symbol set.
        /// </summary>
        internal static bool IsPlcOpenCompatSet(IMetaObject metaObject)
        {
            IMetaObjectStub combinedAppPackageSymbolSet =
                APEnvironment.ObjectMgrUtilities.FindOwningObject(metaObject.ProjectHandle,
                                                                  metaObject.ObjectGuid,
                                                                  typeof(OpcUaCommunicationObject));

            // Assumes an enclosing OpcUaCommunicationObject exists; without one, the stub is null
            // and the property access throws.
            var opcServerInterface =
                (OpcUaCommunicationObject) APEnvironment.ObjectMgr
                                                        .GetObjectToRead(combinedAppPackageSymbolSet.ProjectHandle,
                                                                         combinedAppPackageSymbolSet.ObjectGuid)
                                                        .Object;

            return opcServerInterface.Configuration.PlcOpenSymbolSet.Guid == metaObject.ObjectGuid;
        }

        /// <summary>
        /// Validates the object. If the object is invalid the messages are returned in the output parameter.
        /// Note that also the language model be updated when validating the iec symbol publishing object
        /// to have fresh type information that will be available in the subsequent analyzing/validating/building steps.
        /// </summary>
        /// <param name="gdApp">The GUID of the application the object belongs to.</param>
        /// <param name="messages">Out parameter with the validation messages.</param>
        internal bool IsValid(Guid gdApp, out IEnumerable<IMessage> messages)
        {

            // The precompile set of the given application supplies the type information that the
            // symbol set is checked against.
            ILMPreCompileSet preCompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(gdApp);

            bool symbolSetIsValid = IecSymbolSet.IsValid(IecDataTypeSet,
                                                         preCompileSet,
                                                         out var symbolSetMessages);

            bool dataTypeSetIsValid = IecDataTypeSet.IsValid(out var dataTypeSetMessages);

            bool alarmGroupsIsValid =
                AlarmGroupEntrySetValidationService.IsValid(MappedAlarmGroups, out var alarmGroupMessages);

            // check if the entry set represents the standard groups from the OPC UA information model
            AlarmGroupEntrySetValidationService.IsOPCUAStandardAlarmGroupEntrySet(MappedAlarmGroups,
                                                                                  out var alarmGroupsOPCUAPart9EntrySetMessages);

            messages = symbolSetMessages.Concat(dataTypeSetMessages)
                                        .Concat(alarmGroupMessages)
                                        .Concat(alarmGroupsOPCUAPart9EntrySetMessages);

            // Without the UTF-8 compile option, a warning message is added when string types are
            // published; it does not change the return value.
            if (!Utilities.IsUTF8CompileOptionSet())
            {
                // string validation if feature UTF8 is not used
                IecSymbolSetValidatorService.Instance.ContainsStringType(IecSymbolSet,
                                                                         IecDataTypeSet,
                                                                         out IecSymbolPublishingMessage message);
                if (message != null)
                {
                    messages = messages.Append(message);
                }
            }

            // An invalid object name adds a fatal error and marks the object invalid through
            // symbolSetIsValid.
            if (MetaObject?.Name != null && !(IsValidObjectName(MetaObject.Name, out string messageText)))
            {
                var message = new IecSymbolPublishingMessage(EMessageId.None,
                                                             messageText,
                                                             0L,
                                                             Severity.FatalError);
                messages = messages.Concat(new IMessage[] { message });
                symbolSetIsValid = false;
            }

            if (messages != null)
            {
                // Each own message is completed with this object's metadata, so it can refer back
                // to this object. The LINQ chain is evaluated here.
                foreach (IMessage message in messages)
                {
                    if (message is IecSymbolPublishingMessage ispm)
                    {
                        ispm.CompleteMessage(MetaObject);
                    }
                }
            }

            // The validity result comes only from these three flags; the messages may also hold
            // entries that do not affect it.
            return symbolSetIsValid && dataTypeSetIsValid && alarmGroupsIsValid;
        }

        public string OpcUaNamespaceURI => BuildURNforNamespace();

        private string BuildURNforNamespace()
        {
            // Before MetaObject is assigned, the namespace URI is empty.
            if (MetaObject is { } metaObject)
            {
                return Utilities.BuildURNforNamespace(metaObject);
            }

            return string.Empty;
        }
    }
}
