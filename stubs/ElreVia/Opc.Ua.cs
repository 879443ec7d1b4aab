// Stand-in for `Opc.Ua`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Opc.Ua
{
    public static class Namespaces
    {
        public const string OpcUa = "http://opcfoundation.org/UA/";
    }

    // Numeric values of the OPC UA specification (Part 3).
    public enum NodeClass
    {
        /// <summary>
        /// This stub declares only four node classes. The library's enum also has Unspecified (0),
        /// Method, VariableType, ReferenceType and View, so a cast of those values gives an unnamed
        /// member here.
        /// </summary>
        Object = 1,
        Variable = 2,
        ObjectType = 8,
        DataType = 64,
    }

    public enum StructureType
    {
        /// <summary>
        /// The library also declares StructureWithOptionalFields and Union. This stub has only
        /// Structure, which keeps the library's value 0.
        /// </summary>
        Structure,
    }

    public static class ValueRanks
    {
        /// <summary>
        /// This stub holds only these two value ranks. The library also defines Any,
        /// ScalarOrOneDimension, OneOrMoreDimensions and further dimension counts.
        /// </summary>
        public const int Scalar = -1;
        public const int OneDimension = 1;
    }

    // Node id with a numeric or string identifier; text form "ns=1;s=Name" or "i=85".
    public class NodeId : IEquatable<NodeId>
    {
        public NodeId(uint value, ushort namespaceIndex)
        {
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(string value, ushort namespaceIndex)
        {
            Identifier = value ?? throw new ArgumentNullException(nameof(value));
            NamespaceIndex = namespaceIndex;
        }

        public static NodeId Null { get; } = new NodeId(0u, 0);

        public object Identifier { get; }

        public ushort NamespaceIndex { get; }

        /// <summary>
        /// Only a numeric zero in namespace 0 counts as null in this stub. The library also treats
        /// an empty string identifier in namespace 0 as null, so "s=" is null there but not here.
        /// </summary>
        public bool IsNullNodeId => NamespaceIndex == 0 && Identifier is uint numeric && numeric == 0;

        public static NodeId Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Null;
            }
            ushort namespaceIndex = 0;
            var rest = text;
            if (rest.StartsWith("ns=", StringComparison.Ordinal))
            {
                var semicolon = rest.IndexOf(';');
                if (semicolon < 0)
                {
                    throw new FormatException($"Invalid node id '{text}'.");
                }
                namespaceIndex = ushort.Parse(rest.Substring(3, semicolon - 3), CultureInfo.InvariantCulture);
                rest = rest.Substring(semicolon + 1);
            }
            return FromIdentifierText(rest, namespaceIndex, text);
        }

        internal static NodeId FromIdentifierText(string identifierText, ushort namespaceIndex, string wholeText)
        {
            // This stub reads only numeric "i=" and string "s=" identifiers. The library also
            // parses Guid "g=" and ByteString "b=" identifiers, which throw FormatException here.
            if (identifierText.StartsWith("i=", StringComparison.Ordinal))
            {
                return new NodeId(uint.Parse(identifierText.Substring(2), CultureInfo.InvariantCulture), namespaceIndex);
            }
            if (identifierText.StartsWith("s=", StringComparison.Ordinal))
            {
                return new NodeId(identifierText.Substring(2), namespaceIndex);
            }
            throw new FormatException($"Invalid node id '{wholeText}'.");
        }

        // The same identifier in another namespace.
        internal NodeId WithNamespaceIndex(ushort namespaceIndex)
        {
            return Identifier is uint numeric ? new NodeId(numeric, namespaceIndex) : new NodeId((string)Identifier, namespaceIndex);
        }

        internal string IdentifierText
        {
            get
            {
                return Identifier is uint numeric
                    ? "i=" + numeric.ToString(CultureInfo.InvariantCulture)
                    : "s=" + (string)Identifier;
            }
        }

        public override string ToString()
        {
            return NamespaceIndex == 0 ? IdentifierText : $"ns={NamespaceIndex};{IdentifierText}";
        }

        public bool Equals(NodeId other)
        {
            return other is object && NamespaceIndex == other.NamespaceIndex && Equals(Identifier, other.Identifier);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NodeId);
        }

        public override int GetHashCode()
        {
            return NamespaceIndex.GetHashCode() ^ Identifier.GetHashCode();
        }

        public static bool operator ==(NodeId left, NodeId right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(NodeId left, NodeId right)
        {
            return !(left == right);
        }
    }

    // A node id whose namespace may be given by URI ("nsu=http://...;s=Name") instead of by index.
    public class ExpandedNodeId
    {
        public ExpandedNodeId(NodeId nodeId)
            : this(nodeId, null)
        {
        }

        public ExpandedNodeId(NodeId nodeId, string namespaceUri)
        {
            InnerNodeId = nodeId ?? throw new ArgumentNullException(nameof(nodeId));
            NamespaceUri = namespaceUri;
        }

        public NodeId InnerNodeId { get; }

        public string NamespaceUri { get; }

        public static ExpandedNodeId Parse(string text)
        {
            // This stub reads only a leading "nsu=" namespace URI. The library also accepts a
            // leading "svr=" server index, which here falls through to NodeId.Parse and throws
            // FormatException.
            if (text != null && text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                var semicolon = text.IndexOf(';');
                if (semicolon < 0)
                {
                    throw new FormatException($"Invalid expanded node id '{text}'.");
                }
                var namespaceUri = text.Substring(4, semicolon - 4);
                return new ExpandedNodeId(NodeId.FromIdentifierText(text.Substring(semicolon + 1), 0, text), namespaceUri);
            }
            return new ExpandedNodeId(NodeId.Parse(text));
        }

        // Null when the namespace URI is not in the table.
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            if (nodeId == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(nodeId.NamespaceUri))
            {
                return nodeId.InnerNodeId;
            }
            var index = namespaceTable.GetIndex(nodeId.NamespaceUri);
            if (index < 0)
            {
                return null;
            }
            return nodeId.InnerNodeId.WithNamespaceIndex((ushort)index);
        }

        public static implicit operator ExpandedNodeId(NodeId nodeId)
        {
            return nodeId == null ? null : new ExpandedNodeId(nodeId);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(NamespaceUri) ? InnerNodeId.ToString() : $"nsu={NamespaceUri};{InnerNodeId.IdentifierText}";
        }
    }

    public class QualifiedName
    {
        public QualifiedName(string name)
            : this(name, 0)
        {
        }

        public QualifiedName(string name, ushort namespaceIndex)
        {
            Name = name;
            NamespaceIndex = namespaceIndex;
        }

        public string Name { get; }

        public ushort NamespaceIndex { get; }

        // "1:Name" or "Name".
        public static QualifiedName Parse(string text)
        {
            var colon = text.IndexOf(':');
            if (colon > 0 && ushort.TryParse(text.Substring(0, colon), NumberStyles.None, CultureInfo.InvariantCulture, out var namespaceIndex))
            {
                return new QualifiedName(text.Substring(colon + 1), namespaceIndex);
            }
            return new QualifiedName(text);
        }

        public static implicit operator QualifiedName(string name)
        {
            return new QualifiedName(name);
        }

        public override string ToString()
        {
            return NamespaceIndex == 0 ? Name : $"{NamespaceIndex}:{Name}";
        }
    }

    public class LocalizedText
    {
        public LocalizedText(string text)
            : this(null, text)
        {
        }

        /// <summary>
        /// The locale argument is dropped in this stub, which has no Locale property. The library
        /// keeps the locale alongside the text.
        /// </summary>
        public LocalizedText(string locale, string text)
        {
            Text = text;
        }

        public string Text { get; }

        public static implicit operator LocalizedText(string text)
        {
            return new LocalizedText(text);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    // Index 0 is always the OPC UA base namespace.
    public class NamespaceTable
    {
        private readonly List<string> _uris = new List<string>();

        public NamespaceTable()
        {
            _uris.Add(Namespaces.OpcUa);
        }

        public NamespaceTable(IEnumerable<string> namespaceUris)
        {
            _uris.AddRange(namespaceUris);
        }

        public int Count => _uris.Count;

        public int Append(string uri)
        {
            _uris.Add(uri);
            return _uris.Count - 1;
        }

        public string GetString(uint index)
        {
            return index < _uris.Count ? _uris[(int)index] : null;
        }

        public int GetIndex(string uri)
        {
            return _uris.IndexOf(uri);
        }
    }

    public class SystemContext
    {
        public NamespaceTable NamespaceUris { get; set; }
    }

    public class ReadOnlyList<T> : ReadOnlyCollection<T>
    {
        public ReadOnlyList(IList<T> list)
            : base(list)
        {
        }

        public static implicit operator ReadOnlyList<T>(T[] values)
        {
            return values == null ? null : new ReadOnlyList<T>(values);
        }
    }

    public class UInt32Collection : List<uint>
    {
        public UInt32Collection()
        {
        }

        public UInt32Collection(IEnumerable<uint> values)
            : base(values)
        {
        }

        public static implicit operator UInt32Collection(uint[] values)
        {
            return values == null ? null : new UInt32Collection(values);
        }
    }

    public struct Variant
    {
        public Variant(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }

    public class KeyValuePair
    {
        public QualifiedName Key { get; set; }

        public Variant Value { get; set; }
    }

    public class ExtensionObject
    {
        public ExtensionObject()
        {
        }

        public ExtensionObject(object body)
        {
            Body = body;
        }

        public object Body { get; set; }
    }

    public class StructureDefinition
    {
        public NodeId DefaultEncodingId { get; set; } = NodeId.Null;

        public NodeId BaseDataType { get; set; } = NodeId.Null;

        public StructureType StructureType { get; set; }

        public StructureFieldCollection Fields { get; set; } = new StructureFieldCollection();
    }

    public class StructureField
    {
        public string Name { get; set; }

        public NodeId DataType { get; set; } = NodeId.Null;

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public UInt32Collection ArrayDimensions { get; set; } = new UInt32Collection();

        public uint MaxStringLength { get; set; }

        public bool IsOptional { get; set; }
    }

    public class StructureFieldCollection : List<StructureField>
    {
    }

    public class EnumDefinition
    {
        public EnumFieldCollection Fields { get; set; } = new EnumFieldCollection();
    }

    public class EnumField
    {
        public string Name { get; set; }

        public long Value { get; set; }
    }

    public class EnumFieldCollection : List<EnumField>
    {
        public EnumFieldCollection()
        {
        }

        public EnumFieldCollection(IEnumerable<EnumField> fields)
            : base(fields)
        {
        }
    }

    public class PublishedVariableDataType
    {
        public NodeId PublishedVariable { get; set; } = NodeId.Null;
    }

    public abstract class NodeState
    {
        private readonly List<BaseInstanceState> _children = new List<BaseInstanceState>();
        private readonly List<(NodeId ReferenceTypeId, bool IsInverse, ExpandedNodeId TargetId)> _references =
            new List<(NodeId ReferenceTypeId, bool IsInverse, ExpandedNodeId TargetId)>();

        protected NodeState(NodeClass nodeClass)
        {
            NodeClass = nodeClass;
        }

        public NodeClass NodeClass { get; }

        public NodeId NodeId { get; set; } = NodeId.Null;

        public QualifiedName BrowseName { get; set; }

        public LocalizedText DisplayName { get; set; }

        public string SymbolicName { get; set; }

        internal IReadOnlyList<BaseInstanceState> Children => _children;

        internal IReadOnlyList<(NodeId ReferenceTypeId, bool IsInverse, ExpandedNodeId TargetId)> References => _references;

        public void AddChild(BaseInstanceState child)
        {
            child.Parent = this;
            if (child.ReferenceTypeId == null || child.ReferenceTypeId.IsNullNodeId)
            {
                child.ReferenceTypeId = ReferenceTypeIds.HasComponent;
            }
            _children.Add(child);
        }

        /// <summary>
        /// In this stub, adding the same reference twice keeps two entries. The library stores
        /// references in a dictionary keyed by type, direction and target, so the repeat collapses
        /// into one.
        /// </summary>
        public void AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            _references.Add((referenceTypeId, isInverse, targetId));
        }
    }

    public class NodeStateCollection : List<NodeState>
    {
    }

    public abstract class BaseInstanceState : NodeState
    {
        protected BaseInstanceState(NodeClass nodeClass, NodeState parent)
            : base(nodeClass)
        {
            Parent = parent;
        }

        public NodeState Parent { get; internal set; }

        public NodeId ReferenceTypeId { get; set; } = NodeId.Null;

        public NodeId TypeDefinitionId { get; set; } = NodeId.Null;
    }

    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent)
            : base(NodeClass.Object, parent)
        {
        }
    }

    public abstract class BaseVariableState : BaseInstanceState
    {
        protected BaseVariableState(NodeState parent)
            : base(NodeClass.Variable, parent)
        {
        }

        public object Value { get; set; }

        public NodeId DataType { get; set; } = NodeId.Null;

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public ReadOnlyList<uint> ArrayDimensions { get; set; }
    }

    public class BaseDataVariableState : BaseVariableState
    {
        public BaseDataVariableState(NodeState parent)
            : base(parent)
        {
        }
    }

    public abstract class BaseTypeState : NodeState
    {
        protected BaseTypeState(NodeClass nodeClass)
            : base(nodeClass)
        {
        }

        public NodeId SuperTypeId { get; set; } = NodeId.Null;
    }

    public class BaseObjectTypeState : BaseTypeState
    {
        public BaseObjectTypeState()
            : base(NodeClass.ObjectType)
        {
        }
    }

    public class DataTypeState : BaseTypeState
    {
        public DataTypeState()
            : base(NodeClass.DataType)
        {
        }

        public ExtensionObject DataTypeDefinition { get; set; }
    }

    public static class DataTypeIds
    {
        public static readonly NodeId Boolean = new NodeId(1u, 0);
        public static readonly NodeId SByte = new NodeId(2u, 0);
        public static readonly NodeId Byte = new NodeId(3u, 0);
        public static readonly NodeId Int16 = new NodeId(4u, 0);
        public static readonly NodeId UInt16 = new NodeId(5u, 0);
        public static readonly NodeId Int32 = new NodeId(6u, 0);
        public static readonly NodeId UInt32 = new NodeId(7u, 0);
        public static readonly NodeId Int64 = new NodeId(8u, 0);
        public static readonly NodeId UInt64 = new NodeId(9u, 0);
        public static readonly NodeId Float = new NodeId(10u, 0);
        public static readonly NodeId Double = new NodeId(11u, 0);
        public static readonly NodeId String = new NodeId(12u, 0);
        public static readonly NodeId DateTime = new NodeId(13u, 0);
        public static readonly NodeId Structure = new NodeId(22u, 0);
        public static readonly NodeId Enumeration = new NodeId(29u, 0);
        public static readonly NodeId PublishedVariableDataType = new NodeId(14273u, 0);
        public static readonly NodeId KeyValuePair = new NodeId(14533u, 0);
    }

    public static class ObjectIds
    {
        public static readonly NodeId ObjectsFolder = new NodeId(85u, 0);
        public static readonly NodeId Server = new NodeId(2253u, 0);
        public static readonly NodeId PublishSubscribe = new NodeId(14443u, 0);
        public static readonly NodeId PublishSubscribe_PublishedDataSets = new NodeId(17371u, 0);
    }

    public static class ObjectTypeIds
    {
        public static readonly NodeId BaseObjectType = new NodeId(58u, 0);
        public static readonly NodeId FolderType = new NodeId(61u, 0);
        public static readonly NodeId DataTypeEncodingType = new NodeId(76u, 0);
        public static readonly NodeId ServerType = new NodeId(2004u, 0);
        public static readonly NodeId PublishSubscribeType = new NodeId(14416u, 0);
        public static readonly NodeId DataSetFolderType = new NodeId(14477u, 0);
        public static readonly NodeId PubSubConnectionType = new NodeId(14209u, 0);
        public static readonly NodeId PublishedDataItemsType = new NodeId(14534u, 0);
        public static readonly NodeId DataSetWriterType = new NodeId(15298u, 0);
        public static readonly NodeId WriterGroupType = new NodeId(17725u, 0);
    }

    public static class ReferenceTypeIds
    {
        public static readonly NodeId Organizes = new NodeId(35u, 0);
        public static readonly NodeId HasEncoding = new NodeId(38u, 0);
        public static readonly NodeId HasTypeDefinition = new NodeId(40u, 0);
        public static readonly NodeId HasSubtype = new NodeId(45u, 0);
        public static readonly NodeId HasProperty = new NodeId(46u, 0);
        public static readonly NodeId HasComponent = new NodeId(47u, 0);
        public static readonly NodeId DataSetToWriter = new NodeId(14936u, 0);
    }

    public static class VariableTypeIds
    {
        public static readonly NodeId BaseVariableType = new NodeId(62u, 0);
        public static readonly NodeId BaseDataVariableType = new NodeId(63u, 0);
        public static readonly NodeId PropertyType = new NodeId(68u, 0);
    }
}
