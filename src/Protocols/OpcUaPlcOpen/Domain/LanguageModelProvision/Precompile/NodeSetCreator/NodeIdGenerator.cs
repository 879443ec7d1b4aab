namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator;

using Opc.Ua;

    /// <summary>
    /// Provides helper methods for generating IDs of nodes
    /// </summary>
    /// <remarks>
    /// Since the described IEC models do not contain any identifier for the
    /// OPC/UA types, namespace index and string IDs are used.
    /// </remarks>
    internal static class NodeIdGenerator
    {
        /// <summary>
        /// IDs are string identifiers in namespace index 1, built as the type name plus a fixed
        /// suffix.
        /// </summary>
        internal const ushort NamespaceIndex = 1;

        /// <summary>
        /// Example: "MyStruct" gives ns=1;s=MyStruct|type.
        /// </summary>
        internal static NodeId ForType(string name) => new(name + "|type", NamespaceIndex);

        /// <summary>
        /// The metadata decorator relies on this same pattern, so changing a suffix here changes
        /// IDs on both sides.
        /// </summary>
        internal static NodeId ForBinaryEncoding(string name) => new(name + "|defaultbinary", NamespaceIndex);

        internal static NodeId ForEnumStrings(string name) => new(name + "|type|enumstrings", NamespaceIndex);

        internal static NodeId ForEnumValues(string name) => new(name + "|type|enumvalues", NamespaceIndex);
    }
