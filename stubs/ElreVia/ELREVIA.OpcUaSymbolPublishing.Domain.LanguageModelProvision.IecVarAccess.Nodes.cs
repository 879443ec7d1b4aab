// Stand-in for `ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes`, declared from the plug-in's calls.
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;
using Opc.Ua;

namespace ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes
{
    // OPC UA attributes of a node as text, the node class as a plain int.
    public interface INodeMetadata
    {
        string DisplayNameFormatted { get; }

        string BrowseNameFormatted { get; }

        int NodeClassGeneric { get; }

        string TypeDefinitionId { get; }

        string ReferenceIdToParent { get; }
    }

    public interface INodeOpcUaMetadata : INodeMetadata
    {
        NodeClass NodeClass { get; }
    }

    public interface IBranchTreeNode
    {
        string ImplicitLmVariableName { get; }

        INodeOpcUaMetadata Metadata { get; set; }

        void AddBranch(IBranchTreeNode branch);

        void AddVariableNode(IVariableNode variableNode);

        void SetNodeFlag(NamespaceNodeFlags flag, bool value);
    }

    public interface IVariableNode
    {
        INodeOpcUaMetadata Metadata { get; set; }

        IIecVarAccessTypeDesc TypeDesc { get; set; }
    }
}
