// Stand-in for the OPC UA symbol publishing plug-in: the node tree of published nodes (branches and variables).
using System.Collections.Generic;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;

namespace _3S.ElreVia.StandIn
{
    internal class BranchTreeNode : IBranchTreeNode
    {
        public BranchTreeNode(string stName)
        {
            Name = stName;
        }

        public string Name { get; }

        public INodeOpcUaMetadata Metadata { get; set; }

        public List<IBranchTreeNode> Branches { get; } = new List<IBranchTreeNode>();

        public List<IVariableNode> Variables { get; } = new List<IVariableNode>();

        public HashSet<NamespaceNodeFlags> Flags { get; } = new HashSet<NamespaceNodeFlags>();

        // The name of the node's variable in the generated GVL; given when the language model is generated.
        public string ImplicitLmVariableName { get; set; }

        public void AddBranch(IBranchTreeNode branch)
        {
            Branches.Add(branch);
        }

        public void AddVariableNode(IVariableNode variableNode)
        {
            Variables.Add(variableNode);
        }

        public void SetNodeFlag(NamespaceNodeFlags flag, bool value)
        {
            if (value)
            {
                Flags.Add(flag);
            }
            else
            {
                Flags.Remove(flag);
            }
        }
    }

    internal class VariableNode : IVariableNode
    {
        public VariableNode(string stName, string stIecPath, SymbolAccess access)
        {
            Name = stName;
            IecPath = stIecPath;
            Access = access;
        }

        public string Name { get; }

        // The IEC path of the published variable ("PLC_PRG.iCounter").
        public string IecPath { get; }

        public SymbolAccess Access { get; }

        public INodeOpcUaMetadata Metadata { get; set; }

        public IIecVarAccessTypeDesc TypeDesc { get; set; }
    }
}
