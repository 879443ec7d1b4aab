// Stand-in for the OPC UA stack: the nodes of a NodeSet2 XML document (Opc.Ua.Export.UANodeSet), read and written with System.Xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;

namespace _3S.ElreVia.StandIn
{
    // One node of the document; node ids, browse names and data types as their text in the file. Reading a document
    // leaves out values and data type definitions (the stand-in only writes them).
    internal class NodeSetNode
    {
        public NodeClass NodeClass { get; set; }

        public string NodeId { get; set; }

        public string BrowseName { get; set; }

        public string DisplayName { get; set; }

        public string SymbolicName { get; set; }

        public string ParentNodeId { get; set; }

        public string DataType { get; set; }

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public string ArrayDimensions { get; set; }

        public List<NodeSetReference> References { get; } = new List<NodeSetReference>();

        // The XML of the value (an element of the UA types schema), or null.
        public string ValueXml { get; set; }

        // A data type's definition: its fields, or null when it has none.
        public List<NodeSetField> Fields { get; set; }
    }

    internal class NodeSetReference
    {
        public string ReferenceType { get; set; }

        public bool IsForward { get; set; } = true;

        public string Target { get; set; }
    }

    // A field of a structure (with its data type) or of an enumeration (with its value).
    internal class NodeSetField
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public string ArrayDimensions { get; set; }

        public uint MaxStringLength { get; set; }

        public bool IsOptional { get; set; }

        public long? Value { get; set; }
    }

    internal static class NodeSetXml
    {
        public const string NodeSetNamespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd";
        public const string TypesNamespace = "http://opcfoundation.org/UA/2008/02/Types.xsd";

        /// <summary>
        /// Only these four node classes have elements in this stub: Read skips UAMethod,
        /// UAVariableType, UAReferenceType and UAView elements, and Write finds no element name for
        /// them, whereas the stack's UANodeSet covers all of these node classes.
        /// </summary>
        private static readonly Dictionary<NodeClass, string> s_elementNames = new Dictionary<NodeClass, string>
        {
            { NodeClass.Object, "UAObject" },
            { NodeClass.Variable, "UAVariable" },
            { NodeClass.ObjectType, "UAObjectType" },
            { NodeClass.DataType, "UADataType" },
        };

        public static void Write(UANodeSet nodeSet, Stream stream)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("UANodeSet", NodeSetNamespace);
                writer.WriteAttributeString("xmlns", "uax", null, TypesNamespace);
                if (nodeSet.NamespaceUris != null)
                {
                    writer.WriteStartElement("NamespaceUris", NodeSetNamespace);
                    foreach (string uri in nodeSet.NamespaceUris)
                    {
                        writer.WriteElementString("Uri", NodeSetNamespace, uri);
                    }
                    writer.WriteEndElement();
                }
                if (nodeSet.Models != null)
                {
                    writer.WriteStartElement("Models", NodeSetNamespace);
                    foreach (ModelTableEntry model in nodeSet.Models)
                    {
                        WriteModel(writer, "Model", model);
                    }
                    writer.WriteEndElement();
                }
                foreach (NodeSetNode node in nodeSet.Nodes)
                {
                    WriteNode(writer, node);
                }
                writer.WriteEndElement();
            }
        }

        public static UANodeSet Read(Stream stream)
        {
            var document = new XmlDocument();
            document.Load(stream);
            var namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("n", NodeSetNamespace);
            XmlElement root = document.DocumentElement;
            if (root == null || root.LocalName != "UANodeSet" || root.NamespaceURI != NodeSetNamespace)
            {
                throw new FormatException("Not a NodeSet2 document");
            }
            var nodeSet = new UANodeSet();
            // The Aliases table is neither read here nor written by Write, so an alias name used
            // as a reference type or data type stays as that text, whereas the stack's UANodeSet
            // keeps an Aliases table.
            XmlNodeList uris = root.SelectNodes("n:NamespaceUris/n:Uri", namespaces);
            if (uris.Count > 0)
            {
                nodeSet.NamespaceUris = uris.Cast<XmlElement>().Select(uri => uri.InnerText).ToArray();
            }
            XmlNodeList models = root.SelectNodes("n:Models/n:Model", namespaces);
            if (models.Count > 0)
            {
                nodeSet.Models = models.Cast<XmlElement>().Select(model => ReadModel(model, namespaces)).ToArray();
            }
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>())
            {
                KeyValuePair<NodeClass, string> nodeClass = s_elementNames.FirstOrDefault(pair => pair.Value == element.LocalName);
                if (nodeClass.Value != null)
                {
                    nodeSet.Nodes.Add(ReadNode(element, nodeClass.Key, namespaces));
                }
            }
            return nodeSet;
        }

        private static void WriteModel(XmlWriter writer, string stElementName, ModelTableEntry model)
        {
            writer.WriteStartElement(stElementName, NodeSetNamespace);
            writer.WriteAttributeString("ModelUri", model.ModelUri);
            WriteOptionalAttribute(writer, "Version", model.Version);
            if (model.PublicationDateSpecified)
            {
                writer.WriteAttributeString("PublicationDate", XmlConvert.ToString(DateTime.SpecifyKind(model.PublicationDate, DateTimeKind.Utc), XmlDateTimeSerializationMode.Utc));
            }
            foreach (ModelTableEntry required in model.RequiredModel ?? new ModelTableEntry[0])
            {
                WriteModel(writer, "RequiredModel", required);
            }
            writer.WriteEndElement();
        }

        private static ModelTableEntry ReadModel(XmlElement element, XmlNamespaceManager namespaces)
        {
            var model = new ModelTableEntry
            {
                ModelUri = element.GetAttribute("ModelUri"),
                Version = OptionalAttribute(element, "Version"),
            };
            if (element.HasAttribute("PublicationDate"))
            {
                model.PublicationDate = XmlConvert.ToDateTime(element.GetAttribute("PublicationDate"), XmlDateTimeSerializationMode.Utc);
                model.PublicationDateSpecified = true;
            }
            XmlNodeList required = element.SelectNodes("n:RequiredModel", namespaces);
            if (required.Count > 0)
            {
                model.RequiredModel = required.Cast<XmlElement>().Select(entry => ReadModel(entry, namespaces)).ToArray();
            }
            return model;
        }

        private static void WriteNode(XmlWriter writer, NodeSetNode node)
        {
            writer.WriteStartElement(s_elementNames[node.NodeClass], NodeSetNamespace);
            writer.WriteAttributeString("NodeId", node.NodeId);
            writer.WriteAttributeString("BrowseName", node.BrowseName);
            WriteOptionalAttribute(writer, "SymbolicName", node.SymbolicName);
            WriteOptionalAttribute(writer, "ParentNodeId", node.ParentNodeId);
            WriteOptionalAttribute(writer, "DataType", node.DataType);
            if (node.ValueRank != ValueRanks.Scalar)
            {
                writer.WriteAttributeString("ValueRank", node.ValueRank.ToString(CultureInfo.InvariantCulture));
            }
            WriteOptionalAttribute(writer, "ArrayDimensions", node.ArrayDimensions);
            if (node.DisplayName != null)
            {
                writer.WriteElementString("DisplayName", NodeSetNamespace, node.DisplayName);
            }
            writer.WriteStartElement("References", NodeSetNamespace);
            foreach (NodeSetReference reference in node.References)
            {
                writer.WriteStartElement("Reference", NodeSetNamespace);
                writer.WriteAttributeString("ReferenceType", reference.ReferenceType);
                if (!reference.IsForward)
                {
                    writer.WriteAttributeString("IsForward", "false");
                }
                writer.WriteString(reference.Target);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            if (node.ValueXml != null)
            {
                writer.WriteStartElement("Value", NodeSetNamespace);
                writer.WriteRaw(node.ValueXml);
                writer.WriteEndElement();
            }
            if (node.Fields != null)
            {
                writer.WriteStartElement("Definition", NodeSetNamespace);
                writer.WriteAttributeString("Name", node.BrowseName);
                foreach (NodeSetField field in node.Fields)
                {
                    WriteField(writer, field);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteField(XmlWriter writer, NodeSetField field)
        {
            writer.WriteStartElement("Field", NodeSetNamespace);
            writer.WriteAttributeString("Name", field.Name);
            WriteOptionalAttribute(writer, "DataType", field.DataType);
            if (field.ValueRank != ValueRanks.Scalar)
            {
                writer.WriteAttributeString("ValueRank", field.ValueRank.ToString(CultureInfo.InvariantCulture));
            }
            WriteOptionalAttribute(writer, "ArrayDimensions", field.ArrayDimensions);
            if (field.MaxStringLength != 0)
            {
                writer.WriteAttributeString("MaxStringLength", field.MaxStringLength.ToString(CultureInfo.InvariantCulture));
            }
            if (field.IsOptional)
            {
                writer.WriteAttributeString("IsOptional", "true");
            }
            if (field.Value.HasValue)
            {
                writer.WriteAttributeString("Value", field.Value.Value.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        private static NodeSetNode ReadNode(XmlElement element, NodeClass nodeClass, XmlNamespaceManager namespaces)
        {
            var node = new NodeSetNode
            {
                NodeClass = nodeClass,
                NodeId = element.GetAttribute("NodeId"),
                BrowseName = element.GetAttribute("BrowseName"),
                SymbolicName = OptionalAttribute(element, "SymbolicName"),
                ParentNodeId = OptionalAttribute(element, "ParentNodeId"),
                DataType = OptionalAttribute(element, "DataType"),
                ArrayDimensions = OptionalAttribute(element, "ArrayDimensions"),
                DisplayName = element.SelectSingleNode("n:DisplayName", namespaces)?.InnerText,
            };
            if (element.HasAttribute("ValueRank"))
            {
                node.ValueRank = int.Parse(element.GetAttribute("ValueRank"), CultureInfo.InvariantCulture);
            }
            foreach (XmlElement reference in element.SelectNodes("n:References/n:Reference", namespaces))
            {
                node.References.Add(new NodeSetReference
                {
                    ReferenceType = reference.GetAttribute("ReferenceType"),
                    IsForward = reference.GetAttribute("IsForward") != "false",
                    Target = reference.InnerText.Trim(),
                });
            }
            return node;
        }

        private static void WriteOptionalAttribute(XmlWriter writer, string stName, string stValue)
        {
            if (!string.IsNullOrEmpty(stValue))
            {
                writer.WriteAttributeString(stName, stValue);
            }
        }

        private static string OptionalAttribute(XmlElement element, string stName)
        {
            return element.HasAttribute(stName) ? element.GetAttribute(stName) : null;
        }
    }
}
