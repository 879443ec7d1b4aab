namespace ELREVIA.IecSymbolPublishing
{
    /// <summary>
    /// Enumeration of node types.
    /// </summary>
    internal enum InfoModel_NodeType
    {
        InfoModel_NodeType_Invalid = 0,
        InfoModel_NodeType_Instance = 1,
        InfoModel_NodeType_DataType = 2,
        InfoModel_NodeType_Condition = 3
    }

    /// <summary>
    /// Enumeration of node id types.
    /// </summary>
    internal enum NodeIdType
    {
        Invalid = 0,
        Numeric = 1,
        String = 2,
        Guid = 3,
        Opaque = 4,
        /// <summary>
        /// Default is an alias of Opaque, so both have the value 4 and ToString cannot tell them
        /// apart.
        /// </summary>
        Default = Opaque
    }
}
