/*
 * Attaches OPC UA node metadata to IEC type descriptions before they are published. DecorateTypes
 * runs three passes over the same sequence. Structures get a type id and a binary encoding id.
 * Enumerations get only a type id. Members of structures and POUs get node metadata from
 * CreateMetaDataForVariableNode, which picks the node class and type definition from the member's
 * own type. The sequence is enumerated once per pass, so it must be re-enumerable.
 */
namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm;

using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;
using Opc.Ua;

    internal static class NodeMetadataDecorator
    {
        internal static void DecorateTypes(IEnumerable<IIecVarAccessTypeDesc> typeDescriptions)
        {
            DecorateStructsWithGeneratedDataTypeId(typeDescriptions);
            DecorateEnumsWithGeneratedDataTypeId(typeDescriptions);
            DecoratePOUsAsBaseObjectType(typeDescriptions);
        }

        private static void DecorateStructsWithGeneratedDataTypeId(IEnumerable<IIecVarAccessTypeDesc> typeDescriptions)
        {
            foreach (var dt in typeDescriptions.OfType<ITypeDescStruct>())
            {
                // Ids come from NodeIdGenerator, so a struct named Motor gets "Motor|type" and
                // "Motor|defaultbinary" in namespace 1. These are the same ids that
                // InformationModelCreator gives the structure's DataTypeState and its Default
                // Binary encoding node, so the two sides refer to the same nodes.
                var metaData = new TypeDescMetadata
                {
                    TypeId = NodeIdGenerator.ForType(dt.Name).ToString(),
                    //Binary encoding ID should be always generated with the pattern <DataTypeName>|defaultbinary
                    EncodingId = NodeIdGenerator.ForBinaryEncoding(dt.Name).ToString()
                };
                dt.Metadata = metaData;

                // Structure members are decorated as well, so each member of a structure variable
                // is exposed as its own component node.
                EnableComponentAccessForTypeMembers(dt);
            }
        }

        private static void DecorateEnumsWithGeneratedDataTypeId(IEnumerable<IIecVarAccessTypeDesc> typeDescriptions)
        {
            foreach (var enumt in typeDescriptions.OfType<ITypeDescEnum>())
            {
                var metaData = new TypeDescMetadata
                {
                    TypeId = NodeIdGenerator.ForType(enumt.Name).ToString(),
                    EncodingId = string.Empty //An ID is not required in the UA context for an enumerated type.
                };
                // Enumerations have no members to decorate, so only the type's own metadata is
                // set.
                enumt.Metadata = metaData;
            }
        }

        private static void DecoratePOUsAsBaseObjectType(IEnumerable<IIecVarAccessTypeDesc> typeDescriptions)
        {
            foreach (var pout in typeDescriptions.OfType<ITypeDescPou>())
            {
                // POUs get no type-level metadata here, only metadata on their members.
                EnableComponentAccessForTypeMembers(pout);
            }
        }

        /// <summary>
        /// Replaces any metadata already on each member. A member whose type is itself a structure
        /// still gets only node metadata here; its type id comes from the structure pass.
        /// </summary>
        private static void EnableComponentAccessForTypeMembers(ITypeDescUserDef userDefTypeDesc)
        {
            foreach (var member in userDefTypeDesc.Members)
            {
                member.Metadata = CreateMetaDataForVariableNode(member.Name, member.TypeDesc);
            }
        }

        /// <summary>
        /// Creates metadata for a variable node based on a specified symbol name and an iec var access type description.
        /// </summary>
        /// <param name="symbolName">a symbol name.</param>
        /// <param name="typeDesc">an iec var access type description</param>
        /// <returns>returns created node metadata for a variable node.</returns>
        internal static NodeMetadata CreateMetaDataForVariableNode(string symbolName, IIecVarAccessTypeDesc typeDesc)
        {        
            NodeClass nodeClass;
            NodeId typeDefinitionId;
            // Structures and enumerations become BaseDataVariableType variables, and POUs become
            // BaseObjectType objects. Every other type, such as an elementary type, falls back to
            // BaseVariableType. A null typeDesc matches neither pattern and also takes the last
            // branch.
            if (typeDesc is ITypeDescStruct or ITypeDescEnum)
            {
                nodeClass = NodeClass.Variable;
                typeDefinitionId = VariableTypeIds.BaseDataVariableType;
            }
            else if (typeDesc is ITypeDescPou)
            {
                nodeClass = NodeClass.Object;
                typeDefinitionId = ObjectTypeIds.BaseObjectType;
            }
            else
            {
                nodeClass = NodeClass.Variable;
                typeDefinitionId = VariableTypeIds.BaseVariableType;
            }

            // The browse name is app-qualified through ExpandedNodeIdConverter. The display name
            // is the bare symbol name with an empty locale. The node is always linked to its
            // parent by HasComponent.
            return new NodeMetadata
            {
                BrowseNameFormatted = ExpandedNodeIdConverter.GetAppQualifiedName(symbolName).ToString(),
                DisplayNameFormatted = new LocalizedText(string.Empty, symbolName).ToString(),
                TypeDefinitionId = typeDefinitionId.ToString(),
                NodeClass = nodeClass,
                ReferenceIdToParent = ReferenceTypeIds.HasComponent.ToString()
            };
        }
    }
