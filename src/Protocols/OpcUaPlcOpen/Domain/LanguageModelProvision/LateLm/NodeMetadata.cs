/*
 * Property bags holding the OPC UA attributes of a node in the variable-access node tree;
 * RootNodeMetadata adds a fixed node id, as used for the Objects folder root.
 */
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using Opc.Ua;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
    public class NodeMetadata : INodeOpcUaMetadata, INodeMetadata
    {
        public string DisplayNameFormatted { get; set; }
        public string BrowseNameFormatted { get; set; }
        public NodeClass NodeClass { get; set; }
        /// <summary>
        /// Exposes the enum as its integer value, e.g. NodeClass.Object gives 1.
        /// </summary>
        public int NodeClassGeneric { get => (int)NodeClass; }
        public string TypeDefinitionId { get; set; }
        public string ReferenceIdToParent { get; set; }
    }

    public class RootNodeMetadata : NodeMetadata
    {
        public RootNodeMetadata(string nodeId) : base()
        {
            NodeId = nodeId;
        }

        public string NodeId { get; }
    }
}
