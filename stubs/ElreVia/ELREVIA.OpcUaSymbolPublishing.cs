// Stand-in for `ELREVIA.OpcUaSymbolPublishing`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;

namespace ELREVIA.OpcUaSymbolPublishing
{
    public enum EKindOfTag
    {
        ScalarOrStructMemberAccess,
        ForLoopMemberArrayAccess,
        DataTypeSymbol,
    }

    // Walks a node tree and builds one tag per published symbol through createTag
    // (kind, name, base symbol type, cardinality, child tags).
    public interface IIecVarAccessTagTraverser
    {
        IEnumerable<T> TraverseTags<T>(IBranchTreeNode root, Func<EKindOfTag, string, string, int, T[], T> createTag);
    }
}
