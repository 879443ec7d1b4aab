// Stand-in for the OPC UA stack: UANodeSet's Import (document nodes to node states) and Export (node states to document nodes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;

namespace _3S.ElreVia.StandIn
{
    internal static class NodeSetConversion
    {
        // Adds the node and its children to the document; a node already in it (exported through its parent) is skipped.
        public static void Export(UANodeSet nodeSet, SystemContext context, NodeState node, bool bOutputRedundantNames)
        {
            var indexes = new NamespaceMapping(nodeSet, context);
            string stNodeId = indexes.ToFile(node.NodeId);
            if (nodeSet.Nodes.Any(existing => existing.NodeId == stNodeId))
            {
                return;
            }
            string stBrowseName = indexes.ToFile(node.BrowseName);
            string stDisplayName = node.DisplayName?.Text ?? node.BrowseName?.Name;
            var item = new NodeSetNode
            {
                NodeClass = node.NodeClass,
                NodeId = stNodeId,
                BrowseName = stBrowseName,
                DisplayName = bOutputRedundantNames || stDisplayName != node.BrowseName?.Name ? stDisplayName : null,
                SymbolicName = bOutputRedundantNames || node.SymbolicName != node.BrowseName?.Name ? node.SymbolicName : null,
            };
            if (node is BaseInstanceState instance)
            {
                if (instance.Parent != null)
                {
                    item.ParentNodeId = indexes.ToFile(instance.Parent.NodeId);
                    NodeId referenceTypeId = instance.ReferenceTypeId.IsNullNodeId ? ReferenceTypeIds.HasComponent : instance.ReferenceTypeId;
                    item.References.Add(new NodeSetReference { ReferenceType = referenceTypeId.ToString(), IsForward = false, Target = item.ParentNodeId });
                }
                AddReference(item, ReferenceTypeIds.HasTypeDefinition, true, instance.TypeDefinitionId, indexes);
            }
            if (node is BaseTypeState type)
            {
                AddReference(item, ReferenceTypeIds.HasSubtype, false, type.SuperTypeId, indexes);
            }
            foreach ((NodeId ReferenceTypeId, bool IsInverse, ExpandedNodeId TargetId) reference in node.References)
            {
                AddReference(item, reference.ReferenceTypeId, !reference.IsInverse, ExpandedNodeId.ToNodeId(reference.TargetId, context.NamespaceUris), indexes);
            }
            if (node is BaseVariableState variable)
            {
                item.DataType = variable.DataType.IsNullNodeId ? null : indexes.ToFile(variable.DataType);
                item.ValueRank = variable.ValueRank;
                item.ArrayDimensions = variable.ArrayDimensions == null ? null : string.Join(",", variable.ArrayDimensions);
                item.ValueXml = variable.Value == null ? null : ValueXml(variable.Value, indexes);
            }
            if (node is DataTypeState dataType)
            {
                item.Fields = Fields(dataType.DataTypeDefinition?.Body, indexes);
            }
            nodeSet.Nodes.Add(item);
            foreach (BaseInstanceState child in node.Children)
            {
                Export(nodeSet, context, child, bOutputRedundantNames);
            }
        }

        // Adds a node state per document node to the collection (flat); the document's namespaces are added to the context's table.
        public static void Import(UANodeSet nodeSet, SystemContext context, NodeStateCollection nodes)
        {
            var indexes = new NamespaceMapping(nodeSet, context);
            var imported = new Dictionary<string, NodeState>();
            foreach (NodeSetNode item in nodeSet.Nodes)
            {
                NodeState node = CreateNodeState(item, indexes);
                node.NodeId = indexes.FromFile(item.NodeId);
                node.BrowseName = indexes.QualifiedNameFromFile(item.BrowseName);
                node.DisplayName = item.DisplayName ?? node.BrowseName.Name;
                node.SymbolicName = item.SymbolicName;
                imported[item.NodeId] = node;
                nodes.Add(node);
            }
            foreach (NodeSetNode item in nodeSet.Nodes.Where(item => item.ParentNodeId != null))
            {
                NodeSetReference toParent = item.References.FirstOrDefault(reference => !reference.IsForward && reference.Target == item.ParentNodeId);
                NodeId referenceTypeId = toParent == null ? ReferenceTypeIds.HasComponent : NodeId.Parse(toParent.ReferenceType);
                if (imported[item.NodeId] is BaseInstanceState instance && imported.TryGetValue(item.ParentNodeId, out NodeState parent))
                {
                    instance.Parent = parent;
                    instance.ReferenceTypeId = referenceTypeId;
                }
                else
                {
                    // A parent in another model stays a reference.
                    imported[item.NodeId].AddReference(referenceTypeId, true, indexes.FromFile(item.ParentNodeId));
                }
            }
        }

        private static NodeState CreateNodeState(NodeSetNode item, NamespaceMapping indexes)
        {
            NodeSetReference typeDefinition = item.References.FirstOrDefault(reference => reference.IsForward && reference.ReferenceType == ReferenceTypeIds.HasTypeDefinition.ToString());
            NodeSetReference superType = item.References.FirstOrDefault(reference => !reference.IsForward && reference.ReferenceType == ReferenceTypeIds.HasSubtype.ToString());
            NodeState node;
            switch (item.NodeClass)
            {
                case NodeClass.Object:
                    node = new BaseObjectState(null);
                    break;
                case NodeClass.Variable:
                    // Values are not read back from the file.
                    node = new BaseDataVariableState(null)
                    {
                        DataType = item.DataType == null ? NodeId.Null : indexes.FromFile(item.DataType),
                        ValueRank = item.ValueRank,
                        ArrayDimensions = item.ArrayDimensions?.Split(',').Select(uint.Parse).ToArray(),
                    };
                    break;
                case NodeClass.ObjectType:
                    node = new BaseObjectTypeState();
                    break;
                // Every node class other than Object, Variable and ObjectType becomes a
                // DataTypeState here, including Method, VariableType, ReferenceType and View,
                // whereas the stack's UANodeSet import creates a matching state for each of those
                // classes.
                default:
                    // Definitions are not read back either.
                    node = new DataTypeState();
                    break;
            }
            if (node is BaseInstanceState instance && typeDefinition != null)
            {
                instance.TypeDefinitionId = indexes.FromFile(typeDefinition.Target);
            }
            if (node is BaseTypeState type && superType != null)
            {
                type.SuperTypeId = indexes.FromFile(superType.Target);
            }
            foreach (NodeSetReference reference in item.References.Except(new[] { typeDefinition, superType }))
            {
                if (reference.Target != item.ParentNodeId)
                {
                    node.AddReference(NodeId.Parse(reference.ReferenceType), !reference.IsForward, indexes.FromFile(reference.Target));
                }
            }
            return node;
        }

        private static List<NodeSetField> Fields(object definition, NamespaceMapping indexes)
        {
            switch (definition)
            {
                case StructureDefinition structure:
                    return structure.Fields.Select(field => new NodeSetField
                    {
                        Name = field.Name,
                        DataType = field.DataType.IsNullNodeId ? null : indexes.ToFile(field.DataType),
                        ValueRank = field.ValueRank,
                        ArrayDimensions = field.ArrayDimensions.Count == 0 ? null : string.Join(",", field.ArrayDimensions),
                        MaxStringLength = field.MaxStringLength,
                        IsOptional = field.IsOptional,
                    }).ToList();
                case EnumDefinition enumeration:
                    return enumeration.Fields.Select(field => new NodeSetField { Name = field.Name, Value = field.Value }).ToList();
                default:
                    return null;
            }
        }

        private static void AddReference(NodeSetNode item, NodeId referenceTypeId, bool bForward, NodeId target, NamespaceMapping indexes)
        {
            if (target != null && !target.IsNullNodeId)
            {
                item.References.Add(new NodeSetReference { ReferenceType = referenceTypeId.ToString(), IsForward = bForward, Target = indexes.ToFile(target) });
            }
        }

        // A value as an element of the UA types schema: <uax:UInt16>5</uax:UInt16>, arrays as <uax:ListOfUInt16>.
        private static string ValueXml(object value, NamespaceMapping indexes)
        {
            var text = new StringBuilder();
            var settings = new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment, OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                WriteValue(writer, value, indexes);
            }
            return text.ToString();
        }

        private static void WriteValue(XmlWriter writer, object value, NamespaceMapping indexes)
        {
            if (value is Variant variant)
            {
                WriteValue(writer, variant.Value, indexes);
                return;
            }
            if (value is Array array)
            {
                writer.WriteStartElement("uax", "ListOf" + TypeName(value.GetType().GetElementType()), NodeSetXml.TypesNamespace);
                foreach (object element in array)
                {
                    WriteValue(writer, element, indexes);
                }
                writer.WriteEndElement();
                return;
            }
            writer.WriteStartElement("uax", TypeName(value.GetType()), NodeSetXml.TypesNamespace);
            WriteContent(writer, value, indexes);
            writer.WriteEndElement();
        }

        private static void WriteContent(XmlWriter writer, object value, NamespaceMapping indexes)
        {
            switch (value)
            {
                case NodeId nodeId:
                    writer.WriteElementString("Identifier", NodeSetXml.TypesNamespace, indexes.ToFile(nodeId));
                    break;
                case QualifiedName name:
                    writer.WriteElementString("NamespaceIndex", NodeSetXml.TypesNamespace, indexes.ToFile(name.NamespaceIndex).ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("Name", NodeSetXml.TypesNamespace, name.Name);
                    break;
                case KeyValuePair pair:
                    writer.WriteStartElement("Key", NodeSetXml.TypesNamespace);
                    WriteContent(writer, pair.Key, indexes);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Value", NodeSetXml.TypesNamespace);
                    WriteValue(writer, pair.Value, indexes);
                    writer.WriteEndElement();
                    break;
                case ExtensionObject extension:
                    writer.WriteStartElement("Body", NodeSetXml.TypesNamespace);
                    WriteValue(writer, extension.Body, indexes);
                    writer.WriteEndElement();
                    break;
                case PublishedVariableDataType publishedVariable:
                    writer.WriteStartElement("PublishedVariable", NodeSetXml.TypesNamespace);
                    WriteContent(writer, publishedVariable.PublishedVariable, indexes);
                    writer.WriteEndElement();
                    break;
                case bool flag:
                    writer.WriteString(XmlConvert.ToString(flag));
                    break;
                case IFormattable formattable:
                    writer.WriteString(formattable.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    writer.WriteString(value.ToString());
                    break;
            }
        }

        // The UA name of a value's type: Boolean, UInt16, String, ... (Float for Single); the stand-in's structures by their class name.
        private static string TypeName(Type type)
        {
            return type == typeof(float) ? "Float" : type.Name;
        }

        // Namespace indexes of the context's table and of the document (index 0 is the OPC UA namespace in both; the
        // document's index i > 0 is its NamespaceUris[i - 1]); unknown URIs are added to the other side.
        private class NamespaceMapping
        {
            private readonly UANodeSet _nodeSet;
            private readonly SystemContext _context;

            public NamespaceMapping(UANodeSet nodeSet, SystemContext context)
            {
                _nodeSet = nodeSet;
                _context = context;
            }

            public ushort ToFile(ushort contextIndex)
            {
                if (contextIndex == 0)
                {
                    return 0;
                }
                string stUri = _context.NamespaceUris.GetString(contextIndex);
                List<string> uris = (_nodeSet.NamespaceUris ?? new string[0]).ToList();
                if (!uris.Contains(stUri))
                {
                    uris.Add(stUri);
                    _nodeSet.NamespaceUris = uris.ToArray();
                }
                return (ushort)(uris.IndexOf(stUri) + 1);
            }

            public ushort FromFile(ushort fileIndex)
            {
                if (fileIndex == 0)
                {
                    return 0;
                }
                string stUri = _nodeSet.NamespaceUris[fileIndex - 1];
                int index = _context.NamespaceUris.GetIndex(stUri);
                return (ushort)(index >= 0 ? index : _context.NamespaceUris.Append(stUri));
            }

            public string ToFile(NodeId nodeId)
            {
                return nodeId.WithNamespaceIndex(ToFile(nodeId.NamespaceIndex)).ToString();
            }

            public NodeId FromFile(string stNodeId)
            {
                NodeId nodeId = NodeId.Parse(stNodeId);
                return nodeId.WithNamespaceIndex(FromFile(nodeId.NamespaceIndex));
            }

            public string ToFile(QualifiedName name)
            {
                return new QualifiedName(name.Name, ToFile(name.NamespaceIndex)).ToString();
            }

            public QualifiedName QualifiedNameFromFile(string stName)
            {
                QualifiedName name = QualifiedName.Parse(stName);
                return new QualifiedName(name.Name, FromFile(name.NamespaceIndex));
            }
        }
    }
}
