/*
 * Singleton entry point that writes a node set XML file for a pub/sub communication object. It
 * finishes loading the project, then finds the symbol publishing object, the owning application
 * and the object's timestamp. From these it builds the export settings, collects variable
 * descriptions, creates the information model and exports it. A LanguageModelErrorException
 * becomes a stored message and a false result. Other exceptions propagate to the caller.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;

using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Utilities;
using _3S.ElreVia.ApplicationObject;
using Opc.Ua;
using System;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain
{
    internal class PubSubService
    {
        internal static PubSubService Instance { get; } = new PubSubService();
        private const string c_namespaceUriBase = @"http://plc-vendor.example/UA/pubsub";
        private PubSubService() { }

        internal bool CreateNodeSetXML(PubSubCommunicationObject pubSubObject, string filePath)
        {
            int projectHandle = pubSubObject.MetaObject.ProjectHandle;
            // Runs before any object lookup in the project.
            APEnvironment.ObjectMgr.FinishLoadProject(projectHandle);
            IecSymbolPublishingObject symbolPublishingObject =
                LanguageModelProvisionService.Instance.GetSymbolPublishingObject(pubSubObject);
            // This check runs outside the try block, so a missing parent always throws rather than
            // producing a message.
            if (symbolPublishingObject is null) throw new ArgumentException("Parent object is null");
            IMetaObjectStub appObj = APEnvironment.ObjectMgrUtilities
                .FindOwningObject(projectHandle, pubSubObject.MetaObject.ObjectGuid, typeof(IApplicationObject));
            IMetaObjectStub2 doMetaObj = (IMetaObjectStub2)APEnvironment.ObjectMgr
                .GetMetaObjectStub(pubSubObject.MetaObject.ProjectHandle, pubSubObject.MetaObject.ObjectGuid);
            // The timestamp is passed to DateTime(long), so it is read as ticks. NodeSetSettings
            // then truncates it to the minute.
            NodeSetSettings nodeSetSettings = new(pubSubObject.Settings, new DateTime(doMetaObj.TimeStamp),
                symbolPublishingObject.MetaObject.Name,
                CreateNamespaceUriFor(symbolPublishingObject));
            try {
                var collector =
                    new VariableDescriptionCollector(symbolPublishingObject.IecSymbolSet, appObj.ObjectGuid);
                collector.CollectDescriptions();
                // The same list goes to both the creator and the exporter, so the nodes the
                // creator appends are the ones the exporter receives.
                LList<NodeState> nodesToExport = new();

                NodeSetExporter exp = new(
                    new InformationModelFromSymbolsCreator(collector.VariableDescriptions,
                        nodeSetSettings, nodesToExport), nodeSetSettings, nodesToExport);
                exp.ExportTo(filePath);
                return true;
            }
            catch (LanguageModelErrorException err) {
                LanguageModelErrorMessage msg =
                    new(err.Message, err.ProjectHandle, err.ObjectGuid, err.Position);
                APEnvironment.MessageStorage
                    .AddMessage(PubSubMessageCategory.Instance, msg);
                return false;
            }
        }

        /// <summary>
        /// The URI is the base, then the application profile name, the communication object name
        /// and the symbol publishing object name, escaped. For example, names "Profile", "Com 1"
        /// and "Syms" give "&lt;base&gt;/Profile/Com%201/Syms".
        /// </summary>
        private string CreateNamespaceUriFor(IecSymbolPublishingObject symbolPubObject)
        {
            int projHandle = symbolPubObject.MetaObject.ProjectHandle;
            symbolPubObject.GetParentGuids(out Guid appProfileGuid, out Guid comObjGuid);
            IMetaObjectStub appProfile = APEnvironment.ObjectMgr
                .GetMetaObjectStub(projHandle, appProfileGuid);
            IMetaObjectStub comObj = APEnvironment.ObjectMgr
                .GetMetaObjectStub(projHandle, comObjGuid);
            return Uri.EscapeUriString(
                $"{c_namespaceUriBase}/{appProfile.Name}/{comObj.Name}/{symbolPubObject.MetaObject.Name}");
        }
    }
}
