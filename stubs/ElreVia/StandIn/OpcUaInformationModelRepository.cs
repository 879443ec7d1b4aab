// Stand-in for the host's OPC UA information model repository: the NodeSet2 models installed in it, found by model URI and
// publication date. It comes with the OPC UA core model installed (the part of it the plug-in's PubSub export refers to),
// unless the host is started with the switch --no-opcua-core-model (an installation that lacks it).
using System;
using System.IO;
using ELREVIA.OpcUaInformationModelRepository;
using Opc.Ua;
using Opc.Ua.Export;

namespace _3S.ElreVia.StandIn
{
    internal class OpcUaInformationModelRepository : IOpcUaInformationModelRepository
    {
        public const string NoCoreModelSwitch = "no-opcua-core-model";

        // The one model installed: the core model, or none.
        private readonly InstalledInformationModel _coreModel = Host.Current.Switches.Contains(NoCoreModelSwitch) ? null
            : new InstalledInformationModel(Namespaces.OpcUa, OpcUaCoreModel.PublicationDate, OpcUaCoreModel.Create());

        // The model with the same URI, published on the date asked for or later.
        public IOpcUaInformationModel FindInformationModel(IOpcUaInformationModelIdentification identification, out IRepositorySource source)
        {
            InstalledInformationModel model = _coreModel != null && _coreModel.ModelUri == identification.ModelUri && _coreModel.PublicationDate >= identification.PublicationDate ? _coreModel : null;
            source = model;
            return model;
        }

        public Stream GetInformationModelContent(IRepositorySource source, IOpcUaInformationModelIdentification identification)
        {
            return new MemoryStream(((InstalledInformationModel)source).Content, false);
        }

        private class InstalledInformationModel : IOpcUaInformationModel, IOpcUaInformationModelIdentification, IRepositorySource
        {
            public InstalledInformationModel(string stModelUri, DateTime publicationDate, byte[] content)
            {
                ModelUri = stModelUri;
                PublicationDate = publicationDate;
                Content = content;
            }

            public byte[] Content { get; }

            public IOpcUaInformationModelIdentification Identification => this;

            public string ModelUri { get; }

            public string Publisher => Uri.TryCreate(ModelUri, UriKind.Absolute, out Uri uri) ? uri.Host : string.Empty;

            public DateTime PublicationDate { get; }

            public string DisplayName => ModelUri;

            public string Alias { get; set; } = string.Empty;
        }
    }

    // The OPC UA 1.04 core model (published 2018-11-15) as far as the stand-in knows it: the objects that PubSub
    // configurations are placed below.
    internal static class OpcUaCoreModel
    {
        public static readonly DateTime PublicationDate = new DateTime(2018, 11, 15, 0, 0, 0, DateTimeKind.Utc);

        public static byte[] Create()
        {
            var objects = new BaseObjectState(null) { NodeId = ObjectIds.ObjectsFolder, BrowseName = "Objects", TypeDefinitionId = ObjectTypeIds.FolderType };
            var server = new BaseObjectState(null) { NodeId = ObjectIds.Server, BrowseName = "Server", TypeDefinitionId = ObjectTypeIds.ServerType, ReferenceTypeId = ReferenceTypeIds.Organizes };
            var publishSubscribe = new BaseObjectState(null) { NodeId = ObjectIds.PublishSubscribe, BrowseName = "PublishSubscribe", TypeDefinitionId = ObjectTypeIds.PublishSubscribeType };
            var publishedDataSets = new BaseObjectState(null) { NodeId = ObjectIds.PublishSubscribe_PublishedDataSets, BrowseName = "PublishedDataSets", TypeDefinitionId = ObjectTypeIds.DataSetFolderType };
            objects.AddChild(server);
            server.AddChild(publishSubscribe);
            publishSubscribe.AddChild(publishedDataSets);

            var nodeSet = new UANodeSet
            {
                Models = new[] { new ModelTableEntry { ModelUri = Namespaces.OpcUa, Version = "1.04", PublicationDate = PublicationDate, PublicationDateSpecified = true } },
            };
            nodeSet.Export(new SystemContext { NamespaceUris = new NamespaceTable() }, objects, false);
            using (var stream = new MemoryStream())
            {
                nodeSet.Write(stream);
                return stream.ToArray();
            }
        }
    }
}
