// Stand-in for the OPC UA data model plug-in: the language model of a local NodeSet (a GVL describing its nodes), and the
// conversion of OPC UA values (given as text) to IEC initial values.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Compiler;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.OpcUaDataModel.Domain.InformationModel;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using ELREVIA.OpcUaInformationModelRepository;
using Opc.Ua;

namespace _3S.ElreVia.StandIn
{
    internal class NodeSetLanguageModelCreationService : INodeSetLanguageModelCreationService2
    {
        private const string Interfaces = "IecVarAccessOpcUaMetaData_Interfaces.";

        // The GVL is named after the model URI, so the symbol set's late language model finds the fragment of its model.
        public INodeSetLanguageModelInformation GetLanguageModelInformation(IOpcUaInformationModelIdentification modelIdentification)
        {
            return new NodeSetLanguageModelInformation("NodeSet_" + GeneratedGlobalVariableList.Identifier(modelIdentification.ModelUri), "_fragment");
        }

        public IOpcUaTypeToIecLmConverter CreateOpcUaTypeToIecLmConverter(ILanguageModelBuilder3 lmb, IExpandedNodeIdConverter nodeIdConverter, IStringTable stringTable)
        {
            return new OpcUaTypeToIecLmConverter(lmb, nodeIdConverter, stringTable);
        }

        // The GVL holds the namespace URIs, one description per node (class, id, names, type, references, the fields of a
        // data type's definition) and the fragment that points at them. The precompile and the compile language model
        // get the same declarations.
        public void CreateLanguageModelForLocalNodeSet(ILanguageModel lm, bool isPrecompile, Guid objectGuid, IOpcUaInformationModelIdentification modelIdentification, IEnumerable<string> namespaceUris, NodeStateCollection nodeStates)
        {
            var lmb = (ILanguageModelBuilder3)Host.SharedService<ILMServiceProvider>(typeof(ILMServiceProvider)).CreatorService.CreateLanguageModelBuilder();
            INodeSetLanguageModelInformation information = GetLanguageModelInformation(modelIdentification);
            var gvl = new GeneratedGlobalVariableList(lm, lmb, information.GvlName, objectGuid);
            var strings = new NodeSetStringTable(gvl);
            List<string> uris = namespaceUris.ToList();
            var converter = new OpcUaTypeToIecLmConverter(lmb, new NamespaceTableNodeIdConverter(new NamespaceTable(uris)), strings);

            gvl.AddArrayTypeVariableWithInitialValues("aryNamespaceUris", "OpcUa_String", uris.Select(converter.ForOpcUaString).ToList());
            var nodes = new List<IExpression>();
            foreach (NodeState node in nodeStates)
            {
                string stNode = "_node" + nodes.Count;
                List<IExpression> references = node.References
                    .Select(reference => lmb.Structure(
                        ("referenceTypeId", converter.ForNodeId(reference.ReferenceTypeId.ToString())),
                        ("isInverse", lmb.ParseExpression(reference.IsInverse ? "TRUE" : "FALSE")),
                        ("targetId", converter.ForNodeId(reference.TargetId.ToString()))))
                    .ToList();
                gvl.AddArrayTypeVariableWithInitialValues(stNode + "_References", Interfaces + "VarAccUaReference", references);
                List<IExpression> fields = Fields((node as DataTypeState)?.DataTypeDefinition?.Body, lmb, converter);
                gvl.AddArrayTypeVariableWithInitialValues(stNode + "_Fields", Interfaces + "VarAccUaField", fields);
                NodeId typeId = (node as BaseInstanceState)?.TypeDefinitionId ?? (node as BaseTypeState)?.SuperTypeId ?? NodeId.Null;
                nodes.Add(lmb.Structure(
                    ("nodeClass", converter.ForNodeClass((int)node.NodeClass)),
                    ("nodeId", converter.ForNodeId(node.NodeId.ToString())),
                    ("browseName", converter.ForQualifiedName(node.BrowseName.ToString())),
                    ("displayName", converter.ForLocalizedText(node.DisplayName?.Text ?? node.BrowseName.Name)),
                    ("typeId", converter.ForNodeId(typeId.ToString())),
                    ("numReferences", lmb.Number(references.Count)),
                    ("references", lmb.AddressOf(gvl.Qualified(stNode + "_References"))),
                    ("numFields", lmb.Number(fields.Count)),
                    ("fields", lmb.AddressOf(gvl.Qualified(stNode + "_Fields")))));
            }
            gvl.AddArrayTypeVariableWithInitialValues("aryNodes", Interfaces + "VarAccUaNode", nodes);
            gvl.AddVariableWithInitialValue(information.FragmentDescriptionVarName, Interfaces + "VarAccUaNamespaceFragment", lmb.Structure(
                ("namespaceUris", lmb.AddressOf(gvl.Qualified("aryNamespaceUris"))),
                ("numNamespaceUris", lmb.Number(uris.Count)),
                ("nodes", lmb.AddressOf(gvl.Qualified("aryNodes"))),
                ("numNodes", lmb.Number(nodes.Count))));
            strings.CreateLm();
        }

        // A structure's fields with their data types and shapes, an enumeration's with their values.
        private static List<IExpression> Fields(object definition, ILanguageModelBuilder3 lmb, OpcUaTypeToIecLmConverter converter)
        {
            switch (definition)
            {
                case StructureDefinition structure:
                    return structure.Fields.Select(field => lmb.Structure(
                        ("name", converter.ForOpcUaString(field.Name)),
                        ("dataType", converter.ForNodeId(field.DataType.ToString())),
                        ("valueRank", lmb.Number(field.ValueRank)),
                        ("arrayDimensions", converter.ForOpcUaString(string.Join(",", field.ArrayDimensions))),
                        ("maxStringLength", lmb.Number(field.MaxStringLength)),
                        ("isOptional", lmb.ParseExpression(field.IsOptional ? "TRUE" : "FALSE")))).ToList();
                case EnumDefinition enumeration:
                    return enumeration.Fields.Select(field => lmb.Structure(
                        ("name", converter.ForOpcUaString(field.Name)),
                        ("value", lmb.Number(field.Value)))).ToList();
                default:
                    return new List<IExpression>();
            }
        }
    }

    internal class NodeSetLanguageModelInformation : INodeSetLanguageModelInformation
    {
        public NodeSetLanguageModelInformation(string stGvlName, string stFragmentDescriptionVarName)
        {
            GvlName = stGvlName;
            FragmentDescriptionVarName = stFragmentDescriptionVarName;
        }

        public string GvlName { get; }

        public string FragmentDescriptionVarName { get; }
    }

    // OpcUa_String, OpcUa_NodeId, OpcUa_QualifiedName and OpcUa_LocalizedText initial values; the characters of the
    // strings are kept in the string table.
    internal class OpcUaTypeToIecLmConverter : IOpcUaTypeToIecLmConverter
    {
        private readonly ILanguageModelBuilder3 _lmb;
        private readonly IExpandedNodeIdConverter _nodeIdConverter;
        private readonly IStringTable _stringTable;

        public OpcUaTypeToIecLmConverter(ILanguageModelBuilder3 lmb, IExpandedNodeIdConverter nodeIdConverter, IStringTable stringTable)
        {
            _lmb = lmb;
            _nodeIdConverter = nodeIdConverter;
            _stringTable = stringTable;
        }

        public IExpression ForOpcUaString(string value)
        {
            return _lmb.Structure(("uLength", _lmb.Number(value.Length)), ("strContent", _stringTable.ReferenceToString(value)));
        }

        // "nsu=uri;s=Name", "ns=1;s=Name" or "i=85"; a namespace the converter does not know gives the null node id.
        public IExpression ForNodeId(string nodeIdFormatted)
        {
            string stNodeId = _nodeIdConverter.ToNodeIdFormatted(nodeIdFormatted);
            NodeId nodeId = string.IsNullOrEmpty(stNodeId) ? NodeId.Null : NodeId.Parse(stNodeId);
            bool bNumeric = nodeId.Identifier is uint;
            return _lmb.Structure(
                ("IdentifierType", _lmb.ParseExpression(bNumeric ? "OpcUa_IdentifierType.OpcUa_IdentifierType_Numeric" : "OpcUa_IdentifierType.OpcUa_IdentifierType_String")),
                ("NamespaceIndex", _lmb.Number(nodeId.NamespaceIndex)),
                ("Identifier", bNumeric
                    ? _lmb.Structure(("Numeric", _lmb.Number((uint)nodeId.Identifier)))
                    : _lmb.Structure(("String", ForOpcUaString((string)nodeId.Identifier)))));
        }

        // "1:Name" or "Name".
        public IExpression ForQualifiedName(string qualifiedNameFormatted)
        {
            QualifiedName name = QualifiedName.Parse(qualifiedNameFormatted);
            return _lmb.Structure(("NamespaceIndex", _lmb.Number(name.NamespaceIndex)), ("Name", ForOpcUaString(name.Name)));
        }

        // The text without a locale.
        public IExpression ForLocalizedText(string localizedTextFormatted)
        {
            return _lmb.Structure(("Locale", ForOpcUaString(string.Empty)), ("Text", ForOpcUaString(localizedTextFormatted)));
        }

        public IExpression ForNodeClass(int nodeClass)
        {
            return _lmb.Number(nodeClass);
        }
    }

    // Node ids whose namespace is given by URI are resolved against the NodeSet's own namespace table.
    internal class NamespaceTableNodeIdConverter : IExpandedNodeIdConverter
    {
        private readonly NamespaceTable _namespaceTable;

        public NamespaceTableNodeIdConverter(NamespaceTable namespaceTable)
        {
            _namespaceTable = namespaceTable;
        }

        public string ToNodeIdFormatted(string expandedNodeIdFormatted)
        {
            return ExpandedNodeId.ToNodeId(ExpandedNodeId.Parse(expandedNodeIdFormatted), _namespaceTable)?.ToString() ?? string.Empty;
        }
    }

    // The strings of a NodeSet's GVL, each once, in an array declared last.
    internal class NodeSetStringTable : IStringTable
    {
        private readonly GeneratedGlobalVariableList _gvl;
        private readonly List<string> _strings = new List<string>();

        public NodeSetStringTable(GeneratedGlobalVariableList gvl)
        {
            _gvl = gvl;
        }

        public IExpression ReferenceToString(string value)
        {
            if (!_strings.Contains(value))
            {
                _strings.Add(value);
            }
            return _gvl.Builder.AddressOf(_gvl.Qualified("aryStrings[" + _strings.IndexOf(value) + "]"));
        }

        public void CreateLm()
        {
            _gvl.AddArrayTypeVariableWithInitialValues("aryStrings", "STRING", _strings.Select(_gvl.Builder.Text).ToList());
        }
    }
}
