/*
 * Builds an OPC UA NodeSet XML file that describes one PubSub publisher setup. The core UA nodeset
 * is first read from the model repository, and its PublishSubscribe and PublishedDataSets nodes
 * serve as parents. A connection, a writer group, a writer and a published data set are built
 * under these parents, and each new node is appended to the shared _nodes list. Only the nodes in
 * _nodes are written out; the core nodes are not. Every new node takes its id from
 * _settings.NextNodeId, so the order of the calls fixes which ids the nodes get.
 */
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport;
using ELREVIA.OpcUaInformationModelRepository;
using _3S.ElreVia.Utilities;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Export = Opc.Ua.Export;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport
{
    class NodeSetExporter
    {
        private readonly InformationModelFromSymbolsCreator _infoModelCreator;
        private readonly NodeSetSettings _settings;
        private readonly IList<NodeState> _nodes;

        private const string c_ConnectionName = "Connection1";
        private const string c_WriterGroupName = "WriterGroup1";
        private const string c_WriterName = "Writer1";
        private const string c_ConnectionProperties_IP = "IPAddress";
        private const string c_ConnectionProperties_Port = "Port";

        internal NodeSetExporter(InformationModelFromSymbolsCreator infoModelCreator, NodeSetSettings settings, IList<NodeState> nodesToExport)
        {
            _infoModelCreator = infoModelCreator;
            _settings = settings;
            _nodes = nodesToExport;
        }

        /// <summary>
        /// The core import must run first, because its context and nodes are needed as parents for
        /// the new nodes and later for writing. The writer id from ExportConnectionAndWriter is
        /// passed on so the data set can reference that writer.
        /// </summary>
        public void ExportTo(string filePath)
        {
            var sysContext = ImportUaBaseNodeSet(out NodeStateCollection nodeStatesUaBase);

            var nodeSet = new Export.UANodeSet();

            ExportNamespaceUris(nodeSet);
            ExportRequiredModels(nodeSet);
            var writerNodeId = ExportConnectionAndWriter(nodeStatesUaBase);
            // Each variable returned here is listed in the data set by its NodeId.
            var uaVariablesForDataSet = _infoModelCreator.CreateTypesAndVariables();
            ExportDataSet(uaVariablesForDataSet, nodeStatesUaBase, writerNodeId);

            // Node values may be set after a node is added to _nodes, since nothing is written
            // until this call.
            WriteNodeSetXMLToFile(filePath, nodeSet, sysContext);
        }

        /// <summary>
        /// Builds the chain PublishSubscribe, then Connection1, then WriterGroup1, then Writer1,
        /// and returns the writer's id for the DataSetToWriter reference.
        /// </summary>
        private NodeId ExportConnectionAndWriter(NodeStateCollection nodeStatesUaBase)
        {
            var pubSubSubscribeObj = nodeStatesUaBase.Find(n => n.NodeId == ObjectIds.PublishSubscribe);
            var connection = ExportConnection(pubSubSubscribeObj);
            var writerGroup = ExportWriterGroup(connection);
            var writer = new BaseObjectState(writerGroup) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName(c_WriterName, _settings.NamespaceIdx), DisplayName = c_WriterName, TypeDefinitionId = ObjectTypeIds.DataSetWriterType };
            _nodes.Add(writer);
            return writer.NodeId;
        }

        private BaseObjectState ExportWriterGroup(BaseObjectState connection)
        {
            var writerGroup = new BaseObjectState(connection) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName(c_WriterGroupName, _settings.NamespaceIdx), DisplayName = c_WriterGroupName, TypeDefinitionId = ObjectTypeIds.WriterGroupType };
            _nodes.Add(writerGroup);

            // The group id is stored as a HasProperty child of the writer group. Convert.ToUInt16
            // throws OverflowException for a value outside 0..65535.
            var writerGroupId = new BaseDataVariableState(writerGroup) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName("WriterGroupId", _settings.NamespaceIdx), DisplayName = "WriterGroupId", DataType = DataTypeIds.UInt16, TypeDefinitionId = VariableTypeIds.PropertyType, ReferenceTypeId = ReferenceTypeIds.HasProperty };
            writerGroupId.Value = Convert.ToUInt16(_settings.GroupId);
            _nodes.Add(writerGroupId);
            return writerGroup;
        }

        private BaseObjectState ExportConnection(NodeState publishSubscribeObject)
        {
            var connection = new BaseObjectState(publishSubscribeObject) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName(c_ConnectionName, _settings.NamespaceIdx), DisplayName = c_ConnectionName, TypeDefinitionId = ObjectTypeIds.PubSubConnectionType };
            _nodes.Add(connection);

            var connectionId = new BaseDataVariableState(connection) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName("ConnectionId", _settings.NamespaceIdx), DisplayName = "ConnectionId", DataType = DataTypeIds.UInt16, TypeDefinitionId = VariableTypeIds.PropertyType, ReferenceTypeId = ReferenceTypeIds.HasProperty };
            _nodes.Add(connectionId);
            // The publisher id becomes the UInt16 ConnectionId, with the same 0..65535 limit as
            // the group id.
            connectionId.Value = Convert.ToUInt16(_settings.PublisherId);

            // The connection's address settings are held as a KeyValuePair array. Its keys are
            // qualified in the settings namespace, and it carries the multicast receiver IP and
            // the port.
            var connectionProperties = new BaseDataVariableState(connection) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName("ConnectionProperties", _settings.NamespaceIdx), DisplayName = "ConnectionProperties", TypeDefinitionId = VariableTypeIds.PropertyType, ReferenceTypeId = ReferenceTypeIds.HasProperty, DataType = DataTypeIds.KeyValuePair };
            _nodes.Add(connectionProperties);

            var keyValuePairIP = new KeyValuePair() { Key = new QualifiedName(c_ConnectionProperties_IP, _settings.NamespaceIdx), Value = new Variant(_settings.IPAddressMulticastReceiver) };
            var keyValuePairPort = new KeyValuePair() { Key = new QualifiedName(c_ConnectionProperties_Port, _settings.NamespaceIdx), Value = new Variant(_settings.Port) };

            connectionProperties.Value = new[] { keyValuePairIP, keyValuePairPort };

            return connection;
        }

        private void ExportDataSet(IEnumerable<BaseDataVariableState> uaVariablesForDataSet, NodeStateCollection nodeStatesUaBase, NodeId writerNodeId)
        {
            // The published data set hangs under the core PublishedDataSets node and is named by
            // the settings' DataSetName.
            var origPublishedDataSets = nodeStatesUaBase.Find(n => n.NodeId == ObjectIds.PublishSubscribe_PublishedDataSets);
            var publishedDataSet = new BaseObjectState(origPublishedDataSets) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName(_settings.DataSetName, _settings.NamespaceIdx), DisplayName = _settings.DataSetName, TypeDefinitionId = ObjectTypeIds.PublishedDataItemsType };
            _nodes.Add(publishedDataSet);

            var publishedData = new BaseDataVariableState(publishedDataSet) { NodeId = _settings.NextNodeId(), BrowseName = new QualifiedName("PublishedData", _settings.NamespaceIdx), DisplayName = "PublishedData", DataType = DataTypeIds.PublishedVariableDataType, TypeDefinitionId = VariableTypeIds.PropertyType };
            // The forward DataSetToWriter reference ties this data set to the writer created
            // earlier.
            publishedData.AddReference(ReferenceTypeIds.DataSetToWriter, false, writerNodeId);

            var publishedVarArray = CreatePublishedVarExtensionObjectArray(uaVariablesForDataSet);
            publishedData.Value = publishedVarArray;
            // The dimensions follow the array length: three variables give ArrayDimensions [3]
            // with a one-dimensional value rank, and no variables give [0].
            publishedData.ArrayDimensions = new uint[] { (uint)publishedVarArray.Length };
            publishedData.ValueRank = ValueRanks.OneDimension;

            _nodes.Add(publishedData);
        }

        /// <summary>
        /// Each variable is wrapped as a PublishedVariableDataType that carries only its NodeId,
        /// inside an ExtensionObject, keeping input order.
        /// </summary>
        private ExtensionObject[] CreatePublishedVarExtensionObjectArray(IEnumerable<BaseDataVariableState> uaVariablesForDataSet)
        {
            var publishedVariableExtensionObjects = new _3S.ElreVia.Utilities.LList<ExtensionObject>();
            foreach (var uaVariable in uaVariablesForDataSet)
            {
                var publishedVariable = new PublishedVariableDataType() { PublishedVariable = uaVariable.NodeId };
                publishedVariableExtensionObjects.Add(new ExtensionObject(publishedVariable));
            }
            return publishedVariableExtensionObjects.ToArray();
        }

        /// <summary>
        /// Declares one model, the settings namespace at version 1.0. Its single required model is
        /// the OPC UA core at the same publication date used to find it in the repository. Each
        /// PublishedDataSpecified flag is set because XmlSerializer omits the date without it.
        /// </summary>
        private void ExportRequiredModels(Export.UANodeSet nodeSet)
        {
            nodeSet.Models = new Export.ModelTableEntry[1];
            Export.ModelTableEntry model = new Export.ModelTableEntry
            {
                ModelUri = _settings.NamespaceUri,
                Version = "1.0",
                PublicationDate = _settings.PublicationDate,
                PublicationDateSpecified = true
            };
            nodeSet.Models[0] = model;

            nodeSet.Models[0].RequiredModel = new Export.ModelTableEntry[1];
            nodeSet.Models[0].RequiredModel[0] =
                new Export.ModelTableEntry
                {
                    ModelUri = UAModelIdent.OPC_UA_URI,
                    PublicationDate = UAModelIdent.PUBLICATION_DATE,
                    PublicationDateSpecified = true
                };
        }

        /// <summary>
        /// Only the own namespace is listed, because the core namespace needs no entry in a
        /// nodeset's namespace table.
        /// </summary>
        private void ExportNamespaceUris(Export.UANodeSet nodeSet)
        {
            nodeSet.NamespaceUris = new string[] { _settings.NamespaceUri };
        }

        private void WriteNodeSetXMLToFile(string filePath, Export.UANodeSet nodeSet, SystemContext systemContext)
        {
            // Every collected node is exported into the nodeset before the nodeset is serialized.
            // The stream is disposed once writing ends.
            foreach (var n in _nodes)
            {
                nodeSet.Export(systemContext, n, true);
            }

            using (var fs = AuthFile.Create(filePath))
            {
                nodeSet.Write(fs);
            }
        }

        /// <summary>
        /// Throws MissingUaCoreModelException when the repository holds no model that matches
        /// UAModelIdent. The message includes the expected publication date.
        /// </summary>
        private SystemContext ImportUaBaseNodeSet(out NodeStateCollection nodeStatesUaBase)
        {
            var infoModelRepository = APEnvironment.OpcUaInformationModelRepository;

            var informationModelIdent = new UAModelIdent();
            var model = infoModelRepository.FindInformationModel(informationModelIdent, out IRepositorySource repositorySource);
            if (model == null)
            {
                throw new MissingUaCoreModelException(string.Format(StringsPubSub.Error_UaCoreModelNotFound, informationModelIdent.PublicationDate.ToShortDateString()));
            }
            var opcUaModel = Export.UANodeSet.Read(infoModelRepository.GetInformationModelContent(repositorySource, model.Identification));
            // A new NamespaceTable already holds the core UA namespace, so Append places the
            // settings URI after it. The imported and exported nodes use these namespace indexes.
            var systemContext = new SystemContext() { NamespaceUris = new NamespaceTable() };
            systemContext.NamespaceUris.Append(_settings.NamespaceUri);
            nodeStatesUaBase = new NodeStateCollection();
            opcUaModel.Import(systemContext, nodeStatesUaBase);

            return systemContext;
        }
    }
}
