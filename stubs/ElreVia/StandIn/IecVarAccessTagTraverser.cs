// Stand-in for the OPC UA symbol publishing plug-in: the tags of a node tree (what the OPC UA server publishes and counts).
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.OpcUaSymbolPublishing;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;
using Opc.Ua;

namespace _3S.ElreVia.StandIn
{
    // A tag per published variable and per published object (a branch that is no folder); the root and folders only
    // hold tags. A variable's children are the members of its structure or POU type; an array is one tag whose
    // cardinality is its element count, with the element type's members as children.
    internal class IecVarAccessTagTraverser : IIecVarAccessTagTraverser
    {
        public IEnumerable<T> TraverseTags<T>(IBranchTreeNode root, Func<EKindOfTag, string, string, int, T[], T> createTag)
        {
            return ContentTags(root, createTag).ToList();
        }

        private static IEnumerable<T> ContentTags<T>(IBranchTreeNode branch, Func<EKindOfTag, string, string, int, T[], T> createTag)
        {
            var node = (BranchTreeNode)branch;
            foreach (BranchTreeNode child in node.Branches.Cast<BranchTreeNode>())
            {
                if (child.Metadata?.TypeDefinitionId == ObjectTypeIds.FolderType.ToString())
                {
                    foreach (T tag in ContentTags(child, createTag))
                    {
                        yield return tag;
                    }
                }
                else
                {
                    yield return createTag(EKindOfTag.DataTypeSymbol, child.Name, string.Empty, 1, ContentTags(child, createTag).ToArray());
                }
            }
            foreach (VariableNode variable in node.Variables.Cast<VariableNode>())
            {
                yield return Tag(variable.Name, variable.TypeDesc, createTag);
            }
        }

        private static T Tag<T>(string stName, IIecVarAccessTypeDesc typeDesc, Func<EKindOfTag, string, string, int, T[], T> createTag)
        {
            IIecVarAccessTypeDesc elementTypeDesc = typeDesc is TypeDescArray array ? array.BaseTypeDesc : typeDesc;
            T[] children = elementTypeDesc is TypeDescUserDef userDef
                ? userDef.MemberList.Select(member => Tag(member.Name, member.TypeDesc, createTag)).ToArray()
                : new T[0];
            EKindOfTag kind = typeDesc is TypeDescArray ? EKindOfTag.ForLoopMemberArrayAccess
                : elementTypeDesc is TypeDescUserDef ? EKindOfTag.DataTypeSymbol
                : EKindOfTag.ScalarOrStructMemberAccess;
            return createTag(kind, stName, elementTypeDesc?.Name ?? string.Empty, (typeDesc as TypeDescArray)?.ElementCount ?? 1, children);
        }
    }
}
